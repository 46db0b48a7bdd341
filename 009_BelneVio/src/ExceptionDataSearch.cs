/*
 * Abstract ExceptionData subtype; its three constructors pass an optional message and inner
 * exception upward.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionDataSearch : ExceptionData
  {
    public ExceptionDataSearch():base() { }
    public ExceptionDataSearch(String message) :   base( message) { }
    public ExceptionDataSearch(String message, Exception inner) :   base( message,  inner) { }

  }
}
