/*
 * Sends log entries through an Enterprise Library LogWriter that is resolved once and shared by
 * every call. Each public Write method builds a category, title, message and severity and funnels
 * them into one LogEntry, which the private Write(LogEntry) hands to the writer. Exception
 * messages are built by walking the InnerException chain, and prepareExceptionInfo joins that text
 * with an optional formatted prefix. Most helpers turn commas into semicolons and CR or LF into
 * '|' so the entry stays on one line, but the Error and Critical exception paths leave the message
 * as is and move the stack trace into ExtendedProperties.
 */
using System;
using System.Collections.Generic;
using BelneVio.Instrumentation;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging;


namespace BelneVio.Diagnostics
{
    public class Logger
    {
        /// <summary>
        /// Resolved from the container in the static initializer, so it is fetched the first time
        /// Logger is used and reused for every later entry.
        /// </summary>
        private static LogWriter writer = EnterpriseLibraryContainer.Current.GetInstance<LogWriter>();

        private static void Write(LogEntry le)
        {
            writer.Write(le);
        }

        private static void Write(LogCategory category, string title, string message, IDictionary<string, object> extendedProperties, System.Diagnostics.TraceEventType severity)
        {
            // The collection initializer adds the category's StringValue() text to the entry's
            // existing Categories collection, so each entry carries exactly one category.
            Write(new LogEntry { Categories = { category.StringValue() }, Title = title, Message = message, ExtendedProperties = extendedProperties, Severity = severity });
        }

        /// <summary>
        /// The name a class's log titles start with.
        /// </summary>
        public static string ClassNameForLogging<T>()
        {
            // Name gives the bare type name with no namespace, so T = DoneTodosDataManager yields
            // "DoneTodosDataManager".
            return typeof(T).Name;
        }

        public static void Write(string message, System.Diagnostics.TraceEventType severity)
        {
            Write(LogCategory.General, null, message, severity);
        }
        public static string GetErrorsText(Exception ex)
        {
            if (ex == null)
                return string.Empty;
            // Recurses through InnerException, so an outer "A" wrapping an inner "B" gives "A; " +
            // NewLine + "B", and a null exception gives an empty string.
            if (ex.InnerException == null) return ex.Message;
            else return ex.Message + "; " + Environment.NewLine + GetErrorsText(ex.InnerException);
        }

	    /// <summary>
	    /// Logs under the Exception category with a fixed title and the joined message only, with
	    /// no stack trace.
	    /// </summary>
	    [Obsolete]
        public static void Write(Exception ex, System.Diagnostics.TraceEventType severity)
        {
            string message = GetErrorsText(ex);
            Write(LogCategory.Exception, "ErrorMessage Occured", message, severity);
        }

        public static void Write(LogCategory category, string title, string message, System.Diagnostics.TraceEventType severity)
        {
            Write(category, title, message, null, severity);
        }

        public static void WriteGeneralInformation(string title, string format, params object[] args)
        {
            string message = string.Format(format, args);
            LogCategory category = LogCategory.General;
            System.Diagnostics.TraceEventType severity = System.Diagnostics.TraceEventType.Information;
            // On the message "a,b\r\nc" this gives "a;b||c", so the entry holds no commas and no
            // line breaks.
            if (message != null)
                message = message.Replace(',', ';').Replace
                    ('\r', '|').Replace('\n', '|');
            if (title != null)
                title = title.Replace(',', ';').Replace
                    ('\r', '|').Replace('\n', '|');
            Write(category, title, message, null, severity);
        }

        public static void WriteGeneralVerbose(string title, string format, params object[] args)
        {
            string message = string.Format(format, args);
            LogCategory category = LogCategory.General;
            System.Diagnostics.TraceEventType severity = System.Diagnostics.TraceEventType.Verbose;
            if (message != null)
                message = message.Replace(',', ';').Replace
                    ('\r', '|').Replace('\n', '|');
            if (title != null)
                title = title.Replace(',', ';').Replace
                    ('\r', '|').Replace('\n', '|');
            Write(category, title, message, null, severity);
        }

