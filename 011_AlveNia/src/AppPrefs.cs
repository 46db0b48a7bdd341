/*
 * Loads one organization's row from the AppSettings table into this object when it is constructed.
 * It also looks up the default culture's language and location names and the default currency's
 * texts in related tables, and falls back to the current thread culture when no row is found. Each
 * method accepts either an open TopContractsV01Entities context, used as is, or any other value,
 * which Utilities.getTestEnvName turns into the argument for a new context. Save finds its row by
 * OrganizationIdentifier, so that must be set first, while ChangeApiPassword writes only K2.
 */
using System;
using System.Linq;
using System.Web;
using BelneVio.Diagnostics;
using CyleFen;

namespace AlveNia
{
    public class AppPrefs
    {
        /// <summary>
        /// Set only by the constructor from the settings row, and read only through getlicense.
        /// </summary>
        private Guid LicenseKey;
        /// <summary>
        /// Returns the stored key only when pwd equals the fixed Guid compared below; any other
        /// argument returns Guid.Empty. An unset key also reads back as Guid.Empty, so the two
        /// cases give the same result.
        /// </summary>
        public Guid getlicense(Guid pwd)
        {
            if (pwd == new Guid("ffffffff-ffff-ffff-ffff-ffffffffffff"))
	        {
                return LicenseKey;
	        }
            return Guid.Empty;
        }

        /// <summary>
        /// Set from the loaded row. Save looks its row up by this value, while GetAppSettingsData
        /// and ChangeApiPassword use the value on the AppPrefs object they are passed.
        /// </summary>
        public Guid OrganizationIdentifier { get; set; }
        public String OrganizationName     { get; set; }
        public String DefaultCulture       { get; set; }
        /// <summary>
        /// Null when the row has no currency; the constructor then skips the currency lookup and
        /// DefaultCurrencyName and DefaultCurrencyDescription stay null.
        /// </summary>
        public long? DefaultCurrencyId     { get; set; }
        public bool  HasLogo               { get; set; }

        /// <summary>
        /// The constructor derives these from Languages and Currencies rows, and Save does not
        /// write them back.
        /// </summary>
        public String DefaultCurrencyName       { get; internal set; }
        public String DefaultCurrencyDescription{ get; internal set; }
        public String DefaultLanguageName       { get; internal set; }
        public String DefaultLocationName       { get; internal set; }

        /// <summary>
        /// Copied unchanged from the K1 to K12 columns of the row; in this class only K2 is ever
        /// written back, by ChangeApiPassword.
        /// </summary>
        public String K1        { get; internal set; }
        public String K2        { get; internal set; }
        public String K3        { get; internal set; }
        public String K4        { get; internal set; }
        public String K5        { get; internal set; }
        public String K6        { get; internal set; }
        public String K7        { get; internal set; }
        public String K8        { get; internal set; }
        public String K9        { get; internal set; }
        public String K10       { get; internal set; }
        public String K11       { get; internal set; }
        public String K12       { get; internal set; }

        /// <summary>
        /// Each is -1 when its column is null, otherwise the column passed through Convert.ToInt64,
        /// so a stored 50 gives 50. When no row is found they keep the default 0.
        /// </summary>
        public long MaxPageSizeUsers { get; internal set; }
        public long MaxPageSizeDocs { get; internal set; }
        public long MaxPageSizeEvents { get; internal set; }
        public long MaxPageSizeGalleries { get; internal set; }

