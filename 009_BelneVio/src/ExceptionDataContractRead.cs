/*
 * Abstract ExceptionDataContract subtype with three constructors that pass an optional message and
 * inner exception straight upward.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionDataContractRead : ExceptionDataContract
  {
    public ExceptionDataContractRead():base() { }
    public ExceptionDataContractRead(String message) :   base( message) { }
    public ExceptionDataContractRead(String message, Exception inner) :   base( message,  inner) { }

  }
}
