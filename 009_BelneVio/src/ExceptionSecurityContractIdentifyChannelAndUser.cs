/*
 * Declares two sibling exceptions, for channel and user, that both derive from
 * ExceptionSecurityContractIdentify, so one handler can catch either through that base or tell
 * them apart by type.
 */
using System;

namespace BelneVio
{
    public class ExceptionSecurityContractIdentifyChannel : ExceptionSecurityContractIdentify
    {
        public ExceptionSecurityContractIdentifyChannel() : base() { }

        public ExceptionSecurityContractIdentifyChannel(string message) : base(message) { }

        public ExceptionSecurityContractIdentifyChannel(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Has the same three forwarding constructors as the channel variant and differs only in type.
    /// </summary>
    public class ExceptionSecurityContractIdentifyUser : ExceptionSecurityContractIdentify
    {
        public ExceptionSecurityContractIdentifyUser() : base() { }

        public ExceptionSecurityContractIdentifyUser(string message) : base(message) { }

        public ExceptionSecurityContractIdentifyUser(string message, Exception inner) : base(message, inner) { }
    }
}
