namespace LiveNet.Authentication
{
    /// <summary>
    /// The kinds of authentication token a request can be signed with.
    /// </summary>
    public enum AuthenticationToken
    {
        /// <summary>
        /// A domain authentication token (DAT), sent as "DomainAuthToken at=...".
        /// </summary>
        DomainAuthenticationToken,

        /// <summary>
        /// A delegated authentication token of the relying party suite, sent as "WLID1.0 t=...".
        /// </summary>
        RelyingPartySuite
    }
}
