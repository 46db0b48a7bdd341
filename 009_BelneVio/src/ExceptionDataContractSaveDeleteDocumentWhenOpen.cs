/*
 * Declares an exception deriving from ExceptionDataContractSave, so save handlers catch it; its
 * three constructors forward message and inner exception unchanged.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractSaveDeleteDocumentWhenOpen : ExceptionDataContractSave
    {
        public ExceptionDataContractSaveDeleteDocumentWhenOpen() : base() { }

        public ExceptionDataContractSaveDeleteDocumentWhenOpen(string message) : base(message) { }

        public ExceptionDataContractSaveDeleteDocumentWhenOpen(string message, Exception inner) : base(message, inner) { }
    }
}
