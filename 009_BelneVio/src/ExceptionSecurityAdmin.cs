/*
 * Abstract ExceptionSecurity subtype extended by the admin Identify, Read and Save exceptions;
 * constructors only forward upward.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionSecurityAdmin : ExceptionSecurity
  {
    public ExceptionSecurityAdmin():base() { }
    public ExceptionSecurityAdmin(String message) :   base( message) { }
    public ExceptionSecurityAdmin(String message, Exception inner) :   base( message,  inner) { }

  }
}
