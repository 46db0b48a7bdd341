/*
 * Builds the per-request context of identity, user record, organization settings, licence,
 * culture, languages, roles and alert count. The HTTP constructor takes its identity from a
 * short-lived impersonation token in the call context, then from the session, then from the
 * request's authenticated user. The machine constructor accepts only the token. Both look up the
 * user, load AppPrefs for the user's organization and build a License. Only when that licence is
 * valid does initInfoPipe fill in languages, user, culture, alerts and roles. setFields derives
 * CultureIdentifier and IsRTL from CultureInfo, so it is re-run after each change to CultureInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Web;
using CyviTo.Licence;
using AlveNia;
using BelneVio;
using BelneVio.Security;
using BelneVio.Diagnostics;
using AlveNia.SystemTables;
using System.Globalization;

namespace TopContractsBLBase
{
    /// <summary>
    /// Module switches keyed by name, each seeded false, plus extension licence data keyed by
    /// extension id; the constructor only seeds them.
    /// </summary>
    public class AppLicenses
    {
        public readonly Dictionary<string, bool> Modules;
        public readonly Dictionary<Guid, ExtensionLicenseData> Extensions;

        public AppLicenses()
        {
            Modules = new Dictionary<string, bool>();
            Modules.Add("EventsAlerts", false);
            Modules.Add("Dashboard", false);
            Modules.Add("SearchByParams", false);
            Modules.Add("SearchInFiles", false);
            Modules.Add("Reports", false);
            Modules.Add("EnhancedRoles", false);
            Modules.Add("AppsIntegration", false);
            Modules.Add("Designer", false);
            Modules.Add("MultiLang", false);
            Modules.Add("EmailCollector", false);
            Modules.Add("DocsGenerator", false);
            Modules.Add("Developer", false);

            Extensions = new Dictionary<Guid, ExtensionLicenseData>();
        }
    }

    /// <summary>
    /// Version start numbers stay null until assigned; ExtensionData is an untyped payload.
    /// </summary>
    public class ExtensionLicenseData
    {
        public int? VersionMajorStart = null;
        public int? VersionMinorStart = null;
        public object ExtensionData;
    }

    public class InfoPipe
    {
        public string Identity;
        public License AppLicense;

        /// <summary>
        /// The internal setters mean only code in this assembly assigns these; the constructors,
        /// initInfoPipe, Refresh and setFields do so here.
        /// </summary>
        public AppPrefs AppPrefs { get; internal set; }
        public User User { get; internal set; }
        public string CultureIdentifier { get; internal set; }
        public string LicenseName { get; internal set; }
        public CultureInfo CultureInfo { get; internal set; }
        public bool IsRTL { get; internal set; }
        public int ActiveAlerts { get; internal set; }
        public string VersionIdentifier { get; internal set; }
        public bool IsWebHosted { get; internal set; }

        /// <summary>
        /// Stays null when the machine constructor is used; initInfoPipe checks for null, but
        /// Refresh reads it directly and so expects an instance built from a request.
        /// </summary>
        private HttpContext currentHttpContext;
        /// <summary>
        /// Returns the identity in the call context only when an encrypted timestamp token there is
        /// under 5 seconds old; a missing, undecryptable or malformed token ends in the catch and
        /// gives null.
        /// </summary>
        private string getImpersonatedAccessIdentifier()
        {
            string impersonationEncryptedValue;
            string decryptedImpersonationValue;
            DateTime creationDate;
            try
            {
                // The token is read from the calling thread's call context, so only code on this
                // thread that sets it ahead of this constructor decides the impersonated identity.
                impersonationEncryptedValue = (string)CallContext.GetData("98F4B44F-1365-4B56-9B03-DFC0616FF429");
                decryptedImpersonationValue = BelneVio.Security.Cryptography.Decrypt(impersonationEncryptedValue);
                // The decrypted text is read as fixed-width digits: characters 0–3 year, 4–5
                // second, 6–7 day, 8–9 minute, 10–11 month, 12–13 hour; text too short or not
                // numeric throws and yields null.
                creationDate = new DateTime(int.Parse(decryptedImpersonationValue.Substring(0, 4)), int.Parse(decryptedImpersonationValue.Substring(10, 2)), int.Parse(decryptedImpersonationValue.Substring(6, 2)), int.Parse(decryptedImpersonationValue.Substring(12, 2)), int.Parse(decryptedImpersonationValue.Substring(8, 2)), int.Parse(decryptedImpersonationValue.Substring(4, 2)));
                // Example: a token made 3 seconds ago gives 3 < 5 and the identity is returned;
                // one made 6 seconds ago gives null.
                if (DateTime.Now.Subtract(creationDate).TotalSeconds < 5)
                {
                    // The identity comes from a second call-context slot and is returned as
                    // stored, so it may itself be null.
                    return (string)CallContext.GetData("3852FBB8-30F8-46BA-8C50-629066B92BD2");
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        
        /// <summary>
        /// If the user is registered, not a robot, and has a valid licence, initInfoPipe runs;
        /// otherwise only prefs, licence and possibly culture are set.
        /// </summary>
        public InfoPipe(HttpContext httpContext, bool IsWebApp = false)
        {
            currentHttpContext = httpContext;
            IsWebHosted = IsWebApp;
            string impersonatedAccessIdentifier;
            object authenticatedAccessIdentifier;
            string a;
            try
            {
                impersonatedAccessIdentifier = getImpersonatedAccessIdentifier();
                if (impersonatedAccessIdentifier == null)
                {
                    //++ begin: first time user is accessing (or its got lost) > check if he's in the server session state only then go to the active directory and get his identity
                    authenticatedAccessIdentifier = httpContext.Session["AuthenticatedAccessIdentifier"];
                    a = null;
                    if (authenticatedAccessIdentifier != null)
                    {
                        a = authenticatedAccessIdentifier.ToString();
                    }
                    // A session value outranks the request's user name, so an identity stored
                    // earlier, such as by impersonation, keeps applying to later requests.
                    if (a == null)
                    {
                        Identity = httpContext.User.Identity.Name;
                    }
                    else
                    {
                        Identity = a;
                    }
                    Logger.WriteGeneralInformation("InfoPipe - CTOR 1", "System is being accessed " + (IsWebApp ? "on the cloud" : "on-premise") + " by user: {0}", new object[]
                    {
                        (string)Identity
                    });
                }
                else
                {
                    Identity = impersonatedAccessIdentifier;
                    // Storing it in the session lets later requests keep this identity after the
                    // token's 5-second window has closed.
                    httpContext.Session["AuthenticatedAccessIdentifier"] = (object)impersonatedAccessIdentifier;
                    Logger.WriteGeneralInformation("InfoPipe - CTOR 1", "System is being accessed " + (IsWebApp ? "on the cloud" : "on-premise") + " by impersonation by user: {0}", new object[]
                    {
                        (string)Identity
                    });
                }
            }
            catch (Exception ex)
            {
                // The exception is logged but construction goes on, so the lookups below may run
                // with Identity still null.
                a = "InfoPipe creation failed " + (IsWebApp ? "on the cloud" : "on-premise");
                if (!string.IsNullOrEmpty(Identity))
                {
                    a = a + "; user=" + Identity;
                }
                Logger.WriteExceptionCritical("InfoPipe - CTOR 1", ex, a, new object[]
                {
                });
            }
            User user = null;
            if (AlveNia.SystemTables.User.UserExists(Identity, null))
            {
                user = AlveNia.SystemTables.User.GetUserByAccessIdentifier(Identity, null, null);
            }
            // Robot users are treated the same as unregistered ones.
            if (user != null && user.IsRobot)
            {
                user = null;
            }
            if (user == null)
            {
                Logger.WriteGeneralWarning("InfoPipe - CTOR 1", "User {0} is not registered; ignoring request...", new object[]
                {
                    Identity
                });
                // Prefs are loaded with no organization; setFields is not called on this path, so
                // CultureIdentifier and IsRTL keep their defaults and User stays null.
                AppPrefs = new AppPrefs(null, null);
                if (AppPrefs != null && AppPrefs.DefaultCulture != null)
                {
                    CultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(AppPrefs.DefaultCulture);
                }
                AppLicense = new License(AppPrefs);

                return;
            }
            // Taken from the user's record first; initInfoPipe later sets it again from the user
            // it loads.
            CultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(user.DefaultCultureIdentifier);
            try
            {
                AppPrefs = new AppPrefs(new Guid?(user.OrganizationIdentifier), null);
                Logger.WriteGeneralVerbose("InfoPipe - CTOR 1", "InfoPipe created for the Organization ID={0} Name={1}", new object[]
                {
                    (Guid)AppPrefs.OrganizationIdentifier,
                    AppPrefs.OrganizationName
                });
            }
            catch (Exception ex)
            {
                // After this catch AppPrefs can be null, which keeps flag false below.
                Logger.WriteExceptionCritical("InfoPipe - CTOR 1", ex, "AppPrefs creation failed during system initialization", new object[]{
                    });
            }
            // True only when prefs loaded and the licence built from them is valid.
            bool flag = false;
            if (AppPrefs != null)
            {
                AppLicense = new License(AppPrefs);
                if (AppLicense != null && AppLicense.LicenseValid)
                {
                    flag = true;
                }
            }
            if (flag)
            {
                try
                {
                    // initInfoPipe relies on Identity, AppPrefs and AppLicense being set already,
                    // which the steps above ensure.
                    initInfoPipe();
                    // If initInfoPipe found no user, User is null, this line throws, and the catch
                    // below logs it.
                    Logger.WriteGeneralInformation("InfoPipe - CTOR 1", "Validity of license approved, initializing InfoPipe with user {0}", new object[]
                    {
                        (string)User.FullName
                    });
                }
                catch (Exception ex)
                {
                    Logger.WriteExceptionCritical("InfoPipe - CTOR 1", ex, "InfoPipe User initialization failed", new object[]
                    {
                    });
                }
            }
            else
            {
                Logger.WriteExceptionCritical("InfoPipe - CTOR 1", null, "License Invalid; app not initialized, setting culture to en-US", new object[]
                {
                });
                LicenseName = "Invalid";
                // CultureInfo here is the user's default culture set above, so setFields has a
                // culture to read.
                setFields();
            }
        }

        /// <summary>
        /// Machine access: there is no request or session, so currentHttpContext stays null and
        /// roles are loaded with all Get flags on. Every failure, including a missing token, is
        /// logged and leaves the instance partly filled.
        /// </summary>
        public InfoPipe(string cultureID = null, bool IsWebApp = false)
        {
            string str = null;
            Logger.WriteGeneralInformation("InfoPipe - CTOR 2", "An attempt is initiated for Machine-Accessing the system", new object[]
            {
            });
            try
            {
                IsWebHosted = IsWebApp;
                str = getImpersonatedAccessIdentifier();
                if (str == null)
                {
                    throw new Exception("Impersonation process failed");
                }
                User user = null;
                Logger.WriteGeneralVerbose("InfoPipe - InfoPipe ctor 2", "Checking existence of user with access identifier {0}.", new object[]
                {
                    (string)str
                });
                if (AlveNia.SystemTables.User.UserExists(str, null))
                {
                    user = AlveNia.SystemTables.User.GetUserByAccessIdentifier(str, null, null);
                }
                if (user == null)
                {
                    Logger.WriteGeneralWarning("InfoPipe - CTOR 2", "Identity {0} is not a registered user; ignoring request...", new object[]
                    {
                        Identity
                    });
                }
                else
                {
                    Logger.WriteGeneralVerbose("InfoPipe - CTOR 2", "User with access identifier {0} exists in the system; checking license...", new object[]
                    {
                        (string)str
                    });
                    AppPrefs = new AppPrefs(new Guid?(user.OrganizationIdentifier), null);
                    AppLicense = new License(AppPrefs);
                    if (AppLicense.LicenseValid)
                    {
                        Logger.WriteGeneralVerbose("InfoPipe - CTOR 2", "License is valid", new object[]
                        {
                        });
                        // Identity is assigned only on this branch, before initInfoPipe looks the
                        // user up by it.
                        Identity = str;
                        CultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(AppPrefs.DefaultCulture);
                        initInfoPipe();
                        // A requested culture replaces the one initInfoPipe took from the user;
                        // setFields runs again to keep the derived fields in step, so for example
                        // "he-IL" sets IsRTL true.
                        if (cultureID != null)
                        {
                            Logger.WriteGeneralVerbose("InfoPipe - CTOR 2", "Culture ID asked for: {0}", new object[]
                            {
                                (string)cultureID
                            });
                            CultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(cultureID);
                            setFields();
                        }
                        Logger.WriteGeneralVerbose("InfoPipe - CTOR 2", "System initiated successfully with valid license, Access Identifier {0} and CultureInfo {1}", new object[]
                        {
                            (string)str,
                            CultureInfo
                        });
                    }
                    else
                    {
                        Logger.WriteGeneralWarning("InfoPipe - CTOR 2", "License is invalid for Identity {0}, ignoring request and setting CultureInfo to {1}", new object[]
                        {
                            Identity,
                            (string)AppPrefs.DefaultCulture
                        });
                        // On this branch Identity is left unassigned and initInfoPipe does not
                        // run.
                        LicenseName = "Invalid";
                        CultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(AppPrefs.DefaultCulture);
                        setFields();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteExceptionCritical("InfoPipe - CTOR 2", ex, "System failed to initialize Machine-Access for Access Identifier: {0}", new object[]
                {
                    (string)str
                });
                return;
            }
        }

        public string VendorURI { get; internal set; }

        /// <summary>
        /// Keyed by the trimmed culture id; Add throws if two entries trim to the same id, and the
        /// constructor's catch logs it.
        /// </summary>
        public Dictionary<string, Language> Languages = new Dictionary<string, Language>();
        public List<Role> Roles = new List<Role>();

        /// <summary>
        /// Runs in order: vendor address, version, languages, culture fields, user, then user
        /// culture, alerts and roles. Callers have already checked that the licence is valid.
        /// </summary>
        private void initInfoPipe()
        {
            // Empty string when K4 is null or empty.
            VendorURI = !string.IsNullOrEmpty(AppPrefs.K4) ? AppPrefs.K4.ToString() : "";

            // The version of the assembly that holds InfoPipe.
            VersionIdentifier = this.GetType().Assembly.GetName().Version.ToString();

            Languages languages = null;

            languages = AlveNia.Languages.Get(null, null);

            foreach (Language language in languages.Entries)
            {
                Logger.WriteGeneralVerbose("InfoPipe - initInfoPipe()", "Adding language: {0}", new object[]
                {
                    (string)language.LanguageName
                });
                Languages.Add(language.CultureId.Trim(), language);
            }
            // Fixes the culture fields from the culture set by the constructor, so they hold a
            // value even if the user lookup below finds nothing.
            setFields();

            if (AlveNia.SystemTables.User.UserExists(Identity, null))
            {
                // When multiple languages are not allowed, the user record is fetched in the
                // organization's default culture.
                if (AppLicense.AllowMultipleLanguages)
                {
                    User = AlveNia.SystemTables.User.GetUserByAccessIdentifier(Identity, null, null);
                }
                else
                {
                    User = AlveNia.SystemTables.User.GetUserByAccessIdentifier(Identity, AppPrefs.DefaultCulture, null);
                }
            }
            
            if (User != null)
            {
                CultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(User.DefaultCultureIdentifier);
                // Counts the user's done items not yet dismissed; ID.Value throws if the user has
                // no ID.
                ActiveAlerts = DoneTodos.GetNumNotDismissedDoneTodos((int)User.ID.Value, null);

                Logger.WriteGeneralVerbose("InfoPipe - initInfoPipe()", "User {0} detected, setting CultureInfo to {1} and active alerts to {2}", new object[]
                {
                    (string)User.FullName,
                    (string)User.DefaultCultureIdentifier,
                    ActiveAlerts
                });
                setFields();
                List<SysTableEntryBaseOfBase> roles = null;
                // Requests to the windows-services test page load roles with the second and third
                // Get flags off. Every other page, and machine access (no request), turns them on.
                if (currentHttpContext != null && currentHttpContext.Request.Url.LocalPath.ToLower().IndexOf("/test/tstwindowsservices.aspx") >= 0)
                {
                    roles = AlveNia.SystemTables.Roles.Get(true, false, false, User.DefaultCultureIdentifier, null).Entries.Cast<SysTableEntryBaseOfBase>().ToList<SysTableEntryBaseOfBase>();
                }
                else
                {
                    roles = AlveNia.SystemTables.Roles.Get(true, true, true, User.DefaultCultureIdentifier, null).Entries.Cast<SysTableEntryBaseOfBase>().ToList<SysTableEntryBaseOfBase>();
                }
                // Each entry must be a Role, or the cast throws.
                Roles = roles.Cast<Role>().ToList<Role>();
            }
            else
            {
                Logger.WriteGeneralWarning("InfoPipe - initInfoPipe()", "User with identity={0} was not found; ignoring request...", new object[]
                {
                    (string)Identity
                });
            }
        }

        /// <summary>
        /// Reloads the user, culture, alert count and roles for the current Identity. It needs an
        /// existing licence, prefs and request context, and the user must be found, or the
        /// dereferences throw.
        /// </summary>
        public void Refresh()
        {
            if (AppLicense.AllowMultipleLanguages)
            {
                User = AlveNia.SystemTables.User.GetUserByAccessIdentifier(Identity, null, null);
            }
            else
            {
                User = AlveNia.SystemTables.User.GetUserByAccessIdentifier(Identity, AppPrefs.DefaultCulture, null);
            }

            CultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(User.DefaultCultureIdentifier);
            ActiveAlerts = DoneTodos.GetNumNotDismissedDoneTodos((int)User.ID.Value, null);

            List<SysTableEntryBaseOfBase> roles = null;
            if (currentHttpContext.Request.Url.LocalPath.ToLower().IndexOf("/test/tstwindowsservices.aspx") >= 0)
            {
                roles = AlveNia.SystemTables.Roles.Get(true, false, false, User.DefaultCultureIdentifier, null).Entries.Cast<SysTableEntryBaseOfBase>().ToList<SysTableEntryBaseOfBase>();
            }
            else
            {
                roles = AlveNia.SystemTables.Roles.Get(true, true, true, User.DefaultCultureIdentifier, null).Entries.Cast<SysTableEntryBaseOfBase>().ToList<SysTableEntryBaseOfBase>();
            }
            Roles = roles.Cast<Role>().ToList<Role>();

            // Runs last so the derived fields match the reloaded user culture.
            setFields();
        }

        /// <summary>
        /// CultureInfo must be non-null here, or this throws.
        /// </summary>
        private void setFields()
        {
            CultureIdentifier = CultureInfo.Name;
            IsRTL = CultureInfo.TextInfo.IsRightToLeft;
        }

        /// <summary>
        /// Delegates entirely to the shared utility check for the given mapping and category.
        /// </summary>
        public bool IsItemTypeMaps(enmItemTypeMapping itemTypeMapping, long categoryID)
        {
            return AlveNia.Utilities.IsItemTypeMap(itemTypeMapping, categoryID);
        }
    }
}
