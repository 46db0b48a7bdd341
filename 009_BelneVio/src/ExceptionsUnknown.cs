/*
 * Defines three subtypes of ExceptionUnknown. The login and reporting variants can only be built
 * around an inner exception, and their single-argument constructor passes an empty message.
 */
namespace BelneVio
{
    public class ExceptionUnknownUnknown : ExceptionUnknown
    {
        public ExceptionUnknownUnknown() : base() { }
        public ExceptionUnknownUnknown(string message) : base(message) { }
        public ExceptionUnknownUnknown(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Only this type in the group hands a lone inner exception to the base unchanged instead
        /// of pairing it with an empty message.
        /// </summary>
        public ExceptionUnknownUnknown(System.Exception inner) : base(inner) { }
    }

    public class ExceptionUnknownLogin : ExceptionUnknown
    {
        public ExceptionUnknownLogin(System.Exception inner) : base("", inner) { }
        public ExceptionUnknownLogin(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionUnknownReporting : ExceptionUnknown
    {
        public ExceptionUnknownReporting(System.Exception inner) : base("", inner) { }
        public ExceptionUnknownReporting(string message, System.Exception inner) : base(message, inner) { }
    }

}
