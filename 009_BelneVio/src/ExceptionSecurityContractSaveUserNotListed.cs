using System;

namespace BelneVio
{
    /// <summary>
    /// This exception is thrown when user does not exist in the database (we are creating a user).
    /// </summary>
    public class ExceptionSecurityContractSaveUserNotListed : ExceptionSecurityContractSave
    {
        /// <summary>
        /// Save-side counterpart of ExceptionSecurityContractReadUserNotListed, derived from
        /// ExceptionSecurityContractSave instead.
        /// </summary>
        public ExceptionSecurityContractSaveUserNotListed() : base() { }

        public ExceptionSecurityContractSaveUserNotListed(string message) : base(message) { }

        public ExceptionSecurityContractSaveUserNotListed(string message, Exception inner) : base(message, inner) { }
    }
}
