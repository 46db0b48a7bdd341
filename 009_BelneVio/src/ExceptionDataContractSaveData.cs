/*
 * Declares an exception deriving from ExceptionDataContractSave whose constructors only forward
 * the message and inner exception to the base.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractSaveData : ExceptionDataContractSave
    {
        public ExceptionDataContractSaveData() : base() { }

        public ExceptionDataContractSaveData(string message) : base(message) { }

        public ExceptionDataContractSaveData(string message, Exception inner) : base(message, inner) { }
    }
}
