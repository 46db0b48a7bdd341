/*
 * Abstract exception layer under ExceptionExtended whose four constructors hand their arguments
 * unchanged to the base.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionData : ExceptionExtended
  {
    public ExceptionData():base() { }
    public ExceptionData(String message) :   base( message) { }
    public ExceptionData(String message, Exception inner) :   base( message,  inner) { }
    public ExceptionData(Exception inner) :  base( inner) { }
  }
}
