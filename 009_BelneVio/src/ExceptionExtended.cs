using System;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace BelneVio
{
    /// <summary>
    /// Root of the application's errors. A concrete type's name tells what went wrong:
    /// Exception + type (Data, Security, Unknown) + module (Admin, Contract, ...) + action
    /// (Save, Read, ...) + cause; each part is shown through its ErrType/ErrModule/ErrAction/
    /// ErrCause/ErrAdvice string in ValriBex's RscErrorMessages, in the current UI culture.
    /// </summary>
    public abstract class ExceptionExtended : Exception
    {
        private static readonly string[] Types = { "Data", "Security", "Unknown" };
        private static readonly string[] Modules = { "Admin", "Alerts", "Application", "Contract", "Dashboard", "Entity", "Login", "Reporting", "Search", "Todos", "Unknown" };
        private static readonly string[] Actions = { "Export", "Files", "Identify", "Import", "Init", "Maps", "Read", "Reporting", "Save", "Delete", "Unknown" };

        private static readonly Lazy<ResourceManager> errorMessages = new Lazy<ResourceManager>(() =>
        {
            try { return new ResourceManager("ValriBex.RscErrorMessages", Assembly.Load("ValriBex")); }
            catch (Exception) { return null; }
        });

        public ExceptionExtended() : base() { }
        public ExceptionExtended(string message) : base(message) { }
        public ExceptionExtended(string message, Exception inner) : base(message, inner) { }
        public ExceptionExtended(Exception inner) : base(inner == null ? null : inner.Message, inner) { }

        public string ErrType { get { return text("ErrType", part(0)); } }
        public string ErrModule { get { return text("ErrModule", part(1)); } }
        public string ErrAction { get { return text("ErrAction", part(2)); } }

        /// <summary>
        /// The cause's string, with the message filled into its {0}; the message alone where the
        /// cause has no string.
        /// </summary>
        public string ErrCause
        {
            get
            {
                string cause = causeText("ErrCause");
                if (cause == null)
                    return Message;
                try { return string.Format(cause, Message); }
                catch (FormatException) { return cause; }
            }
        }

        public string ErrAdvice { get { return causeText("ErrAdvice") ?? ""; } }

        /// <summary>
        /// Splits the type's name into type, module, action and cause; a part that is not there
        /// stays empty and what is left is the cause.
        /// </summary>
        private string[] parts()
        {
            string rest = GetType().Name;
            if (rest.StartsWith("Exception"))
                rest = rest.Substring("Exception".Length);
            string[] result = new string[4];
            string[][] known = { Types, Modules, Actions };
            for (int i = 0; i < known.Length; i++)
            {
                string found = known[i].FirstOrDefault(k => rest.StartsWith(k));
                result[i] = found ?? "";
                if (found != null)
                    rest = rest.Substring(found.Length);
            }
            result[3] = rest;
            return result;
        }

        private string part(int index)
        {
            return parts()[index];
        }

        private static string lookup(string key)
        {
            ResourceManager rm = errorMessages.Value;
            if (rm == null)
                return null;
            try { return rm.GetString(key, System.Threading.Thread.CurrentThread.CurrentUICulture); }
            catch (MissingManifestResourceException) { return null; }
        }

        private static string text(string prefix, string name)
        {
            if (string.IsNullOrEmpty(name))
                return "";
            return lookup(prefix + name) ?? name;
        }

        /// <summary>
        /// The cause's string under the narrowest name that has one: the part after the action,
        /// after the module, after the type, or the whole name.
        /// </summary>
        private string causeText(string prefix)
        {
            string[] p = parts();
            string[] candidates =
            {
                p[3],
                p[2] + p[3],
                p[1] + p[2] + p[3],
                p[0] + p[1] + p[2] + p[3]
            };
            foreach (string candidate in candidates.Where(c => c.Length > 0).Distinct())
            {
                string found = lookup(prefix + candidate);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
