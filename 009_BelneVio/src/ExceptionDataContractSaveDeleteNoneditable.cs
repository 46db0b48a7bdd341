/*
 * Declares an exception under ExceptionDataContractSave whose constructors hand their message and
 * inner exception to the base without change.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractSaveDeleteNoneditable : ExceptionDataContractSave
    {
        public ExceptionDataContractSaveDeleteNoneditable() : base() { }

        public ExceptionDataContractSaveDeleteNoneditable(string message) : base(message) { }

        public ExceptionDataContractSaveDeleteNoneditable(string message, Exception inner) : base(message, inner) { }
    }
}
