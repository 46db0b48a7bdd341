using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when we try to delete an event type that has events in the system.
    /// </summary>
    public class ExceptionDataContractSaveDeleteEventWithEventTypeFields : ExceptionDataContractSave
    {
        /// <summary>
        /// Mirrors the document type case; both derive from ExceptionDataContractSave, so one save
        /// handler catches either refusal.
        /// </summary>
        public ExceptionDataContractSaveDeleteEventWithEventTypeFields() : base() { }

        public ExceptionDataContractSaveDeleteEventWithEventTypeFields(string message) : base(message) { }

        public ExceptionDataContractSaveDeleteEventWithEventTypeFields(string message, Exception inner) : base(message, inner) { }
    }
}
