using System;


namespace BelneVio
{
    /// <summary>
    /// Exception used when license used for controlling the product has
    /// different expected version number.
    /// </summary>
    public class ExceptionDataContractReadLicenseWrongEdition : ExceptionDataContractRead
    {
        /// <summary>
        /// Catch before ExceptionDataContractRead when the wrong edition must be reported apart
        /// from other read failures.
        /// </summary>
        public ExceptionDataContractReadLicenseWrongEdition() : base() { }

        public ExceptionDataContractReadLicenseWrongEdition(string message) : base(message) { }

        public ExceptionDataContractReadLicenseWrongEdition(string message, Exception inner) : base(message, inner) { }
    }
}
