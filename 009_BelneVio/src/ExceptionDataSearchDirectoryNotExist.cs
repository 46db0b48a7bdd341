/*
 * Declares an exception under ExceptionDataSearch whose constructors forward to the base; it has
 * no message-only constructor.
 */
using System;

namespace BelneVio
{
    public class ExceptionDataSearchDirectoryNotExist : ExceptionDataSearch
    {
        public ExceptionDataSearchDirectoryNotExist()
            : base()
        {
        }

        /// <summary>
        /// Supplies an empty message, so only the inner exception carries the details.
        /// </summary>
        public ExceptionDataSearchDirectoryNotExist(Exception inner)
            : base("", inner)
        {
        }

        public ExceptionDataSearchDirectoryNotExist(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
