using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when the contract with the given ID is not found in database.
    /// </summary>
    public class ExceptionDataContractReadNoSuchContract : ExceptionDataContractRead
    {
        /// <summary>
        /// Handlers for ExceptionDataContractRead also catch this, so catch it first where a
        /// missing contract needs separate handling.
        /// </summary>
        public ExceptionDataContractReadNoSuchContract() : base() { }

        public ExceptionDataContractReadNoSuchContract(string message) : base(message) { }

        public ExceptionDataContractReadNoSuchContract(string message, Exception inner) : base(message, inner) { }
    }
}
