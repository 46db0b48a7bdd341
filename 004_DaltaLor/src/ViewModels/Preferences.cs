/*
 * Prepares the preferences screen. The constructor lists the system tables the signed-in user may
 * manage, filtered by role (SuperAdmin, SysAdmin or neither) and by the licensed modules. It also
 * lists every entity table, each with a localized title read from RscSysTables for the current
 * culture. The Init methods create a new SysTableCommonManager, keep it in sysTablesManager and
 * load the chosen table's rows into TableEntries. The Save methods write back through that same
 * manager, so an Init call must come first; otherwise sysTablesManager is null and the save
 * throws.
 */
namespace DaltaLor.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Resources;
    using System.Web;
    using CyviTo.Licence;
    using AlbeRio;
    using BelneVio;
    using BelneVio.Diagnostics;
    using AlveNia;
    using AlveNia.SystemTables;
    using ValriBex;

    public class Preferences : BaseModel
    {
        /// <summary>
        /// Key is the enum name; value is the localized title found under "&lt;name&gt;_Name".
        /// </summary>
        public Dictionary<string, string> SystemTablesList;
        public Dictionary<string, string> EntityTablesList;
        public string CultureIdentifier;
        public string SystemTableTitle { get; set; }
        public string EntityTableTitle { get; set; }
        /// <summary>
        /// Tables in this list never appear in SystemTablesList; the constructor adds only KPIs.
        /// </summary>
        public List<SysTables> sysEnteries { get; set; }
        public Users UsersTable;
        /// <summary>
        /// Each Init method replaces this manager, and every save uses whichever manager was set
        /// last.
        /// </summary>
        public SysTableCommonManager sysTablesManager;
        private string systemTableName;
        private string entityTableName;

        /// <summary>
        /// Setting the name also refreshes SystemTableTitle from the "&lt;name&gt;_Name" resource.
        /// ResourceSet.GetString returns null for a missing key, so an unknown table leaves the
        /// title null.
        /// </summary>
        public string SystemTableName
        {
            get
            {
                return systemTableName;
            }
            set
            {
                systemTableName = value;
                ResourceSet rs = RscSysTables.ResourceManager.GetResourceSet(InfoPipe.CultureInfo, true, true);
                this.SystemTableTitle = rs.GetString(systemTableName + "_Name");
            }
        }

        public string EntityTableName
        {
            get
            {
                return entityTableName;
            }
            // Works like SystemTableName's setter; InitEntityRecords assigns the field directly,
            // which skips this title lookup.
            set
            {
                entityTableName = value;
                ResourceSet rs = RscSysTables.ResourceManager.GetResourceSet(InfoPipe.CultureInfo, true, true);
                this.EntityTableTitle = rs.GetString(entityTableName + "_Name");
            }
        }

        /// <summary>
        /// Fetched once in the constructor for the culture current at that time, and used for both
        /// table lists.
        /// </summary>
        private ResourceSet resourceSet;
        /// <summary>
        /// The Init methods overwrite both flags with their arguments; they are false until then.
        /// </summary>
        public bool IncludeAllLanguages = false;
        public bool IncludeInactiveEntries = false;
        public List<SysTableEntryBaseOfBase> TableEntries;

        public Preferences(HttpContextBase httpContext) : base(httpContext)
        {
            resourceSet = RscSysTables.ResourceManager.GetResourceSet(InfoPipe.CultureInfo, true, true);
            SystemTablesList = new Dictionary<string, string>();
            EntityTablesList = new Dictionary<string, string>();
            sysEnteries = new List<SysTables>();
            this.CultureIdentifier = this.InfoPipe.CultureIdentifier;
            // Putting KPIs in the exclusion list keeps it out of SystemTablesList for every role.
            sysEnteries.Add(BelneVio.SysTables.KPIs);
            bool isHide = false;
            // SuperAdmins get every table except excluded ones and unlicensed modules. Alerts,
            // ELibrary and Bookmarks each need their own licence. NotificationSubscriptions is
            // hidden only when both EntitlementReports and FulfillmentReports are unlicensed, so a
            // licence for EntitlementReports alone still shows it.
            if (InfoPipe.User.SuperAdmin)
            {
                foreach (SysTables table in Enum.GetValues(typeof(SysTables)))
                {
                    isHide = false;
                    if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.Alerts) && table == SysTables.Alerts)
                    {
                        isHide = true;
                    }
                    if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.ELibrary) && table == SysTables.ELibrary)
                    {
                        isHide = true;
                    }
                    if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.Bookmarks) && table == SysTables.Bookmarks)
                    {
                        isHide = true;
                    }
                    if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.EntitlementReports) && !InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.FulfillmentReports) && table == SysTables.NotificationSubscriptions)
                    {
                        isHide = true;
                    }

                    if (sysEnteries.Contains(table))
                    {
                        isHide = true;
                    }

                    if (!isHide)
                    {
                        SystemTablesList.Add(table.ToString(), resourceSet.GetString(table.ToString() + "_Name"));
                    }
                }
            }
            else if (!InfoPipe.User.SuperAdmin && InfoPipe.User.SysAdmin)
            {
                foreach (SysTables table in Enum.GetValues(typeof(SysTables)))
                {
                    isHide = false;
                    if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.Alerts) && table == SysTables.Alerts)
                    {
                        isHide = true;
                    }
                    if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.ELibrary) && table == SysTables.ELibrary)
                    {
                        isHide = true;
                    }
                    if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.Bookmarks) && table == SysTables.Bookmarks)
                    {
                        isHide = true;
                    }
                    if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.EntitlementReports) && !InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.FulfillmentReports) && table == SysTables.NotificationSubscriptions)
                    {
                        isHide = true;
                    }
                    if (sysEnteries.Contains(table))
                    {
                        isHide = true;
                    }

                    // The default case's continue applies to the foreach, so any table not named
                    // here is skipped before it can be added. NotificationSubscriptions is allowed
                    // here but can still be removed by the licence check.
                    switch (table)
                    {
                        case SysTables.UserPrefs:
                        case SysTables.Regions:
                        case SysTables.KSIs:
                        case SysTables.SubscriptionRecipients:
                        case SysTables.Languages:
                        case SysTables.Currencies:
                        case SysTables.ReportSubscriptions:
                        case SysTables.NotificationSubscriptions:
                            break;
                        default:
                            continue;
                    }

                    if (!isHide)
                    {
                        SystemTablesList.Add(table.ToString(), resourceSet.GetString(table.ToString() + "_Name"));
                    }
                }
            }
            // The three role conditions exclude one another, so only one branch fills the list.
            // Users with neither role can see only UserPrefs and ReportSubscriptions.
            if (!InfoPipe.User.SuperAdmin && !InfoPipe.User.SysAdmin)
            {
                foreach (SysTables table in Enum.GetValues(typeof(SysTables)))
                {
                    isHide = false;
                    if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.Alerts) && table == SysTables.Alerts)
                    {
                        isHide = true;
                    }
                    if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.ELibrary) && table == SysTables.ELibrary)
                    {
                        isHide = true;
                    }
                    if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.Bookmarks) && table == SysTables.Bookmarks)
                    {
                        isHide = true;
                    }
                    if (sysEnteries.Contains(table))
                    {
                        isHide = true;
                    }
                    if (table == SysTables.UserPrefs || table == SysTables.ReportSubscriptions)
                    {
                        if (!isHide)
                        {
                            SystemTablesList.Add(table.ToString(), resourceSet.GetString(table.ToString() + "_Name"));
                        }
                    }
                }
            }
            // Entity tables are listed for every user, with no role or licence filter.
            foreach (EntityTables temp in Enum.GetValues(typeof(EntityTables)))
            {
                EntityTablesList.Add(temp.ToString(), resourceSet.GetString(temp.ToString() + "_Name"));
            }
        }

        /// <summary>
        /// Assigning the name through the property also sets the title. The parameters shadow the
        /// fields, which is why they are assigned through this.
        /// </summary>
        public void InitSystemTable(string SystemTableName, bool IncludeAllLanguages, bool IncludeInactiveEntries)
        {
            this.SystemTableName = SystemTableName;
            this.IncludeAllLanguages = IncludeAllLanguages;
            this.IncludeInactiveEntries = IncludeInactiveEntries;
            // Each of the three paths creates a manager and loads the table once; getManager stops
            // the last path from running when an earlier one has already loaded.
            bool getManager = true;
            if (SystemTableName == SysTables.Users.ToString() || SystemTableName == SysTables.UserPrefs.ToString())
            {
                sysTablesManager = new SysTableCommonManager();
                this.TableEntries = sysTablesManager.GetSystemTable(SystemTableName, this.InfoPipe, IncludeAllLanguages, IncludeInactiveEntries);
                getManager = false;
            }

            if (SystemTableName == SysTables.AppPrefs.ToString())
            {
                sysTablesManager = new SysTableCommonManager();
                // The manager receives an AppPrefs for the current organization before the read,
                // so GetSystemTable can use it for the AppPrefs table.
                sysTablesManager.AppPrefs = new AppPrefs(InfoPipe.AppPrefs.OrganizationIdentifier);
                this.TableEntries = sysTablesManager.GetSystemTable(SystemTableName, this.InfoPipe, IncludeAllLanguages, IncludeInactiveEntries);
                getManager = false;
            }

            if (getManager)
            {
                sysTablesManager = new SysTableCommonManager();
                this.TableEntries = sysTablesManager.GetSystemTable(SystemTableName, this.InfoPipe, IncludeAllLanguages, IncludeInactiveEntries);
            }
        }

        /// <summary>
        /// Assigning the field directly leaves EntityTableTitle and the two include flags
        /// unchanged. The three true flags and the given EntityId differ from InitEntityTable,
        /// which passes -1.
        /// </summary>
        public void InitEntityRecords(long EntityId)
        {
            this.entityTableName = EntityTables.EntityRecords.ToString();
            sysTablesManager = new SysTableCommonManager();
            this.TableEntries = sysTablesManager.GetEntityTable(entityTableName, this.InfoPipe, true, true, true, EntityId);
        }

        /// <summary>
        /// The includeAllLanguages argument is only forwarded; the IncludeAllLanguages field keeps
        /// its old value.
        /// </summary>
        public void InitOrganization(bool includeAllLanguages)
        {
            this.SystemTableName = SysTables.Organization.ToString();
            sysTablesManager = new SysTableCommonManager();
            this.TableEntries = sysTablesManager.GetOrganization(InfoPipe, includeAllLanguages);            
        }

        /// <summary>
        /// Replaces TableEntries with the caller's rows, then saves them through the manager from
        /// the last Init. The int comes from the manager unchanged.
        /// </summary>
        public int SaveSysTable(List<SysTableEntryBaseOfBase> EntriesToSave)
        {
            this.TableEntries = EntriesToSave;

            return this.SaveSysTable();
        }

        public int SaveSysTable()
        {
            return this.sysTablesManager.SaveTable(this.InfoPipe, this.TableEntries);
        }

        /// <summary>
        /// This save uses the InfoPipe passed in rather than the model's own.
        /// </summary>
        public int SaveSysTableCascadeDelete(TopContractsBLBase.InfoPipe infoPipe)
        {
            return this.sysTablesManager.SaveTableCascadeDelete(infoPipe, this.TableEntries);
        }

        public void SaveAppPrefs(TopContractsBLBase.InfoPipe infoPipe, AppPrefsDto appPrefsDto)
        {
            this.sysTablesManager.SaveAppPrefs(infoPipe, appPrefsDto);
        }

        /// <summary>
        /// Makes the same manager call as SaveAppPrefs.
        /// </summary>
        public void SaveApplications(TopContractsBLBase.InfoPipe infoPipe, AppPrefsDto appPrefsDto)
        {
            this.sysTablesManager.SaveAppPrefs(infoPipe, appPrefsDto);
        }

        /// <summary>
        /// Overwrites the passed object's ID with the signed-in user's, so the saved preferences
        /// belong to the current user whatever ID the caller supplied.
        /// </summary>
        public void SaveUserPrefs(User userPrefs)
        {
            userPrefs.ID = InfoPipe.User.ID;
            this.sysTablesManager.SaveUserPrefs(userPrefs);
        }

        /// <summary>
        /// The -1 entity id and the true third flag are the values this path passes to
        /// GetEntityTable.
        /// </summary>
        public void InitEntityTable(string EntityTableName, bool IncludeAllLanguages, bool IncludeInactiveEntries)
        {
            this.EntityTableName = EntityTableName;
            this.IncludeAllLanguages = IncludeAllLanguages;
            this.IncludeInactiveEntries = IncludeInactiveEntries;
            sysTablesManager = new SysTableCommonManager();
            this.TableEntries = sysTablesManager.GetEntityTable(EntityTableName, this.InfoPipe, IncludeAllLanguages, IncludeInactiveEntries, true, -1);
        }

        public int SaveEntityTable(List<SysTableEntryBaseOfBase> EntriesToSave)
        {
            this.TableEntries = EntriesToSave;

            return this.EntitySysTable();
        }

        /// <summary>
        /// Passes null for the entities list; SaveEntityFieldsWithEntities passes its own list to
        /// the same manager call.
        /// </summary>
        public int EntitySysTable()
        {
            return this.sysTablesManager.SaveEntityTable(this.InfoPipe, this.TableEntries, null);
        }

        public int SaveEntityFieldsWithEntities(List<SysTableEntryBaseOfBase> FieldsEntriesToSave, List<EntitiesDto> entityTableDto)
        {
            this.TableEntries = FieldsEntriesToSave;
            int result = this.sysTablesManager.SaveEntityTable(this.InfoPipe, this.TableEntries, entityTableDto);
            return result;
        }
    }
}
