/*
 * Declares an exception deriving from ExceptionDataContractSave whose constructors forward the
 * message and inner exception unchanged.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractSaveUser : ExceptionDataContractSave
    {
        public ExceptionDataContractSaveUser() : base() { }

        public ExceptionDataContractSaveUser(string message) : base(message) { }

        public ExceptionDataContractSaveUser(string message, Exception inner) : base(message, inner) { }
    }
}
