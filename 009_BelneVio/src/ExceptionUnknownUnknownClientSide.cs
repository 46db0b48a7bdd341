/*
 * Declares ExceptionUnknownUnknownClientSide, a subtype of ExceptionUnknownUnknown that forwards
 * its constructors unchanged.
 */
namespace BelneVio
{
    #region General errors

    /// <summary>
    /// C# does not inherit constructors, so unlike its base this type cannot be built from an inner
    /// exception alone.
    /// </summary>
    public class ExceptionUnknownUnknownClientSide : ExceptionUnknownUnknown
    {
        public ExceptionUnknownUnknownClientSide() : base() { }
        public ExceptionUnknownUnknownClientSide(string message) : base(message) { }
        public ExceptionUnknownUnknownClientSide(string message, System.Exception inner) : base(message, inner) { }
    }
    #endregion
}
