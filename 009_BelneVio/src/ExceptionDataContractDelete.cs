/*
 * Abstract ExceptionDataContract subtype whose three constructors pass an optional message and
 * inner exception to the base.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionDataContractDelete : ExceptionDataContract
  {
    public ExceptionDataContractDelete():base() { }
    public ExceptionDataContractDelete(String message) :   base( message) { }
    public ExceptionDataContractDelete(String message, Exception inner) :   base( message,  inner) { }

  }
}
