/*
 * Abstract ExceptionSecurityContract subtype; its three constructors forward an optional message
 * and inner exception to the base constructor.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionSecurityContractRead : ExceptionSecurityContract
  {
    public ExceptionSecurityContractRead():base() { }
    public ExceptionSecurityContractRead(String message) :   base( message) { }
    public ExceptionSecurityContractRead(String message, Exception inner) :   base( message,  inner) { }

  }
}
