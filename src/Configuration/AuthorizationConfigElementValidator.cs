using System;
using System.Configuration;
using System.Text.RegularExpressions;

namespace LiveNet.Configuration
{
    /// <summary>
    /// A class to validate the configuration element.
    /// </summary>
    public class AuthorizationConfigElementValidator<T> : ConfigurationValidatorBase where T : struct
    {
        /// <summary>
        /// Given a type and value, validate an authorization configuration element's properties.
        /// </summary>
        public override void Validate(object value)
        {
            AuthorizationConfigElement<T> elem = (AuthorizationConfigElement<T>) value;
            // The whole value must be an application-relative path starting with "~" or a url
            // with one of the schemes below.
            Regex validUrlChecker =
                new Regex(@"^(~|((https?|ftp|gopher|telnet|file|notes|ms-help):((//)|(\\\\))+))[\w\d:#@%/;$()~_?\+-=\\\.&]*$");

            // Both urls are required, so neither reaches this check as null once the section is
            // loaded.
            if (!validUrlChecker.IsMatch(elem.PermissionReturnUrl))
            {
                throw new ConfigurationErrorsException("PermissionReturnUrl is not a valid url.");
            }

            if (!validUrlChecker.IsMatch(elem.PrivacyUrl))
            {
                throw new ConfigurationErrorsException("PrivacyUrl is not a valid url.");
            }
        }

        /// <summary>
        /// Only the exact closed generic type is accepted, not derived types.
        /// </summary>
        public override bool CanValidate(Type type)
        {
            return typeof(AuthorizationConfigElement<T>) == type;
        }
    }
}
