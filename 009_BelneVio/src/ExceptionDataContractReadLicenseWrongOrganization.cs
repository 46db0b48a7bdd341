using System;

namespace BelneVio
{
    /// <summary>
    /// Exception used when license used for controlling the product has
    /// different expected organization name.
    /// </summary>
    public class ExceptionDataContractReadLicenseWrongOrganization : ExceptionDataContractRead
    {
        /// <summary>
        /// The three license failures are siblings, so each is caught by name or through
        /// ExceptionDataContractRead.
        /// </summary>
        public ExceptionDataContractReadLicenseWrongOrganization() : base() { }

        public ExceptionDataContractReadLicenseWrongOrganization(string message) : base(message) { }

        public ExceptionDataContractReadLicenseWrongOrganization(string message, Exception inner) : base(message, inner) { }
    }
}
