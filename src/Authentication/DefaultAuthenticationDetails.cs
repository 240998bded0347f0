using System;

namespace LiveNet.Authentication
{
    /// <summary>
    /// The default application only authentication header.
    /// </summary>
    public sealed class DefaultAuthenticationDetails : LiveNetAuthenticationDetails
    {
        private readonly string m_UserId;
        private readonly string m_Token;
        private readonly AuthenticationToken m_TokenType;

        /// <summary>
        /// Constructor to set up the default authentication header.
        /// </summary>
        /// <param name="userId">the userId or puid.</param>
        /// <param name="token">the authentication token.</param>
        /// <param name="tokenType">the token type.</param>
        public DefaultAuthenticationDetails(string userId, string token, AuthenticationToken tokenType)
        {
            if (String.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException("userId");
            }

            if (String.IsNullOrEmpty(token))
            {
                throw new ArgumentNullException("token");
            }

            // Only these two token types are accepted, which keeps request creation from silently
            // sending an unsigned request.
            if (tokenType != AuthenticationToken.DomainAuthenticationToken && tokenType != AuthenticationToken.RelyingPartySuite)
            {
                throw new ArgumentException(LiveNetResources.InvalidTokenTypeException, "tokenType");
            }

            // All fields are readonly, so validated values cannot change after construction.
            m_UserId = userId;
            m_Token = token;
            m_TokenType = tokenType;
        }

        /// <summary>
        /// Returns the authentication token, DAT or DelAuth.
        /// </summary>
        public string Token
        {
            get { return m_Token; }
        }

        /// <summary>
        /// Returns the userId or puid.
        /// </summary>
        public string UserId
        {
            get { return m_UserId; }
        }

        public AuthenticationToken TokenType
        {
            get { return m_TokenType; }
        }
    }
}
