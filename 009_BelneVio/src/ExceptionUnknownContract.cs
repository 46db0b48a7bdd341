/*
 * Builds a tree under ExceptionUnknown with ExceptionUnknownContract as the common base for four
 * sealed subclasses: Init, Read, Save and Files. Every constructor requires an inner exception,
 * and the single-argument forms pass an empty message, so a handler can catch the whole group
 * through the base or pick one stage by its type.
 */
using System;

namespace BelneVio
{
    public class ExceptionUnknownContract : ExceptionUnknown
    {
        /// <summary>
        /// Supplies an empty message, leaving the details to the inner exception.
        /// </summary>
        public ExceptionUnknownContract(Exception inner) : base("", inner) { }

        public ExceptionUnknownContract(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class ExceptionUnknownContractInit : ExceptionUnknownContract
    {
        public ExceptionUnknownContractInit(Exception inner) : base("", inner) { }

        public ExceptionUnknownContractInit(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class ExceptionUnknownContractRead : ExceptionUnknownContract
    {
        public ExceptionUnknownContractRead(Exception inner) : base("", inner) { }

        public ExceptionUnknownContractRead(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class ExceptionUnknownContractSave : ExceptionUnknownContract
    {
        public ExceptionUnknownContractSave(Exception inner) : base("", inner) { }

        public ExceptionUnknownContractSave(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Like its three siblings this type is sealed, so nothing can derive from it.
    /// </summary>
    public sealed class ExceptionUnknownContractFiles : ExceptionUnknownContract
    {
        public ExceptionUnknownContractFiles(Exception inner) : base("", inner) { }

        public ExceptionUnknownContractFiles(string message, Exception inner) : base(message, inner) { }
    }
}
