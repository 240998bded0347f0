using System;
using System.Net;
using System.Globalization;

using LiveNet.Authentication;
using LiveNet.Configuration;

namespace LiveNet
{
    /// <summary>
    /// Class that provides functionality that is common to all LiveNet services.
    /// </summary>
    public abstract class LiveNetBase
    {
        /// <summary>
        /// The LiveNet user ID.
        /// </summary>
        private readonly string m_UserId;
        /// <summary>
        /// The authentication token.
        /// </summary>
        private readonly string m_Token;
        /// <summary>
        /// The token type.
        /// </summary>
        private readonly AuthenticationToken m_TokenType;

        /// <summary>
        /// Creates a service object with the given user ID, authentication token and token type.
        /// </summary>
        /// <param name="userId">User ID for the service object.</param>
        /// <param name="token">Authentication token for the service object.</param>
        /// <param name="tokenType">One of the tokens specified in AuthenticationToken.</param>
        protected LiveNetBase(string userId, string token, AuthenticationToken tokenType)
        {
            // Empty strings are rejected along with null, though both are reported as
            // ArgumentNullException.
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException("userId");
            }
            if (string.IsNullOrEmpty(token))
            {
                throw new ArgumentNullException("token");
            }
            // Only these two kinds are accepted because BuildRequest knows an Authorization header
            // format for just these; any other value would yield a request with no credentials.
            if (tokenType != AuthenticationToken.DomainAuthenticationToken &&
                tokenType != AuthenticationToken.RelyingPartySuite)
            {
                throw new ArgumentException(LiveNetResources.InvalidTokenTypeException, "tokenType");
            }
            m_UserId = userId;
            m_Token = token;
            m_TokenType = tokenType;
        }

        /// <summary>
        /// Property to get the service object's authentication token.
        /// </summary>
        /// <value>The authentication token.</value>
        public string Token
        {
            get { return m_Token; }
        }

        /// <summary>
        /// Property to get the service object's user ID.
        /// </summary>
        /// <value>The User ID.</value>
        public string UserId
        {
            get { return m_UserId; }
        }

        /// <summary>
        /// Utility function to set properties common to all requests. 
        /// </summary>
        /// <param name="url">The URL for the request.</param>
        /// <param name="method">The HTTP method to use for this request.</param>
        protected HttpWebRequest BuildRequest(Uri url, string method)
        {
            // The cast holds only for http and https URLs; other schemes make WebRequest.Create
            // return a different request type.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // The configured application name identifies this client to the service; the
            // configuration section is read on every request rather than cached here.
            request.UserAgent = ConfigurationSectionHandler.Get().ApplicationName;
            request.Method = method;

            // No default branch is needed: the constructor admits only these two token kinds, so
            // every built request gets exactly one Authorization header.
            switch (m_TokenType)
            {
                case AuthenticationToken.DomainAuthenticationToken:
                    // The token is wrapped in quotes verbatim, so a token containing a double
                    // quote would break the header value.
                    request.Headers.Add("Authorization",
                                        string.Format(CultureInfo.InvariantCulture, "DomainAuthToken at=\"{0}\"", Token));
                    break;
                case AuthenticationToken.RelyingPartySuite:
                    request.Headers.Add("Authorization", string.Format(CultureInfo.InvariantCulture, "WLID1.0 t=\"{0}\"", Token));
                    break;

            }

            return request;
        }
    }
}
