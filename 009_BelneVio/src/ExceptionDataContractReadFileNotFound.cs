using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when the specified contract attachment file is not found.
    /// </summary>
    public class ExceptionDataContractReadFileNotFound : ExceptionDataContractRead
    {
        /// <summary>
        /// A missing attachment is reported as a contract read failure, so read-error handlers
        /// catch it.
        /// </summary>
        public ExceptionDataContractReadFileNotFound() : base() { }

        public ExceptionDataContractReadFileNotFound(string message) : base(message) { }

        public ExceptionDataContractReadFileNotFound(string message, Exception inner) : base(message, inner) { }
    }
}
