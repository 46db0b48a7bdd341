using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when the user has prevented deletion in a extension method
    /// </summary>
    public class ExceptionDataContractDeleteActionExtensionReject : ExceptionDataContractSave
    {
        /// <summary>
        /// Derives from ExceptionDataContractSave, so handlers for save failures receive it, as
        /// they do its save-side counterpart.
        /// </summary>
        public ExceptionDataContractDeleteActionExtensionReject() : base() { }

        public ExceptionDataContractDeleteActionExtensionReject(string message) : base(message) { }

        public ExceptionDataContractDeleteActionExtensionReject(string message, Exception inner) : base(message, inner) { }

        public ExceptionDataContractDeleteActionExtensionReject(Exception inner) : base(inner) { }
    }
}
