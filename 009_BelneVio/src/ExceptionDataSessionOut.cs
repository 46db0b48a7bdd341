/*
 * Declares an exception type that derives from ExceptionDataContractSave and only forwards its
 * three constructors to that base.
 */
namespace BelneVio
{
    public class ExceptionDataSessionOut : ExceptionDataContractSave
    {
        public ExceptionDataSessionOut() : base() { }
        public ExceptionDataSessionOut(string message) : base(message) { }
        public ExceptionDataSessionOut(string message, System.Exception inner) : base(message, inner) { }
    }
}
