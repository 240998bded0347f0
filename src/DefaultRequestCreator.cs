using System;
using System.Net;
using System.Globalization;

using LiveNet.Authentication;

namespace LiveNet
{
    /// <summary>
    /// Represents the default request object creator for https requests.  
    /// </summary>
    public sealed class DefaultRequestCreator : IWebRequestCreator<DefaultAuthenticationDetails>
    {
        /// <summary>
        /// Creates an https <see cref="HttpWebRequest"/>, given the url and authentication credentials.
        /// </summary>
        /// <param name="url">url to create the request for.</param>
        /// <param name="authenticationDetails">the authentication of this request.</param> 
        /// <returns>The created http web request.</returns>
        public HttpWebRequest Create(Uri url, DefaultAuthenticationDetails authenticationDetails)
        {
            // The request scheme follows the url, so the root path decides whether it goes over
            // https.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            
            // The token type has already been restricted to these two values by the authentication
            // details constructor.
            switch (authenticationDetails.TokenType)
            {
                case AuthenticationToken.DomainAuthenticationToken:
                    // The token is placed inside double quotes as given, without escaping.
                    request.Headers.Add("Authorization", 
                        string.Format(CultureInfo.InvariantCulture, "DomainAuthToken at=\"{0}\"", 
                            authenticationDetails.Token));
                    break;
                case AuthenticationToken.RelyingPartySuite:
                    request.Headers.Add("Authorization",
                        string.Format(CultureInfo.InvariantCulture, "WLID1.0 t=\"{0}\"",
                            authenticationDetails.Token));
                    break;
                // Any other token type leaves the request without an Authorization header.
                default:
                    break;
            }

            return request;
        }
    }
}
