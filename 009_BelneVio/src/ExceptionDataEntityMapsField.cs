/*
 * Declares an exception deriving from ExceptionDataContractRead, so read handlers catch it; its
 * constructors only forward their arguments.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataEntityMapsField : ExceptionDataContractRead
    {
        public ExceptionDataEntityMapsField() : base() { }

        public ExceptionDataEntityMapsField(string message) : base(message) { }

        public ExceptionDataEntityMapsField(string message, Exception inner) : base(message, inner) { }
    }
}
