using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections.Generic;

namespace LiveNet.Silverlight
{
    /// <summary>
    /// The main class for interacting with the LiveMedia service.
    /// </summary>
    public sealed class LiveMedia : LiveNetBase<LiveMediaRequestCreator, LiveMediaAuthenticationDetails>
    {
        #region Private Methods

        private void MakeGetRequest(Uri url, ResponseCompletedDelegate response)
        {
            HttpWebRequest request = BuildRequest(url, "GET");
            
            try
            {
                using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    response(responseStream);
                }
            }
            catch (WebException e)
            {
                // The error response, if any, is closed, which releases its connection.
                using (e.Response)
                {
                    throw new LiveNetRequestException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// When add is true a 404 counts as success, so replacing a file set that does not yet
        /// exist still proceeds.
        /// </summary>
        private bool MakeDeleteRequest(Uri url, bool add)
        {
            HttpWebRequest request = BuildRequest(url, "DELETE");

            try
            {
                using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException e)
            {
                // The error response is closed, which releases its connection.
                using (HttpWebResponse errorResponse = (HttpWebResponse)e.Response)
                {
                    if (add)
                    {
                        if (errorResponse != null && errorResponse.StatusCode == HttpStatusCode.NotFound)
                        {
                            return true;
                        }
                    }

                    throw new LiveNetRequestException(e.Message, e);
                }
            }
        }

        private void MakePutRequest(Uri url, Stream stream, PutResponseCompletedDelegate responseCompleted)
        {
            HttpWebRequest request = BuildRequest(url, "PUT");
            // The whole upload is written before GetResponse, so a failure while writing the body
            // is not wrapped in the library exception.
            request.ContentType = "application/zip";

            using (Stream requestStream = request.GetRequestStream())
            {
                CopyStream(stream, requestStream);
            }

            try
            {
                using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                {
                    // The callback runs while the response is still open, before it is disposed.
                    responseCompleted();
                }
            }
            catch (WebException e)
            {
                // The error response, if any, is closed, which releases its connection.
                using (e.Response)
                {
                    throw new LiveNetRequestException(e.Message, e);
                }
            }
        }

        private static void ParseGetRequest(Stream getstream, string name, GetNodeResult result)
        {
            using (Stream responseStream = getstream)
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                string xpathToRequest = @"/fileSets/fileSet";

                // An empty name selects every file set; otherwise only those whose name attribute
                // matches.
                if (!string.IsNullOrEmpty(name))
                {
                    xpathToRequest += @"[@name=" + ToXPathLiteral(name) + @"]";
                }

                using (StreamReader reader = new StreamReader(responseStream))
                {
                    document.LoadXml(reader.ReadToEnd());
                }

                XmlNodeList list = document.SelectNodes(xpathToRequest);

                foreach (XmlNode node in list)
                {
                    result(node);
                }
            }
        }

        /// <summary>
        /// Picks a quoting that XPath can parse. For example: abc gives "abc"; a"b gives 'a"b';
        /// a"b'c gives concat("a", '"', "b'c").
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (value.IndexOf('"') < 0)
            {
                return "\"" + value + "\"";
            }

            if (value.IndexOf('\'') < 0)
            {
                return "'" + value + "'";
            }

            return "concat(\"" + value.Replace("\"", "\", '\"', \"") + "\")";
        }

        private static void ParseGetFiles(Stream getstream, GetNodeResult result)
        {
            using (Stream responseStream = getstream)
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;

                using (StreamReader reader = new StreamReader(responseStream))
                {
                    document.LoadXml(reader.ReadToEnd());
                }

                XmlNodeList list = document.SelectNodes(@"/fileSets/file");

                foreach (XmlNode node in list)
                {
                    result(node);
                }
            }         
        }

        #endregion Private Methods

        #region Parsing Logic

