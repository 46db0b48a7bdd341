/*
 * Declares an exception deriving from ExceptionDataContractSave, so save handlers catch it; its
 * three constructors forward message and inner exception to the base.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractSaveNonOwnerChangingOwnership : ExceptionDataContractSave
    {
        public ExceptionDataContractSaveNonOwnerChangingOwnership() : base() { }

        public ExceptionDataContractSaveNonOwnerChangingOwnership(string message) : base(message) { }

        public ExceptionDataContractSaveNonOwnerChangingOwnership(string message, Exception inner) : base(message, inner) { }
    }
}
