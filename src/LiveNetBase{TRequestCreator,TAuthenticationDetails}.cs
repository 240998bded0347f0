using System;
using System.Net;
using System.IO;
using LiveNet.Authentication;
using LiveNet.Configuration;

namespace LiveNet
{
    /// <summary>
    /// This class allows a derived class to make web requests, and be sure that the request has the right authentication.
    /// </summary>
    public abstract class LiveNetBase<TRequestCreator, TAuthenticationDetails> 
        where TRequestCreator : IWebRequestCreator<TAuthenticationDetails>, new()
        where TAuthenticationDetails : LiveNetAuthenticationDetails
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so every request built by this instance
        /// carries the same credentials.
        /// </summary>
        private readonly TAuthenticationDetails m_AuthenticationDetails;
        private readonly Uri m_RootPath;

        /// <summary>
        /// The context for this object.
        /// </summary>
        /// <param name="authenticationDetails">the authentication of the requests.</param>
        /// <param name="rootPath">the root path for the service.</param>
        protected LiveNetBase(TAuthenticationDetails authenticationDetails, Uri rootPath)
        {
            // Only the details are checked here; a null root path is accepted and would fail later
            // when a request url is checked against it.
            if (authenticationDetails == null)
            {
                throw new ArgumentNullException("authenticationDetails");
            }

            m_AuthenticationDetails = authenticationDetails;
            m_RootPath = rootPath;
        }

        /// <summary>
        /// The root path for the service this class represents.
        /// </summary>
        protected Uri RootPath
        {
            get { return m_RootPath; }
        }

        /// <summary>
        /// Access to the authentication details.
        /// </summary>
        protected TAuthenticationDetails AuthenticationDetails
        {
            get
            {
                return m_AuthenticationDetails;
            }
        }

        /// <summary>
        /// Determine if the URL given is valid
        /// </summary>
        /// <param name="url">the URL to check</param>
        protected bool IsValidRootPathUrl(Uri url)
        {
            // A plain string prefix test on the original text, so a url that only differs in case
            // or escaping from the root path is rejected.
            return url.OriginalString.StartsWith(RootPath.OriginalString);
        }

        /// <summary>
        /// Builds the web requests, along with added the proper headers.
        /// </summary>
        protected HttpWebRequest BuildRequest(Uri url, string method)
        {
            // The url is checked before the method so that requests outside this service's root
            // never get a signed authorization header.
            if (!IsValidRootPathUrl(url))
            {
                throw new ArgumentException(string.Format(LiveNetResources.InvalidRootUrlException,  "requesting"), "url");
            }

            if (String.IsNullOrEmpty(method))
            {
                throw new ArgumentNullException("method");
            }

            // The configured application name is sent as the user agent on every request.
            string applicationName = ConfigurationSectionHandler.Get().ApplicationName;

            // A fresh creator is built per request; the new() constraint on the type parameter is
            // what allows this.
            TRequestCreator requestCreator = new TRequestCreator();
            HttpWebRequest returnValue = requestCreator.Create(url, m_AuthenticationDetails);

            returnValue.UserAgent = applicationName;

            returnValue.Method = method;

            return returnValue;
        }

        /// <summary>
        /// Copies until Read returns zero, in 2048 byte chunks; neither stream is closed or rewound
        /// here.
        /// </summary>
        protected static void CopyStream(Stream istream, Stream ostream)
        {
            byte[] bytearray = new byte[2048];
            int readcount;
            while ((readcount = istream.Read(bytearray, 0, bytearray.Length)) > 0)
            {
                ostream.Write(bytearray, 0, readcount);
            }
        }
    }
}
