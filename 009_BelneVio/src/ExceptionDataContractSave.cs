/*
 * Abstract ExceptionDataContract subtype; unlike its Delete, Identify and Read siblings it also
 * has a constructor taking only an inner exception.
 */
using System;


namespace BelneVio
{
  public abstract class ExceptionDataContractSave : ExceptionDataContract
  {
    public ExceptionDataContractSave():base() { }
    public ExceptionDataContractSave(String message) :   base( message) { }
    public ExceptionDataContractSave(String message, Exception inner) :   base( message,  inner) { }
    public ExceptionDataContractSave(Exception inner) : base(inner) { }
  }
}
