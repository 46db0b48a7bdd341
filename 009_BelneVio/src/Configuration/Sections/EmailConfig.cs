/*
 * Reads the <email> element of the belneVio section: the SMTP host, port, SSL flag and login, and
 * the contact and support addresses. Every value is read-only from the configuration file, and the
 * host, port and SSL flag fall back to their declared defaults where the attribute is absent.
 */
using System.Configuration;

namespace BelneVio.Configuration.Sections
{
    /// <summary>
    /// The SMTP server mail goes through, and the addresses mail is sent from.
    /// </summary>
    public class EmailConfig : ConfigurationElement
    {
        /// <summary>
        /// A missing attribute gives 127.0.0.1. That includes the empty section
        /// ConfigurationProvider.Default builds when the file has no belneVio section.
        /// </summary>
        [ConfigurationProperty("smtpHost", DefaultValue = "127.0.0.1")]
        public string SmtpHost
        {
            get { return (string)this["smtpHost"]; }
        }

        /// <summary>
        /// An absent smtpPort reads as 0.
        /// </summary>
        [ConfigurationProperty("smtpPort", DefaultValue = 0)]
        public int SmtpPort
        {
            get { return (int)this["smtpPort"]; }
        }

        /// <summary>
        /// SSL stays off unless the file sets enableSsl.
        /// </summary>
        [ConfigurationProperty("enableSsl", DefaultValue = false)]
        public bool EnableSsl
        {
            get { return (bool)this["enableSsl"]; }
        }

        [ConfigurationProperty("credentialsUserName")]
        public string CredentialsUserName
        {
            get { return (string)this["credentialsUserName"]; }
        }

        [ConfigurationProperty("credentialsPassword")]
        public string CredentialsPassword
        {
            get { return (string)this["credentialsPassword"]; }
        }

        [ConfigurationProperty("contactEmail")]
        public string ContactEmail
        {
            get { return (string)this["contactEmail"]; }
        }

        [ConfigurationProperty("supportEmail")]
        public string SupportEmail
        {
            get { return (string)this["supportEmail"]; }
        }
    }
}
