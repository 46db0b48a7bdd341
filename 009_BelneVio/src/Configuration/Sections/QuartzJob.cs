/*
 * Reads one job element of the quartzJobs collection: the key that names the job and its cron
 * schedule.
 */
using System.Configuration;

namespace BelneVio.Configuration.Sections
{
    /// <summary>
    /// One scheduled job: &lt;job key="alerterJobs.default" cronExpression="0 0/5 * * * ?" /&gt;.
    /// </summary>
    public class QuartzJob : ConfigurationElement
    {
        /// <summary>
        /// IsKey makes this value the element's identity within its collection.
        /// </summary>
        [ConfigurationProperty("key", IsRequired = true, IsKey = true)]
        public string Key
        {
            get { return (string)this["key"]; }
        }

        /// <summary>
        /// Like the key, the configuration system rejects a job element without it.
        /// </summary>
        [ConfigurationProperty("cronExpression", IsRequired = true)]
        public string CronExpression
        {
            get { return (string)this["cronExpression"]; }
        }
    }
}
