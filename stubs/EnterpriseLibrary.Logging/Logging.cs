// Stand-in for Enterprise Library's logging block, which no registry serves: the container that
// hands out the LogWriter, and a LogWriter that really writes each LogEntry, one line through
// System.Diagnostics.Trace (whose listeners the configuration file chooses).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public class EnterpriseLibraryContainer
    {
        public static EnterpriseLibraryContainer Current { get; } = new EnterpriseLibraryContainer();

        public T GetInstance<T>() where T : new()
        {
            return new T();
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public ICollection<string> Categories { get; set; } = new List<string>();
        public string Title { get; set; }
        public string Message { get; set; }
        public IDictionary<string, object> ExtendedProperties { get; set; }
        public TraceEventType Severity { get; set; } = TraceEventType.Information;
        public DateTime TimeStamp { get; set; } = DateTime.Now;

        public override string ToString()
        {
            string extended = ExtendedProperties == null ? "" :
                string.Concat(ExtendedProperties.Select(p => " | " + p.Key + ": " + p.Value));
            return string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}: {4}{5}",
                TimeStamp, Severity, string.Join(",", Categories), Title, Message, extended);
        }
    }

    public class LogWriter
    {
        public void Write(LogEntry entry)
        {
            Trace.WriteLine(entry.ToString(), string.Join(",", entry.Categories));
        }
    }
}
