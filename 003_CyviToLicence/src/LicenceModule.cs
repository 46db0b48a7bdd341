/*
 * One licensed module entry; AppLicence reads Expiry only when HasExpiry is true.
 */
using System;

namespace CyviTo.Licence
{
    public class LicenceModule
    {
        public enmLicenceModule ModuleType { get; set; }
        public bool HasExpiry { get; set; }
        public DateTime? Expiry { get; set; }
    }
}
