namespace LiveNet.Authentication
{
    /// <summary>
    /// This class represents the authentication details for the Live Net WebServices.
    /// This is the base class that derived classes use.
    /// </summary>
    public abstract class LiveNetAuthenticationDetails
    {
        /// <summary>
        /// Protected Constructor.
        /// </summary>
        protected LiveNetAuthenticationDetails()
        {
        }
    }
}