        /// <summary>
        /// With a null OrganizationIdentifier the first row the query returns is taken, with no
        /// ordering applied.
        /// </summary>
        public AppPrefs(Guid? OrganizationIdentifier = null, object contextOrConnectionString = null)
        {
            Logger.WriteGeneralVerbose("AppPrefs CTOR", "Initializing App-Prefs for organization {0}", OrganizationIdentifier);
            // A context built here is disposed at the end of this block; one the caller passed in is
            // left open.
            var ctx = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            using (contextOrConnectionString is TopContractsV01Entities ? null : ctx)
            {
                AppSetting efAppSettings = null;
                // When the database does not exist only an error is logged, so every string
                // property stays null, the culture fallback included.
                if (ctx.Database.Exists())
                {
                    // With an empty table efAppSettings stays null and the fallback branch below
                    // runs.
                    if (ctx.AppSettings.Count() > 0)
                    {
                        if (OrganizationIdentifier != null)
                        {
                            efAppSettings = ctx.AppSettings.FirstOrDefault(ap => ap.OrganizationIdentifier == OrganizationIdentifier);
                        }
                        else
                        {
                            efAppSettings = ctx.AppSettings.FirstOrDefault();
                        }
                    }

                    if (efAppSettings != null)
                    {
                        // The parameter of the same name hides the property, so this is needed
                        // here; the other assignments have no such clash.
                        this.OrganizationIdentifier = efAppSettings.OrganizationIdentifier;
                        OrganizationName = efAppSettings.OrganizationName;
                        LicenseKey = efAppSettings.LicenseKey;
                        // The row must have a DefaultCulture, since Trim is called on it here and
                        // again on the next line.
                        DefaultCulture = efAppSettings.DefaultCulture.Trim();

                        // This one trimmed value is the key for both the language lookup and the
                        // currency-text lookup below.
                        var CultureIdentifier = efAppSettings.DefaultCulture.Trim();
                        DefaultCurrencyId = efAppSettings.DefaultCurrencyId;
                        HasLogo = efAppSettings.HasLogo;
                        K1 = efAppSettings.K1;
                        K2 = efAppSettings.K2;
                        K3 = efAppSettings.K3;
                        K4 = efAppSettings.K4;
                        K5 = efAppSettings.K5;
                        K6 = efAppSettings.K6;
                        K7 = efAppSettings.K7;
                        K8 = efAppSettings.K8;
                        K9 = efAppSettings.K9;
                        K10 = efAppSettings.K10;
                        K11 = efAppSettings.K11;
                        K12 = efAppSettings.K12;
                        MaxPageSizeUsers = efAppSettings.MaxPageSizeUsers == null ? -1 : Convert.ToInt64(efAppSettings.MaxPageSizeUsers);
                        MaxPageSizeDocs = efAppSettings.MaxPageSizeDocs == null ? -1 : Convert.ToInt64(efAppSettings.MaxPageSizeDocs);
                        MaxPageSizeEvents = efAppSettings.MaxPageSizeEvents == null ? -1 : Convert.ToInt64(efAppSettings.MaxPageSizeEvents);
                        MaxPageSizeGalleries = efAppSettings.MaxPageSizeGalleries == null ? -1 : Convert.ToInt64(efAppSettings.MaxPageSizeGalleries);

                        // Compares with the trimmed default culture. SingleOrDefault throws if two
                        // languages match, and no match makes the next line fail on null.
                        var lngDefaultCulture = ctx.Languages.SingleOrDefault(lng => lng.CultureId.Trim() == CultureIdentifier);
                        DefaultLanguageName = lngDefaultCulture.LanguageNameAtLanguage;
                        DefaultLocationName = lngDefaultCulture.LocationNameAtLanguage;

                        if (efAppSettings.DefaultCurrencyId != null)
                        {
                            // Currency texts are picked by the trimmed default culture; a currency
                            // with no row fails on null, and one with no text in that culture
                            // leaves the name and description null.
                            var lngCurrencyLNG = ctx.Currencies.SingleOrDefault(cur => cur.CurrencyID == efAppSettings.DefaultCurrencyId).CurrenciesLNGs;
                            var lngCurrencyLNG2 = lngCurrencyLNG.Where(lng => lng.CultureId.Trim() == CultureIdentifier).SingleOrDefault();

                            DefaultCurrencyName = lngCurrencyLNG2?.DescShort;
                            DefaultCurrencyDescription = lngCurrencyLNG2?.DescLong;
                        }

                        Logger.WriteGeneralVerbose("AppPrefs CTOR", "AppPrefs initialized successfully with organization-name {0} and DefaultCulture {1}.", OrganizationName, DefaultCulture);
                    }
                    else
                    {
                        Logger.WriteExceptionCritical("AppPrefs CTOR", new Exception("AppSettings was not found"), "AppSettings was not found");

                        // Fallback when no row exists: a culture name such as en-US, and that
                        // culture's English name, for example English (United States), for both
                        // language and location. The identifier, K values and page sizes stay
                        // unset.
                        DefaultCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                        DefaultLanguageName = System.Threading.Thread.CurrentThread.CurrentCulture.EnglishName;
                        DefaultLocationName = System.Threading.Thread.CurrentThread.CurrentCulture.EnglishName;
                    }
                }
                else
                {
                    Logger.WriteExceptionCritical("AppPrefs CTOR", new Exception("Database was not found"), "Database was not found");
                }
            }
        }

        /// <summary>
        /// Writes to the AppSettings row matching OrganizationIdentifier. With no such row it does
        /// nothing. A context built here is never disposed.
        /// </summary>
        public void Save(object contextOrConnectionString = null)
        {
            var ctx = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            AppSetting efAppSettings = ctx.AppSettings.FirstOrDefault(ap => ap.OrganizationIdentifier == OrganizationIdentifier);
            if (efAppSettings == null)
            {
                return;
            }
            
            // Only these three properties are written. HasLogo, the K values and the page sizes
            // are not, and SaveChanges also commits any other pending changes on a passed-in
            // context.
            efAppSettings.OrganizationName       = OrganizationName;
            efAppSettings.DefaultCulture         = DefaultCulture;
            efAppSettings.DefaultCurrencyId      = DefaultCurrencyId;

            ctx.SaveChanges();
        }

        /// <summary>
        /// Ignores this instance and matches appPrefs.OrganizationIdentifier. It returns null when
        /// no row matches, and the returned entity stays tracked by the context used here.
        /// </summary>
        public AppSetting GetAppSettingsData(AppPrefs appPrefs, object contextOrConnectionString = null)
        {
            var ctx = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            return ctx.AppSettings.Where(app => app.OrganizationIdentifier == appPrefs.OrganizationIdentifier).FirstOrDefault();
        }

        /// <summary>
        /// Like GetAppSettingsData, it finds the row through appPrefs rather than this instance.
        /// newPassword is stored in K2 exactly as given and committed at once, and a missing row
        /// fails on null at the assignment.
        /// </summary>
        public void ChangeApiPassword(string newPassword, AppPrefs appPrefs, object contextOrConnectionString = null)
        {
            var ctx = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            AppSetting appSettings = ctx.AppSettings.Where(app => app.OrganizationIdentifier == appPrefs.OrganizationIdentifier).FirstOrDefault();

            appSettings.K2 = newPassword;

            ctx.SaveChanges();
        }
    }
}
