using System.Configuration;

namespace BelneVio.Configuration.Sections
{
    /// <summary>
    /// The alerter's settings: the address its mails link a contract to.
    /// </summary>
    public class AlertsServiceConfig : ConfigurationElement
    {
        [ConfigurationProperty("contractViewURL")]
        public string ContractViewURL
        {
            get { return (string)this["contractViewURL"]; }
        }
    }
}
