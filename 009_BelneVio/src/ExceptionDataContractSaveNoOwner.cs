/*
 * Declares an exception deriving from ExceptionDataContractSave whose constructors forward the
 * message and inner exception unchanged.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractSaveNoOwner : ExceptionDataContractSave
    {
        public ExceptionDataContractSaveNoOwner() : base() { }

        public ExceptionDataContractSaveNoOwner(string message) : base(message) { }

        public ExceptionDataContractSaveNoOwner(string message, Exception inner) : base(message, inner) { }
    }
}
