/*
 * Abstract ExceptionSecurityContract subtype with three constructors that hand an optional message
 * and inner exception straight to the base.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionSecurityContractSave : ExceptionSecurityContract
  {
    public ExceptionSecurityContractSave():base() { }
    public ExceptionSecurityContractSave(String message) :   base( message) { }
    public ExceptionSecurityContractSave(String message, Exception inner) :   base( message,  inner) { }

  }
}
