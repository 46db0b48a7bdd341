/*
 * Declares an exception under ExceptionUnknown whose constructors both require an inner exception.
 */
using System;

namespace BelneVio
{
    public class ExceptionUnknownSearch : ExceptionUnknown
    {
        public ExceptionUnknownSearch(Exception inner) : base("", inner) { }

        public ExceptionUnknownSearch(string message, Exception inner) : base(message, inner) { }
    }
}
