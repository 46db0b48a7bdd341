/*
 * Builds a small tree under ExceptionUnknown, with ExceptionUnknownAdmin as the shared base for
 * sealed Read, Save and Init subclasses and an unsealed ClientSide subclass. Every constructor
 * takes an inner exception, so each of these types is created around another exception, and a
 * handler can catch the whole group through ExceptionUnknownAdmin.
 */
using System;

namespace BelneVio
{
    public class ExceptionUnknownAdmin : ExceptionUnknown
    {
        /// <summary>
        /// Passes an empty message when only the inner exception is given, and each subclass
        /// repeats this pattern.
        /// </summary>
        public ExceptionUnknownAdmin(Exception inner) : base("", inner) { }

        public ExceptionUnknownAdmin(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class ExceptionUnknownAdminRead : ExceptionUnknownAdmin
    {
        public ExceptionUnknownAdminRead(Exception inner) : base("", inner) { }

        public ExceptionUnknownAdminRead(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class ExceptionUnknownAdminSave : ExceptionUnknownAdmin
    {
        public ExceptionUnknownAdminSave(Exception inner) : base("", inner) { }

        public ExceptionUnknownAdminSave(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class ExceptionUnknownAdminInit : ExceptionUnknownAdmin
    {
        public ExceptionUnknownAdminInit(Exception inner) : base("", inner) { }

        public ExceptionUnknownAdminInit(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Unlike the Read, Save and Init variants, this type is not sealed, so further types can
    /// derive from it.
    /// </summary>
    public class ExceptionUnknownAdminClientSide : ExceptionUnknownAdmin
    {
        public ExceptionUnknownAdminClientSide(Exception inner) : base("", inner) { }

        public ExceptionUnknownAdminClientSide(string message, Exception inner) : base(message, inner) { }
    }
}
