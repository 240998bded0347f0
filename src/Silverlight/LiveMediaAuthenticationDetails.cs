using System;

using LiveNet.Authentication;

namespace LiveNet.Silverlight
{
    /// <summary>
    /// The account id and key that sign every request to the LiveMedia service.
    /// </summary>
    public sealed class LiveMediaAuthenticationDetails : LiveNetAuthenticationDetails
    {
        private readonly string m_AccountId;
        private readonly string m_AccountKey;

        /// <summary>
        /// Constructor to set up the LiveMedia authentication details.
        /// </summary>
        /// <param name="accountId">the account id.</param>
        /// <param name="accountKey">the account key.</param>
        public LiveMediaAuthenticationDetails(string accountId, string accountKey)
        {
            if (String.IsNullOrEmpty(accountId))
            {
                throw new ArgumentNullException("accountId");
            }

            if (String.IsNullOrEmpty(accountKey))
            {
                throw new ArgumentNullException("accountKey");
            }

            m_AccountId = accountId;
            m_AccountKey = accountKey;
        }

        /// <summary>
        /// Returns the account id.
        /// </summary>
        public string AccountId
        {
            get { return m_AccountId; }
        }

        /// <summary>
        /// Returns the account key.
        /// </summary>
        public string AccountKey
        {
            get { return m_AccountKey; }
        }
    }
}
