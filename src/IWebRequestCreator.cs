using System;
using System.Net;

using LiveNet.Authentication;

namespace LiveNet
{
    /// <summary>
    /// Creates the web requests of a service, signed with that service's authentication details.
    /// </summary>
    /// <typeparam name="TAuthenticationDetails">the authentication details the requests carry.</typeparam>
    public interface IWebRequestCreator<TAuthenticationDetails> where TAuthenticationDetails : LiveNetAuthenticationDetails
    {
        /// <summary>
        /// Creates an <see cref="HttpWebRequest"/>, given the url and authentication credentials.
        /// </summary>
        /// <param name="url">url to create the request for.</param>
        /// <param name="authenticationDetails">the authentication of this request.</param>
        /// <returns>The created http web request.</returns>
        HttpWebRequest Create(Uri url, TAuthenticationDetails authenticationDetails);
    }
}
