/*
 * Declares an exception under ExceptionSecurityContractRead whose three constructors forward their
 * arguments to the base and add no state.
 */
using System;

namespace BelneVio
{
    public class ExceptionSecurityContractReadUserLacksPermissions : ExceptionSecurityContractRead
    {
        public ExceptionSecurityContractReadUserLacksPermissions() : base() { }

        public ExceptionSecurityContractReadUserLacksPermissions(string message) : base(message) { }

        public ExceptionSecurityContractReadUserLacksPermissions(string message, Exception inner) : base(message, inner) { }
    }
}
