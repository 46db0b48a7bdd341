using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when we try to delete an event that the user 
    /// is not allowed to delete.
    /// </summary>
    public class ExceptionDataContractSaveUserNotAllowedToDeleteEvents : ExceptionDataContractSave
    {
        /// <summary>
        /// Like its document counterpart, this refused event deletion reaches handlers that catch
        /// ExceptionDataContractSave.
        /// </summary>
        public ExceptionDataContractSaveUserNotAllowedToDeleteEvents() : base() { }

        public ExceptionDataContractSaveUserNotAllowedToDeleteEvents(string message) : base(message) { }

        public ExceptionDataContractSaveUserNotAllowedToDeleteEvents(string message, Exception inner) : base(message, inner) { }
    }
}
