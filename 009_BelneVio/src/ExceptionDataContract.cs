/*
 * Abstract ExceptionData subtype that the contract Delete, Identify, Read and Save exceptions
 * extend; its four constructors forward to the base.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionDataContract : ExceptionData
  {
    public ExceptionDataContract():base() { }
    public ExceptionDataContract(String message) :   base( message) { }
    public ExceptionDataContract(String message, Exception inner) :   base( message,  inner) { }
    public ExceptionDataContract(Exception inner) : base(inner) { }
  }
}
