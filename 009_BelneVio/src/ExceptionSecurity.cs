/*
 * Abstract ExceptionExtended subtype that the security exception types extend; three constructors
 * forward to the base.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionSecurity : ExceptionExtended
  {
    public ExceptionSecurity():base() { }
    public ExceptionSecurity(String message) :   base( message) { }
    public ExceptionSecurity(String message, Exception inner) :   base( message,  inner) { }

  }
}
