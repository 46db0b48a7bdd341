/*
 * Abstract ExceptionSecurityAdmin subtype whose three constructors pass an optional message and
 * inner exception to the base unchanged.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionSecurityAdminIdentify : ExceptionSecurityAdmin
  {
    public ExceptionSecurityAdminIdentify():base() { }
    public ExceptionSecurityAdminIdentify(String message) :   base( message) { }
    public ExceptionSecurityAdminIdentify(String message, Exception inner) :   base( message,  inner) { }

  }
}
