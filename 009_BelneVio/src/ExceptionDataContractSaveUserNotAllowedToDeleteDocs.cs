using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when we try to delete a document that the user
    /// is not allowed to delete.
    /// </summary>
    public class ExceptionDataContractSaveUserNotAllowedToDeleteDocs : ExceptionDataContractSave
    {
        /// <summary>
        /// A refused document deletion is raised as a save failure, since the class derives from
        /// ExceptionDataContractSave.
        /// </summary>
        public ExceptionDataContractSaveUserNotAllowedToDeleteDocs() : base() { }

        public ExceptionDataContractSaveUserNotAllowedToDeleteDocs(string message) : base(message) { }

        public ExceptionDataContractSaveUserNotAllowedToDeleteDocs(string message, Exception inner) : base(message, inner) { }
    }
}
