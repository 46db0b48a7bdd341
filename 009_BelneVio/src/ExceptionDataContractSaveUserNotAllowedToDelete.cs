using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when we try to delete something that the user
    /// is not allowed to delete.
    /// </summary>
    public class ExceptionDataContractSaveUserNotAllowedToDelete : ExceptionDataContractSave
    {
        /// <summary>
        /// General refusal to delete; the document and event variants are siblings, so catching
        /// this does not catch them.
        /// </summary>
        public ExceptionDataContractSaveUserNotAllowedToDelete() : base() { }

        public ExceptionDataContractSaveUserNotAllowedToDelete(string message) : base(message) { }

        public ExceptionDataContractSaveUserNotAllowedToDelete(string message, Exception inner) : base(message, inner) { }
    }
}