        /// <summary>
        /// Parses the xml response from the initial list fileset request.
        /// </summary>
        /// <param name="xmlnode">The file set xml node.</param>
        private MediaFileSet ParseFileSet(XmlNode xmlnode)
        {
            string name = xmlnode.Attributes["name"].Value;
            // Missing name or isApp attributes throw a null reference; isApp must parse as true or
            // false.
            bool isApp = Convert.ToBoolean(xmlnode.Attributes["isApp"].Value);

            return new MediaFileSet(this, this.AccountId, name, isApp);

        }

        private static MediaFile ParseFile(XmlNode xmlnode, MediaFileSet fileset)
        {
            string name = xmlnode.Attributes["name"].Value;
            string mimeType = xmlnode.Attributes["mimeType"].Value;
            // Size must be a valid 32-bit integer or Convert throws.
            int size = Convert.ToInt32(xmlnode.Attributes["size"].Value);

            return new MediaFile(name, mimeType, size, fileset);
        }

        #endregion Parsing Logic

        #region Constructor and Public Methods

        /// <summary>
        /// This is a constructor for sending an authenticated request to the web service represented by 
        /// the class LiveMedia.
        /// An instance of LiveMedia is constructed with an account id and an account key, which
        /// represent authentication for each request made to the service.
        /// </summary>
        /// <param name="accountId">the account id.</param>
        /// <param name="accountKey">the account key.</param> 
        public LiveMedia(string accountId, string accountKey) : 
            base(new LiveMediaAuthenticationDetails(accountId, accountKey), 
                new Uri(string.Format("https://silverlight.services.live.com/{0}",
                                      accountId)))
        {
        }

        /// <summary>
        /// This is a method to get a list of FileSets.
        /// A response that is successful will give back an xml of 
        /// the FileSets for this account.
        /// </summary>
        public MediaFileSet[] ListFileSets()
        {
            List<MediaFileSet> result = new List<MediaFileSet>();

            MakeGetRequest(RootPath,
                delegate(Stream stream)
                {
                    ParseGetRequest(stream, string.Empty, delegate(XmlNode xmlnode)
                    {
                            result.Add(ParseFileSet(xmlnode));
                    });
                });

            return result.ToArray();
        }

        /// <summary>
        /// This is a method to get a FileSet.
        /// A FileSet is returned in the case that the appName is part of this account.
        /// </summary>
        /// <param name="appName">the application name.</param>
        public MediaFileSet GetFileSet(string appName)
        {
            MediaFileSet result = null;

            MakeGetRequest(RootPath,
                delegate(Stream stream)
                {
                    ParseGetRequest(stream, appName, delegate(XmlNode xmlnode)
                    {
                            // If several nodes match, the last one wins; with none, null is
                            // returned.
                            result = ParseFileSet(xmlnode);

                    });
                });

            return result;
        }

        /// <summary>
        /// This is a method to uniquely identify a Zip file, by its url.
        /// A FileSet is returned in the case that the path is part of this application path, and the application already exists.
        /// </summary>
        /// <param name="url">the url of the file set.</param>
        public MediaFileSet GetFileSet(Uri url)
        {
            string appName = url.ToString();
            // Strips the root plus a slash to recover the name, e.g. root/app becomes app; a url
            // outside the root is passed on unchanged as the name.
            appName = appName.Replace(RootPath + "/", "");

            return GetFileSet(appName);
        }