        public static void WriteGeneralWarning(string title, string format, params object[] args)
        {
            string message = string.Format(format, args);
            LogCategory category = LogCategory.General;
            System.Diagnostics.TraceEventType severity = System.Diagnostics.TraceEventType.Warning;
            if (message != null)
                message = message.Replace(',', ';').Replace
                    ('\r', '|').Replace('\n', '|');
            if (title != null)
                title = title.Replace(',', ';').Replace
                    ('\r', '|').Replace('\n', '|');
            Write(category, title, message, null, severity);
        }

        /// <summary>
        /// Unlike WriteExceptionError, this logs under General with Warning severity and folds the
        /// stack trace into the message text instead of ExtendedProperties.
        /// </summary>
        public static void WriteGeneralWarning(string title, Exception Exception, string format = null, params object[] args)
        {
            string message;

            System.Collections.Generic.Dictionary
                <string, object> dictionary;

            prepareExceptionInfo(out message, out dictionary,
                Exception, format, args);

            string stackTraceDescription = "";

            // The dictionary is non-null only when the exception has a stack trace, and then its
            // one pair adds "Key: StackTrace ... Value: <trace>; " after the message.
            if (dictionary != null)
            {
                foreach (System.Collections.Generic.KeyValuePair
                    <string, object> pair in dictionary)
                {
                    stackTraceDescription +=
                        "Key: " + pair.Key + " ... Value: " +
                        pair.Value.ToString() + "; ";
                }
                if (message == null)
                    message = stackTraceDescription;
                else
                    message = message + "; " + stackTraceDescription;
            }

            // Runs after the stack trace is appended, so its line breaks and commas become '|' and
            // ';' too, and on Windows the "; " + NewLine join from GetErrorsText turns into ";
            // ||".
            if (message != null)
                message = message.Replace(',', ';').Replace
                    ('\r', '|').Replace('\n', '|');
            Write(LogCategory.General, title, message, null,
                System.Diagnostics.TraceEventType.Warning);
        }

        public static void WriteExceptionError(
            string title, Exception Exception,
            string format = null, params object[] args)
        {
            writeException(
                System.Diagnostics.TraceEventType.Error,
                title, Exception, format, args);
        }

        public static void WriteExceptionCritical(
            string title, Exception Exception,
            string format = null, params object[] args)
        {
            writeException(
                System.Diagnostics.TraceEventType.Critical,
                title, Exception, format, args);
        }

        /// <summary>
        /// Logs under the Exception category at the given severity, passing the stack-trace
        /// dictionary as ExtendedProperties; the message keeps its commas and line breaks.
        /// </summary>
        private static void writeException(
            System.Diagnostics.TraceEventType severity,
            string title, Exception Exception, string format = null, params object[] args)
        {
            string message;

            System.Collections.Generic.Dictionary
                <string, object> dictionary;

            prepareExceptionInfo(out message, out dictionary,
                Exception, format, args);

            LogCategory category = LogCategory.Exception;

            Write(category, title, message, dictionary, severity);
        }

        private static void prepareExceptionInfo(out string message,
            out System.Collections.Generic.Dictionary
                <string, object> dictionary,
                Exception Exception,
                string format = null, params object[] args)
        {
            message = "";

            // GetErrorsText returns an empty string for a null exception, so details is "" in that
            // case.
            string details = GetErrorsText(Exception) ?? "";

            if (format != null)
                message = string.Format(format, args);

            // Format "Saving {0}" with args 7 and exception "Timeout" gives "Saving 7: Timeout";
            // with no format the result is ": Timeout"; with neither it stays "".
            message = message +
                (message.Length > 0 || details.Length > 0 ? ": " : "")
                + details;

            dictionary = null;

            // Only a thrown exception has a StackTrace, so a newly constructed exception leaves
            // the dictionary null.
            if (Exception != null && Exception.StackTrace != null)
            {
                dictionary = new Dictionary<string, Object>();
                dictionary.Add("StackTrace",
                    Exception.StackTrace.ToString());
            }
        }
    }
}
