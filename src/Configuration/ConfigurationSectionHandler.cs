using System.Configuration;

namespace LiveNet.Configuration
{
    /// <summary>
    /// The LiveNet section of the application's .config file, declared in configSections under
    /// the name "liveNet": &lt;liveNet applicationName="..." /&gt;.
    /// </summary>
    public sealed class ConfigurationSectionHandler : ConfigurationSection
    {
        /// <summary>
        /// Reads the "liveNet" section from the application's .config file.
        /// </summary>
        public static ConfigurationSectionHandler Get()
        {
            return (ConfigurationSectionHandler)ConfigurationManager.GetSection("liveNet");
        }

        /// <summary>
        /// The application name, sent as the User-Agent of every request.
        /// </summary>
        [ConfigurationProperty("applicationName", IsRequired = true)]
        public string ApplicationName
        {
            get { return (string)this["applicationName"]; }
        }
    }
}
