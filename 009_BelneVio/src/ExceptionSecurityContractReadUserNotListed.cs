/*
 * Declares an exception deriving from ExceptionSecurityContractRead; its constructors pass message
 * and inner exception to the base unchanged.
 */
using System;

namespace BelneVio
{
    public class ExceptionSecurityContractReadUserNotListed : ExceptionSecurityContractRead
    {
        public ExceptionSecurityContractReadUserNotListed() : base() { }

        public ExceptionSecurityContractReadUserNotListed(string message) : base(message) { }

        public ExceptionSecurityContractReadUserNotListed(string message, Exception inner) : base(message, inner) { }
    }
}
