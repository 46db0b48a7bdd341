/*
 * Reads a configuration section's list of job elements into QuartzJob objects, which the framework
 * builds through CreateNewElement and indexes by each element's Key, so callers can fetch a job by
 * position or by key.
 */
using System;
using System.Configuration;

namespace BelneVio.Configuration.Sections
{
    [ConfigurationCollection(typeof(QuartzJob))]
    public class QuartzJobs : ConfigurationElementCollection
    {
        internal const string PropertyName = "job";

        public QuartzJob this[int index]
        {
            get { return (QuartzJob)BaseGet(index); }
        }

        /// <summary>
        /// Hides the base string indexer to return a typed job, and gives null when no element has
        /// that key.
        /// </summary>
        new public QuartzJob this[string key]
        {
            get { return (QuartzJob)BaseGet(key); }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMapAlternate; }
        }

        protected override string ElementName
        {
            get { return PropertyName; }
        }

        protected override bool IsElementName(string elementName)
        {
            // The match ignores case, so <Job> and <JOB> are also read as job entries.
            return elementName.Equals(PropertyName, StringComparison.InvariantCultureIgnoreCase);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new QuartzJob();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((QuartzJob)element).Key;
        }
    }
}
