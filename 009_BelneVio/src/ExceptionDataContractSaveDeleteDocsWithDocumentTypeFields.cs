using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when we try to delete a document type that has
    /// documents in the system.
    /// </summary>
    public class ExceptionDataContractSaveDeleteDocsWithDocumentTypeFields : ExceptionDataContractSave
    {
        /// <summary>
        /// Derives from ExceptionDataContractSave, so save-error handlers also catch this refused
        /// document type deletion.
        /// </summary>
        public ExceptionDataContractSaveDeleteDocsWithDocumentTypeFields() : base() { }

        public ExceptionDataContractSaveDeleteDocsWithDocumentTypeFields(string message) : base(message) { }

        public ExceptionDataContractSaveDeleteDocsWithDocumentTypeFields(string message, Exception inner) : base(message, inner) { }
    }
}
