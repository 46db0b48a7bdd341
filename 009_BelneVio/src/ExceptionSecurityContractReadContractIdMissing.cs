/*
 * Declares an exception deriving from ExceptionSecurityContractRead, so handlers for that base
 * catch it; its constructors only forward message and inner exception.
 */
using System;

namespace BelneVio
{
    public class ExceptionSecurityContractReadContractIdMissing : ExceptionSecurityContractRead
    {
        public ExceptionSecurityContractReadContractIdMissing() : base() { }

        public ExceptionSecurityContractReadContractIdMissing(string message) : base(message) { }

        public ExceptionSecurityContractReadContractIdMissing(string message, Exception inner) : base(message, inner) { }
    }
}
