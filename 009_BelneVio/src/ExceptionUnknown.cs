/*
 * Abstract exception directly under ExceptionExtended; its four constructors, including one taking
 * only an inner exception, forward to the base.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionUnknown : ExceptionExtended
  {
    public ExceptionUnknown():base() { }
    public ExceptionUnknown(String message) :   base( message) { }
    public ExceptionUnknown(String message, Exception inner) :   base( message,  inner) { }
    public ExceptionUnknown(Exception inner) :  base( inner) { }
  }
}
