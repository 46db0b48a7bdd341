/*
 * Exposes the storage attributes of a configuration element as typed, read-only properties. Each
 * getter reads its attribute through the ConfigurationElement indexer under the key given in its
 * ConfigurationProperty attribute, then casts the result to the property's type. Only Destination,
 * QuareraServer and IsTestEnvironment declare defaults.
 */
using System.Configuration;

namespace BelneVio.Configuration.Sections
{
    /// <summary>
    /// Where contract files are kept: a local folder (served under RootUrl) or a Quarera
    /// document server.
    /// </summary>
    public class StorageConfig : ConfigurationElement
    {
        /// <summary>
        /// The destination attribute's text must name one of these members, or reading it from the
        /// configuration fails.
        /// </summary>
        public enum StorageDestination
        {
            LocalFileSystem,
            QuareraFileSystem
        }

        /// <summary>
        /// When the attribute is absent, LocalFileSystem is returned, so the getter's cast always
        /// receives an enum value.
        /// </summary>
        [ConfigurationProperty("destination", DefaultValue = StorageDestination.LocalFileSystem)]
        public StorageDestination Destination
        {
            get { return (StorageDestination)this["destination"]; }
        }

        [ConfigurationProperty("rootFolder")]
        public string RootFolder
        {
            get { return (string)this["rootFolder"]; }
        }

        [ConfigurationProperty("rootUrl")]
        public string RootUrl
        {
            get { return (string)this["rootUrl"]; }
        }

        [ConfigurationProperty("tempDir")]
        public string TempDir
        {
            get { return (string)this["tempDir"]; }
        }

        [ConfigurationProperty("tempGalleryDir")]
        public string TempGalleryDir
        {
            get { return (string)this["tempGalleryDir"]; }
        }

        [ConfigurationProperty("user")]
        public string User
        {
            get { return (string)this["user"]; }
        }

        [ConfigurationProperty("password")]
        public string Password
        {
            get { return (string)this["password"]; }
        }

        /// <summary>
        /// Scheme, host and port that QuareraStorage sends its requests to, in place of those its
        /// fixed addresses name.
        /// </summary>
        [ConfigurationProperty("quareraServer", DefaultValue = "http://127.0.0.1:90")]
        public string QuareraServer
        {
            get { return (string)this["quareraServer"]; }
        }

        /// <summary>
        /// When the attribute is absent, false is returned.
        /// </summary>
        [ConfigurationProperty("isTestEnvironment", DefaultValue = false)]
        public bool IsTestEnvironment
        {
            get { return (bool)this["isTestEnvironment"]; }
        }
    }
}
