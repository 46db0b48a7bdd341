using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when user that tries to use the product does
    /// not exist in the database.
    /// </summary>
    public class ExceptionDataContractReadUserNotRegistered : ExceptionDataContractRead
    {
        /// <summary>
        /// A data read failure, distinct from ExceptionSecurityContractReadUserNotListed, which
        /// sits in the security hierarchy instead.
        /// </summary>
        public ExceptionDataContractReadUserNotRegistered() : base() { }

        public ExceptionDataContractReadUserNotRegistered(string message) : base(message) { }

        public ExceptionDataContractReadUserNotRegistered(string message, Exception inner) : base(message, inner) { }
    }
}
