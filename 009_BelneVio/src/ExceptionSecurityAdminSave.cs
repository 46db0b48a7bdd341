/*
 * Abstract ExceptionSecurityAdmin subtype with three constructors that hand an optional message
 * and inner exception straight upward.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionSecurityAdminSave : ExceptionSecurityAdmin
  {
    public ExceptionSecurityAdminSave():base() { }
    public ExceptionSecurityAdminSave(String message) :   base( message) { }
    public ExceptionSecurityAdminSave(String message, Exception inner) :   base( message,  inner) { }

  }
}
