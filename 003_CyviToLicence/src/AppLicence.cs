/*
 * Decrypts a licence key into JSON that describes an organisation's limits and licensed modules,
 * then answers per-module checks. A module check passes only if the whole licence is unexpired,
 * the licence lists the module, and the module's own expiry, when set, has not passed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio.Security;

namespace CyviTo.Licence
{
    public class AppLicence
    {
        public AppLicence()
        {
            Modules = new List<LicenceModule>();
        }
        public string OrganizationID { get; set; }
        public string OrganizationName { get; set; }
        public string AdminApiPassword { get; set; }
        public long MaxContracts { get; set; }
        public long MaxEditingUsers { get; set; }
        public long MaxViewingUsers { get; set; }
        public DateTime ExpiryDate { get; set; }
        public List<LicenceModule> Modules { get; set; }

        public static AppLicence GetLicence(string licenceKey)
        {
            // If the JSON has no Modules entry, the empty list from the constructor stays in
            // place.
            AppLicence licence = JsonConvert.DeserializeObject<AppLicence>(Cryptography.Decrypt(licenceKey));

            return licence;
        }

        public bool IsValidModule(enmLicenceModule moduleType, DateTime? expiry = null)
        {
            expiry = expiry == null ? DateTime.Now : expiry.Value;

            if (this.ExpiryDate < expiry)
                return false;
            if (!this.Modules.Any(x => x.ModuleType == moduleType))
                return false;

            var module = this.Modules.FirstOrDefault(x => x.ModuleType == moduleType);
            // Only the first entry for a repeated module counts. If HasExpiry is true but Expiry
            // is null, the lifted comparison is false, so the module passes.
            if (module.HasExpiry && module.Expiry < System.DateTime.Now)
                return false;

            return true;
        }
    }
}
