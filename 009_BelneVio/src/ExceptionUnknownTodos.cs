/*
 * Declares ExceptionUnknownTodos under ExceptionUnknown with one unsealed subclass, and every
 * constructor takes an inner exception.
 */
using System;

namespace BelneVio
{
    public class ExceptionUnknownTodos : ExceptionUnknown
    {
        public ExceptionUnknownTodos(Exception inner) : base("", inner) { }

        public ExceptionUnknownTodos(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Is not sealed, and its single-argument constructor passes an empty message like its base.
    /// </summary>
    public class ExceptionUnknownTodosRead : ExceptionUnknownTodos
    {
        public ExceptionUnknownTodosRead(Exception inner) : base("", inner) { }

        public ExceptionUnknownTodosRead(string message, Exception inner) : base(message, inner) { }
    }
}
