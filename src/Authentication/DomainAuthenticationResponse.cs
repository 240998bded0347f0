using System;

namespace LiveNet.Authentication
{
    /// <summary>
    /// Represents the result of the authentication, which will contain the owner handle and domain authentication token, if one was provided.
    /// </summary>
    public sealed class DomainAuthenticationResponse
    {
        private readonly string m_ownerHandle;
        private readonly string m_domainAuthToken;
        private readonly DomainAuthenticationResponseCode m_ResponseCode;

        /// <summary>
        /// This form leaves the handle and token null, so callers must check Success before using
        /// them.
        /// </summary>
        internal DomainAuthenticationResponse(DomainAuthenticationResponseCode responseCode)
        {
            m_ResponseCode = responseCode;
        }

        internal DomainAuthenticationResponse(string ownerHandle, string domainAuthToken, DomainAuthenticationResponseCode responseCode)
        {
            // A response that carries credentials must carry both, non-empty.
            if (string.IsNullOrEmpty(ownerHandle))
            {
                throw new ArgumentNullException("ownerHandle");
            }
            if (string.IsNullOrEmpty(domainAuthToken))
            {
                throw new ArgumentNullException("domainAuthToken");
            }

            m_ownerHandle = ownerHandle;
            m_domainAuthToken = domainAuthToken;
            m_ResponseCode = responseCode;
        }

        /// <summary>
        /// The owner handle.
        /// </summary>
        public string OwnerHandle
        {
            get { return m_ownerHandle; }
        }

        /// <summary>
        /// The domain authentication token.
        /// </summary>
        public string DomainAuthToken
        {
            get { return m_domainAuthToken; }
        }

        /// <summary>
        /// The response code of the authentication.
        /// </summary>
        public DomainAuthenticationResponseCode ResponseCode
        {
            get { return m_ResponseCode; }
        }

        public bool Success
        {
            // Only the Ok code counts as success.
            get { return m_ResponseCode == DomainAuthenticationResponseCode.Ok; }
        }
    }
}
