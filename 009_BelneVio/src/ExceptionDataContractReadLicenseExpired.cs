using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when license used for controlling the product
    /// has expired (expiry data in data has passed).
    /// </summary>
    public class ExceptionDataContractReadLicenseExpired : ExceptionDataContractRead
    {
        /// <summary>
        /// License failures derive from the contract read failure, so a read handler catches an
        /// expired license unless it is caught first.
        /// </summary>
        public ExceptionDataContractReadLicenseExpired() : base() { }

        public ExceptionDataContractReadLicenseExpired(string message) : base(message) { }

        public ExceptionDataContractReadLicenseExpired(string message, Exception inner) : base(message, inner) { }
    }
}
