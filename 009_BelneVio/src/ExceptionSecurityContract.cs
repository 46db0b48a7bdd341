/*
 * Abstract ExceptionSecurity subtype extended by the contract Identify, Read and Save security
 * exceptions; constructors only forward upward.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionSecurityContract : ExceptionSecurity
  {
    public ExceptionSecurityContract():base() { }
    public ExceptionSecurityContract(String message) :   base( message) { }
    public ExceptionSecurityContract(String message, Exception inner) :   base( message,  inner) { }

  }
}
