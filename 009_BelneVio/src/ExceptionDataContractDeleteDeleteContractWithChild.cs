using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when we try to delete a contract that has child contracts.
    /// </summary>
    public class ExceptionDataContractDeleteDeleteContractWithChild : ExceptionDataContractDelete
    {
        /// <summary>
        /// Derives from ExceptionDataContractDelete, unlike the contract-parent deletion refusal,
        /// which derives from ExceptionDataContractSave.
        /// </summary>
        public ExceptionDataContractDeleteDeleteContractWithChild() : base() { }

        public ExceptionDataContractDeleteDeleteContractWithChild(string message) : base(message) { }

        public ExceptionDataContractDeleteDeleteContractWithChild(string message, Exception inner) : base(message, inner) { }
    }
}
