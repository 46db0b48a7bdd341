/*
 * Declares an exception deriving from ExceptionDataContractSave whose four constructors pass their
 * arguments to the base unchanged and add no state of their own.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractSaveActionExtensionReject : ExceptionDataContractSave
    {
        public ExceptionDataContractSaveActionExtensionReject() : base() { }

        public ExceptionDataContractSaveActionExtensionReject(string message) : base(message) { }

        public ExceptionDataContractSaveActionExtensionReject(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Wraps an inner exception without supplying any message, using the base type's
        /// single-Exception constructor.
        /// </summary>
        public ExceptionDataContractSaveActionExtensionReject(Exception inner) : base(inner) { }
    }
}
