using System;
using System.Net;

namespace LiveNet.Silverlight
{
    /// <summary>
    /// Creates the requests to the LiveMedia service, with the account id and key as HTTP Basic
    /// credentials.
    /// </summary>
    public sealed class LiveMediaRequestCreator : IWebRequestCreator<LiveMediaAuthenticationDetails>
    {
        /// <summary>
        /// Creates an <see cref="HttpWebRequest"/>, given the url and authentication credentials.
        /// </summary>
        /// <param name="url">url to create the request for.</param>
        /// <param name="authenticationDetails">the authentication of this request.</param>
        /// <returns>The created http web request.</returns>
        public HttpWebRequest Create(Uri url, LiveMediaAuthenticationDetails authenticationDetails)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Credentials = new NetworkCredential(authenticationDetails.AccountId, authenticationDetails.AccountKey);
            return request;
        }
    }
}
