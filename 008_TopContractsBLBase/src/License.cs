/*
 * Checks the installed application licence against an organization's settings and exposes the
 * result, limits and feature switches. The first construction with a key in K1 parses it into a
 * static cache shared by every instance. Later constructions reuse that cache whatever prefs they
 * are given. Validation checks organization id and name, then expiry. On failure it sets
 * LicenseValid false with a reason and leaves the other properties at their defaults. On success
 * it copies limits, encrypts the admin password and sets fixed feature flags. IsVaildModule checks
 * per-module expiry against the same cache.
 */
using System;
using System.Linq;
using CyviTo.Licence;
using BelneVio;
using BelneVio.Security;
using BelneVio.Diagnostics;
using AlveNia;
using CyleFen;
using AlveNia.SystemTables;
namespace TopContractsBLBase
{
    public partial class License
    {
        /// <summary>
        /// Process-wide cache, filled once by the first successful parse and never cleared here.
        /// </summary>
        private static AppLicence _AppLicense { get; set; }

        /// <summary>
        /// The licence the installation was given: read from the key in the organization's
        /// settings (K1). With no key, or one that does not read, it is an empty licence, which
        /// names no organization and so fails the check below.
        /// </summary>
        private static AppLicence AppLicense
        {
            get
            {
                return _AppLicense ?? new AppLicence();
            }
        }

        public License(AppPrefs appPrefs)
        {
            // A failed parse leaves the cache null, so the next construction tries again.
            if (_AppLicense == null && !string.IsNullOrEmpty(appPrefs.K1))
            {
                try
                {
                    _AppLicense = AppLicence.GetLicence(appPrefs.K1);
                }
                catch (Exception ex)
                {
                    Logger.WriteExceptionError("License - CTOR()", ex, "The licence key could not be read");
                }
            }
            Guid orgIdentifier = appPrefs.OrganizationIdentifier;
            // Compares the Guid's lowercase hyphenated text with the stored id and the name
            // exactly; any mismatch, including against an empty licence, marks it
            // WrongOrganization.
            if (orgIdentifier.ToString() != AppLicense.OrganizationID || !appPrefs.OrganizationName.ToString().Equals(AppLicense.OrganizationName))
            {
                LicenseValid = false;
                LicenseErrorReason = LicenseErrorReasons.WrongOrganization;
                return;
            }
            ExpiryDate = AppLicense.ExpiryDate;

            Logger.WriteGeneralVerbose("License - CTOR()", "Initializing license, ExpiryDate= {0}", new object[] { ExpiryDate });

            // Compared with local time; an expiry exactly equal to now still passes.
            if (ExpiryDate < DateTime.Now)
            {
                LicenseValid = false;
                LicenseErrorReason = LicenseErrorReasons.Expired;
                return;
            }

            LicenseValid = true;
            OrganizationName = AppLicense.OrganizationName.ToString();

            if (!string.IsNullOrWhiteSpace(AppLicense.AdminApiPassword))
            {
                // Stored encrypted; a null, empty or whitespace password is copied as-is.
                AdminApiPassword = Cryptography.Encrypt(AppLicense.AdminApiPassword);
            }
            else
            {
                AdminApiPassword = AppLicense.AdminApiPassword;
            }

            MaxEditingUsers = AppLicense.MaxEditingUsers;
            MaxViewingUsers = AppLicense.MaxViewingUsers;
            MaxContracts = AppLicense.MaxContracts;

            Logger.WriteGeneralVerbose("License - CTOR()", "Licensing initialized with parameters: MaxEditingUsers: {0}, MaxViewingUsers: {1}, MaxContracts: {2} ", new object[] { MaxEditingUsers, MaxViewingUsers, MaxContracts });
            if (LicenseValid)
            {
                LoadPropertieForNowLaterRemoveIt();
            }
        }

        public bool AllowSearchInDocuments { get; private set; }

        public bool AllowMultipleLanguages { get; private set; }

        public bool AllowContractApplications { get; private set; }

        public bool AllowAdminFields { get; private set; }

        public bool AllowContractUserAuthorization { get; private set; }

        public bool AllowAuthorizationBySource { get; private set; }

        public bool AllowLinkBetweenContracts { get; private set; }

        public bool AllowCopyContracts { get; private set; }

        public bool UseAlertsAddon { get; private set; }
        public bool AllowAlertsTab { get; private set; }

