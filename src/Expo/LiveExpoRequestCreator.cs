using System;
using System.Net;
using LiveNet.Authentication;

namespace LiveNet.Expo
{
    /// <summary>
    /// Represents the default request object creator for https requests.  
    /// </summary>
    internal sealed class LiveExpoRequestCreator : IWebRequestCreator<LiveExpoAuthenticationDetails>
    {
        /// <summary>
        /// Creates an https <see cref="HttpWebRequest"/>, given the url and authentication credentials.
        /// </summary>
        /// <param name="url">url to create the request for.</param>
        /// <param name="authenticationDetails">the authentication of this request.</param> 
        /// <returns>The created http web request.</returns>
        public HttpWebRequest Create(Uri url, LiveExpoAuthenticationDetails authenticationDetails)
        {
            // This creator adds no authorization header, so the request carries no credentials
            // from these details.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            return request;
        }
    }
}