        /// <summary>
        /// This is a method to add a FileSet to the AssetsOnDemand Repository.
        /// If the application name already exists previously in the set, it is overwritten.
        /// The zip file and ApplicationName should be non-null and non empty.
        /// </summary>
        /// <param name="zipFile">the path of the zip file.</param>
        /// <param name="applicationName">the application name.</param>
        public MediaFileSet AddFileSet(string zipFile, string applicationName)
        {
            if (string.IsNullOrEmpty(zipFile))
            {
                throw new ArgumentNullException("zipFile");
            }

            if (!File.Exists(zipFile))
            {
                throw new FileNotFoundException("The zip file could not be found.", zipFile);
            }

            // The extension test is case sensitive, so a name ending in .ZIP is refused.
            if (!zipFile.EndsWith(".zip"))
            {
                throw new LiveNetException("Not a zip file");
            }

            // The file is opened for reading only after the checks above; the stream is closed once
            // the upload returns.
            using (Stream inputStream = File.Open(zipFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return AddFileSet(inputStream, applicationName);
            }
        }

        /// <summary>
        /// This is a method to add a FileSet to the AssetsOnDemand Repository.
        /// If the application name already exists previously in the set, it is overwritten.
        /// the application name given will be the new app name for this zip file.
        /// The stream and application name should be non-null and non empty.
        /// </summary>
        /// <param name="file">the zip file content.</param>
        /// <param name="applicationName">the application name.</param>
        public MediaFileSet AddFileSet (Stream file, string applicationName)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            if (string.IsNullOrEmpty(applicationName))
            {
                throw new ArgumentNullException("applicationName");
            }

            MediaFileSet result = null;
            Uri url = new Uri(string.Format("{0}/{1}",
                                            RootPath,
                                            applicationName));

            // first, delete if the file set exists.
            MakeDeleteRequest(url, true);

            MakePutRequest(url, file,
                delegate()
                {
                    // The returned file set is read back from the server after the put succeeds,
                    // so it may be null if the listing does not yet show it.
                    result = GetFileSet(url);
                });

            return result;
        }

        /// <summary>
        /// This is a method to delete a fileset, by the application name.
        /// The result will be true if the FileSet was deleted.
        /// </summary>
        /// <param name="applicationName">the application name.</param>
        public bool DeleteFileSet(string applicationName)
        {
            // The name is not escaped, so characters such as '/' or '?' change the url that is
            // deleted.
            Uri url = new Uri(string.Format("{0}/{1}",
                                            RootPath,
                                            applicationName));

            return MakeDeleteRequest(url, false);
        }

        /// <summary>
        /// This is a method to uniquely identify a Zip file, by its url.
        /// The result will be true if the fileset was deleted.
        /// </summary>
        /// <param name="url">the url of the file set.</param>
        public bool DeleteFileSet(Uri url)
        {
            return MakeDeleteRequest(url, false);
        }

        public string AccountId
        {
            get
            {
                return AuthenticationDetails.AccountId;
            }
        }
        #endregion Constructor and Public Methods

        #region Internal Files
        internal MediaFile[] GetFiles(MediaFileSet parent)
        {
            List<MediaFile> result = new List<MediaFile>();

            MakeGetRequest(parent.FileSetUrl,
                delegate(Stream stream)
                {
                    LiveMedia.ParseGetFiles(stream, delegate(XmlNode xmlnode)
                    {
                        result.Add(LiveMedia.ParseFile(xmlnode, parent));
                    });
                });

            return result.ToArray();
        }

        internal Stream GetFileStream(Uri url, string mimeType)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            if (String.IsNullOrEmpty(mimeType))
            {
                throw new ArgumentNullException("mimeType");
            }

            Stream returnValue;

            HttpWebRequest request = BuildRequest(url, "GET");

            request.ContentType = mimeType;

            try
            {
                // The response is not disposed here; the caller owns the returned stream and must
                // close it to release the connection.
                HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();
                returnValue = webResponse.GetResponseStream();
            }
            catch (WebException e)
            {
                // The error response, if any, is closed, which releases its connection.
                using (e.Response)
                {
                    throw new LiveNetRequestException(e.Message, e);
                }
            }

            return returnValue;
        }
        #endregion Internal Files

        #region Delegate Declarations

        private delegate void ResponseCompletedDelegate(Stream stream);
        private delegate void PutResponseCompletedDelegate();
        private delegate void GetNodeResult(XmlNode xmlnode);
        #endregion Delegate Declarations

    }
}
