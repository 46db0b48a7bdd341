/*
 * Declares an exception deriving from ExceptionDataContractSave, caught by handlers for that type;
 * its constructors only forward message and inner exception.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractSaveDeleteSearchContract : ExceptionDataContractSave
    {
        public ExceptionDataContractSaveDeleteSearchContract() : base() { }

        public ExceptionDataContractSaveDeleteSearchContract(string message) : base(message) { }

        public ExceptionDataContractSaveDeleteSearchContract(string message, Exception inner) : base(message, inner) { }
    }
}
