/*
 * Wraps a per-user contacts service: the constructor checks the credentials through
 * DefaultAuthenticationDetails and fixes a root URL that contains the user id. Requests go through
 * the inherited BuildRequest, which rejects URLs outside that root and adds the Authorization
 * header that matches the token type. MakeGetRequest sends a GET and hands the open response
 * stream to a callback. ParseGetRequest is meant to be that callback's worker: it parses the
 * stream as XML and passes each Contact node to a second callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Net;

using LiveNet.Authentication;

namespace LiveNet.Contacts
{
    /// <summary>
    /// This is a sample client API for the web service, LiveContacts. 
    /// </summary>
    internal sealed class LiveContacts : LiveNetBase<DefaultRequestCreator, DefaultAuthenticationDetails>
    {
        /// <summary>
        /// Names start as empty strings, so the getters never return null before a value is set.
        /// </summary>
        private string m_firstName = "";
        private string m_lastName = "";
        private string m_userId = "";

        /// <summary>
        ///  This is a constructor for sending an authenticated request to the web service represented by 
        ///  the class LiveContacts.
        ///  An instance of LiveContacts is constructed with a user id, a token and its token type, which
        ///  represent authentication for each request made to the service.
        /// </summary>
        public LiveContacts(string userId, string token, AuthenticationToken tokenType) :
            base(new DefaultAuthenticationDetails(userId, token, tokenType), new Uri(string.Format("http://cumulus.services.live.com/{0}/LiveContacts/", userId)))
        {
            // An empty or null userId has already thrown ArgumentNullException, because the base
            // constructor's arguments are evaluated before this body runs.
            m_userId = userId;
        }

        public string WindowsLiveID
        {
            get { return m_userId; }
        }

        public string FirstName
        {
            get
            {
                return m_firstName;
            }
            set
            {
                // Keeps at most 40 characters; for example, a 45-character value keeps its first
                // 40. A null value throws NullReferenceException at value.Length.
                m_firstName = value.Length > 40 ? value.Substring(0, 40) : value;
            }
        }

        public string LastName
        {
            get
            {
                return m_lastName;
            }
            set
            {
                // Same 40-character truncation and null behaviour as FirstName.
                m_lastName = value.Length > 40 ? value.Substring(0, 40) : value;
            }
        }

        /// <summary>
        /// This is a method to get a list of Contacts.
        /// </summary>
        public Contact[] ListContacts()
        {
            List<Contact> returnValue = new List<Contact>();
            return returnValue.ToArray();
        }

        public void GetOwnerInfo()
        {

        }
        #region Helper Private Methods

        private void MakeGetRequest(Uri url, ResponseCompletedDelegate response)
        {
            // Throws ArgumentException before any network traffic if url does not start with the
            // root path string.
            HttpWebRequest request = BuildRequest(url, "GET");

            try
            {
                // GetResponse throws WebException on error status codes. The response and stream
                // are disposed as soon as the callback returns, so the callback must finish
                // reading inside the call.
                using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                using (Stream resultstream = webResponse.GetResponseStream())
                {
                    response(resultstream);
                }
            }
            catch (WebException e)
            {
                // The original WebException is kept as the inner exception.
                throw new LiveNetRequestException(e.Message, e);
            }
        }

        private static void ParseGetRequest(Stream getstream, GetNodeResult result)
        {
            // Takes ownership of the stream and disposes it, so callers must not use it
            // afterwards.
            using (Stream istream = getstream)
            {
                XmlDocument parsedoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the response are not
                // fetched.
                parsedoc.XmlResolver = null;
                string xpathToRequest = @"/LiveContacts/Contacts/Contact";

                using (StreamReader reader = new StreamReader(istream))
                {
                    parsedoc.LoadXml(reader.ReadToEnd());
                }

                // The absolute path matches only Contact elements under a root
                // LiveContacts/Contacts, so any other document shape gives zero callbacks.
                XmlNodeList list = parsedoc.SelectNodes(xpathToRequest);

                foreach (XmlNode node in list)
                {
                    result(node);
                }
            }
        }

        private void MakePutRequest(System.Uri url)
        {
            HttpWebRequest request = BuildRequest(url, "PUT");
        }

        private void MakePostRequest(System.Uri url, Contact contact)
        {
            HttpWebRequest request = BuildRequest(url, "POST");
            string contactxml = contact.ToXml();
        }

        private void MakeDeleteRequest(Uri url)
        {
            HttpWebRequest request = BuildRequest(url, "DELETE");
        }
        #endregion Helper Private Methods

        /// <summary>
        /// Carries the response stream from the request step to the parsing step.
        /// </summary>
        private delegate void ResponseCompletedDelegate(Stream stream);
        private delegate void GetNodeResult(System.Xml.XmlNode xmlnode);
        
    }
}
