/*
 * Abstract ExceptionSecurityAdmin subtype; its three constructors forward an optional message and
 * inner exception to the base.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionSecurityAdminRead : ExceptionSecurityAdmin
  {
    public ExceptionSecurityAdminRead():base() { }
    public ExceptionSecurityAdminRead(String message) :   base( message) { }
    public ExceptionSecurityAdminRead(String message, Exception inner) :   base( message,  inner) { }

  }
}
