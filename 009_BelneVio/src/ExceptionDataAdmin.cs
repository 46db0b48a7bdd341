/*
 * Abstract ExceptionData subtype; its three constructors forward an optional message and inner
 * exception upward.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionDataAdmin : ExceptionData
  {
    public ExceptionDataAdmin():base() { }
    public ExceptionDataAdmin(String message) :   base( message) { }
    public ExceptionDataAdmin(String message, Exception inner) :   base( message,  inner) { }

  }
}
