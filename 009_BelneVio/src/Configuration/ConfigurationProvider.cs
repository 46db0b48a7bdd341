using System.Configuration;
using BelneVio.Configuration.Sections;

namespace BelneVio.Configuration
{
    /// <summary>
    /// The application's own settings: the &lt;belneVio&gt; section of the configuration file,
    /// holding &lt;email&gt;, &lt;storage&gt;, &lt;alertsService&gt; and &lt;quartzJobs&gt;. Default is that
    /// section, or an empty one (every value at its default) where the file has none.
    /// </summary>
    public class ConfigurationProvider : ConfigurationSection
    {
        public const string SectionName = "belneVio";

        private static ConfigurationProvider _default;

        public static ConfigurationProvider Default
        {
            get
            {
                if (_default == null)
                    _default = (ConfigurationManager.GetSection(SectionName) as ConfigurationProvider) ?? new ConfigurationProvider();
                return _default;
            }
        }

        [ConfigurationProperty("email")]
        public EmailConfig Email
        {
            get { return (EmailConfig)this["email"]; }
        }

        [ConfigurationProperty("storage")]
        public StorageConfig Storage
        {
            get { return (StorageConfig)this["storage"]; }
        }

        [ConfigurationProperty("alertsService")]
        public AlertsServiceConfig AlertsService
        {
            get { return (AlertsServiceConfig)this["alertsService"]; }
        }

        [ConfigurationProperty("quartzJobs")]
        public QuartzJobs QuartzJobs
        {
            get { return (QuartzJobs)this["quartzJobs"]; }
        }
    }
}
