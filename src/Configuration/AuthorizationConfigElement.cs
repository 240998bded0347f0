using System.Configuration;


namespace LiveNet.Configuration
{
    /// <summary>
    /// Represents the configuration properties required for a LiveAuthorization.aspx page.
    /// </summary>
    /// <typeparam name="T">The permissions to request for a given user.</typeparam>
    public sealed class AuthorizationConfigElement<T> : ConfigurationElement where T : struct
    {
        /// <summary>
        /// The return url which will handle the result of the DelAuth.dll.
        /// </summary>
        [ConfigurationProperty("permissionReturnUrl", IsRequired = true)]
        public string PermissionReturnUrl
        {
            // Required by the configuration attribute, so a missing value fails when the section
            // loads.
            get { return (string)this["permissionReturnUrl"]; }
            set { this["permissionReturnUrl"] = value; }
        }

        /// <summary>
        /// The url to the privacy statement page.
        /// </summary>
        [ConfigurationProperty("privacyUrl", IsRequired = true)]
        public string PrivacyUrl
        {
            get { return (string)this["privacyUrl"]; }
            set { this["privacyUrl"] = value; }
        }

        /// <summary>
        /// The permissions to request for this user.
        /// </summary>
        [ConfigurationProperty("permissionString", IsRequired = true)]
        public T PermissionString
        {
            // T is a struct, expected to be a permissions enum, which the configuration system
            // converts from the attribute text.
            get { return (T)this["permissionString"]; }
            set { this["permissionString"] = value; }
        }
        
        /// <summary>
        /// Set to true if https, otherwise false.
        /// </summary>
        [ConfigurationProperty("useHttps", IsRequired = false, DefaultValue = true )]
        public bool UseHttps
        {
            get { return (bool)this["useHttps"]; }
            set { this["useHttps"] = value; }
        }
    }
}
