// Stand-in plumbing: sends the requests that the library makes to a public service host to a
// stand-in on this machine, as a plain http request to the same path.
using System;
using System.Net;

namespace LiveNet.Stubs
{
    /// <summary>
    /// Creates the requests for one public url prefix, pointed at a stand-in's address.
    /// </summary>
    public sealed class Redirect : IWebRequestCreate
    {
        private readonly Uri m_Address;

        private Redirect(Uri address)
        {
            m_Address = address;
        }

        /// <summary>
        /// Points every request whose url starts with the prefix at the address. A prefix keeps the
        /// first address it is given for the life of the process.
        /// </summary>
        /// <returns>False when the prefix was already pointed elsewhere.</returns>
        public static bool Register(string publicPrefix, Uri address)
        {
            return WebRequest.RegisterPrefix(publicPrefix, new Redirect(address));
        }

        public WebRequest Create(Uri uri)
        {
            return WebRequest.Create(new Uri(m_Address, uri.PathAndQuery));
        }
    }
}
