/*
 * Abstract ExceptionDataContract subtype; its three constructors forward an optional message and
 * inner exception to the base unchanged.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionDataContractIdentify : ExceptionDataContract
  {
    public ExceptionDataContractIdentify():base() { }
    public ExceptionDataContractIdentify(String message) :   base( message) { }
    public ExceptionDataContractIdentify(String message, Exception inner) :   base( message,  inner) { }

  }
}
