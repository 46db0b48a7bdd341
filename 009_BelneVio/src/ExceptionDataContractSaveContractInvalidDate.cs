/*
 * Declares an exception under ExceptionDataContractSave; its three constructors pass the message
 * and inner exception straight to the base and add nothing.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractSaveContractInvalidDate : ExceptionDataContractSave
    {
        public ExceptionDataContractSaveContractInvalidDate() : base() { }

        public ExceptionDataContractSaveContractInvalidDate(string message) : base(message) { }

        public ExceptionDataContractSaveContractInvalidDate(string message, Exception inner) : base(message, inner) { }
    }
}
