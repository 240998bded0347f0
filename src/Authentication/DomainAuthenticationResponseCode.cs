namespace LiveNet.Authentication
{
    /// <summary>
    /// The result code of a domain authentication.
    /// </summary>
    public enum DomainAuthenticationResponseCode
    {
        /// <summary>
        /// The authentication succeeded.
        /// </summary>
        Ok
    }
}
