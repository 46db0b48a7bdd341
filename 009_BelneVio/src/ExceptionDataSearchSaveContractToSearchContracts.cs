/*
 * Declares an exception deriving from ExceptionDataAdminSaveData, so handlers for that admin save
 * type catch it; its constructors only forward their arguments.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataSearchSaveContractToSearchContracts : ExceptionDataAdminSaveData
    {
        public ExceptionDataSearchSaveContractToSearchContracts() : base() { }

        public ExceptionDataSearchSaveContractToSearchContracts(string message) : base(message) { }

        public ExceptionDataSearchSaveContractToSearchContracts(string message, Exception inner) : base(message, inner) { }
    }
}
