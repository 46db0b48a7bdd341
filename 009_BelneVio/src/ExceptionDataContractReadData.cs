/*
 * Declares an exception deriving from ExceptionDataContractRead, so handlers for that base also
 * catch it; its constructors only forward their arguments.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataContractReadData : ExceptionDataContractRead
    {
        public ExceptionDataContractReadData() : base() { }

        public ExceptionDataContractReadData(string message) : base(message) { }

        public ExceptionDataContractReadData(string message, Exception inner) : base(message, inner) { }
    }
}