        public bool AllowReportsTab { get; private set; }

        public bool AllowChangeAuditing { get; private set; }

        public bool AllowAccessAuditing { get; private set; }

        public bool AllowAPIs { get; private set; }

        public bool AllowOrganizationTree { get; private set; }

        public bool AllowEntityTypesTree { get; private set; }

        public bool AllowEntities { get; private set; }

        public long? MaxNumberOfEntities { get; private set; }

        public bool LicenseValid { get; private set; }

        public string OrganizationName { get; private set; }

        public string AdminApiPassword { get; private set; }

        public long MaxContracts { get; private set; }

        public long MaxEditingUsers { get; private set; }

        public long MaxViewingUsers { get; private set; }

        public DateTime ExpiryDate { get; private set; }

        public LicenseErrorReasons LicenseErrorReason { get; private set; }

        /// <summary>
        /// Sets these ten switches true; the constructor calls it only once the licence is valid.
        /// </summary>
        public void LoadPropertieForNowLaterRemoveIt()
        {
            AllowAccessAuditing = AllowAPIs = AllowAuthorizationBySource = AllowChangeAuditing = AllowCopyContracts = true;
            AllowEntities = AllowEntityTypesTree = AllowLinkBetweenContracts = AllowMultipleLanguages = AllowOrganizationTree = true;
        }

        /// <summary>
        /// Only the two app permissions are cleared, and only when the AppsIntegration module is
        /// not valid.
        /// </summary>
        public void AdjustRoleToLicense(ref AlveNia.SystemTables.Role role)
        {
            if (!IsVaildModule(enmLicenceModule.AppsIntegration))
            {
                role.EditApps = null;
                role.ViewApps = null;
            }
        }

        /// <summary>
        /// The aliases share values with the first four names, so comparisons cannot tell, for
        /// example, Expired from LicenseExpired.
        /// </summary>
        public enum LicenseErrorReasons
        {
            None,
            Expired,
            WrongOrganization,
            WrongEdition,
            ExpiredOrInactive = Expired,
            LicenseExpired = Expired,
            LicenseWrongOrganization = WrongOrganization,
            LicenseWrongEdition = WrongEdition
        }

        /// <summary>
        /// Decrypts the stored K2, if present, and requires currentPassword to equal it, else
        /// throws. The new password is encrypted unless empty and handed to AppPrefs to store.
        /// </summary>
        public static void ChangeApiPassword(string currentPassword, string newPassword, AppPrefs appPrefs)
        {
            string decruptedApiPassword = string.Empty;
            AppSetting appPrefsData = appPrefs.GetAppSettingsData(appPrefs);
            if (!String.IsNullOrEmpty(appPrefsData.K2))
            {
                decruptedApiPassword = Cryptography.Decrypt(appPrefsData.K2);
            }

            if (currentPassword != decruptedApiPassword)
            {
                throw new ExceptionDataAdminSaveOldPasswordDontMatch();
            }

            if (!string.IsNullOrEmpty(newPassword))
            {
                newPassword = Cryptography.Encrypt(newPassword);
            }
            appPrefs.ChangeApiPassword(newPassword, appPrefs);
        }

        /// <summary>
        /// False when the cached licence lists no entry for the module. A module with an expiry
        /// fails if the licence ends before it or it has passed. A module without one is given the
        /// licence's ExpiryDate, written into the cached entry so later calls see it. Example: a
        /// licence ExpiryDate in the past and a module with no expiry make the module expire then,
        /// so the result is false.
        /// </summary>
        public bool IsVaildModule(enmLicenceModule moduleType)
        {
            if (AppLicense.Modules.Any(x => x.ModuleType == moduleType))
            {
                var module = AppLicense.Modules.Where(x => x.ModuleType == moduleType).FirstOrDefault();
                if (module.HasExpiry)
                {
                    // If HasExpiry is set but Expiry is null, both comparisons are false and the
                    // check passes through.
                    if ((ExpiryDate < module.Expiry) || (module.Expiry.HasValue && module.Expiry.Value < DateTime.Now))
                    {
                        return false;
                    }
                }
                module.Expiry = module.Expiry == null ? ExpiryDate : module.Expiry.Value;
                if (module.Expiry.HasValue && module.Expiry.Value < DateTime.Now)
                {
                    return false;
                }
                return true;

            }
            return false;
        }
    }
}
