/*
 * Declares an exception deriving from ExceptionDataContractSave rather than
 * ExceptionDataContractDelete, so handlers for the save type catch it; its constructors only
 * forward their arguments.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractSaveDeleteContractParentToAnotherContract : ExceptionDataContractSave
    {
        public ExceptionDataContractSaveDeleteContractParentToAnotherContract() : base() { }

        public ExceptionDataContractSaveDeleteContractParentToAnotherContract(string message) : base(message) { }

        public ExceptionDataContractSaveDeleteContractParentToAnotherContract(string message, Exception inner) : base(message, inner) { }
    }
}
