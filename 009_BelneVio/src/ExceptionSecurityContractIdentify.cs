/*
 * Abstract ExceptionSecurityContract subtype whose three constructors pass an optional message and
 * inner exception to the base unchanged.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionSecurityContractIdentify : ExceptionSecurityContract
  {
    public ExceptionSecurityContractIdentify():base() { }
    public ExceptionSecurityContractIdentify(String message) :   base( message) { }
    public ExceptionSecurityContractIdentify(String message, Exception inner) :   base( message,  inner) { }

  }
}
