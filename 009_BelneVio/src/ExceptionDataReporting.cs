/*
 * Abstract ExceptionData subtype whose three constructors forward an optional message and inner
 * exception to the base.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionDataReporting : ExceptionData
  {
    public ExceptionDataReporting():base() { }
    public ExceptionDataReporting(String message) :   base( message) { }
    public ExceptionDataReporting(String message, Exception inner) :   base( message,  inner) { }

  }
}
