/*
 * Loads system and entity tables for administration as lists of SysTableEntryBaseOfBase, and runs
 * a table save with cascade delete switched on. Each read method first copies its options into
 * instance fields shared with the rest of the partial class. The loaded typed table object is kept
 * in systemTableData or entityTableData, and its entries are cast to the common base type for the
 * caller. Read failures are rethrown as ExceptionUnknownAdminRead. The private helpers stamp
 * InfoPipe.AppPrefs.OrganizationIdentifier onto entries. For new entries holding a single text,
 * they copy that text to every other configured language.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BelneVio;
using AlveNia;
using AlveNia.SystemTables;
using SystemTables = AlveNia.SystemTables;
using TopContractsBLBase;

namespace AlbeRio
{
    public sealed partial class SysTableCommonManager
    {
        /// <summary>
        /// Reads a system table
        /// </summary>
        /// <param name="SystemTableType">System table enumerator</param>
        /// <param name="IncludeAllLanguages">Determins if texts for all languages will be read, or only the users language</param>
        /// <param name="IncludeInactiveEntries">Determins if inactive records will be filtered out</param>
        /// <param name="UseDisplayOrder">Determins if the records will be sorted according to their display order ot alphabetically</param>
        /// <param name="CultureID">if IncludeAllLanguages is false, determins which language-texts will be read</param>
        public List<SysTableEntryBaseOfBase> GetSystemTable(SysTables SystemTableType, long categoryID, string CultureID, bool IncludeAllLanguages, bool IncludeInactiveEntries, bool UseDisplayOrder = false)
        {
            // The options are written to the instance fields before the read, so they stay changed
            // even if the read below fails.
            this.SystemTableType = SystemTableType;
            this.IncludeAllLanguages = IncludeAllLanguages;
            this.IncludeInactiveEntries = IncludeInactiveEntries;
            this.UseDisplayOrder = UseDisplayOrder;
            List<SysTableEntryBaseOfBase> oSysTableEntries = new List<SysTableEntryBaseOfBase>();

            try
            {
                // Each case loads one typed table, stores it in systemTableData and converts its
                // entries. A value with no case returns the empty list created above and leaves
                // systemTableData as it was.
                switch (SystemTableType)
                {
                    case SysTables.ContractTypes:
                        // categoryID is passed on only for ContractTypes, Statuses and Fields; the
                        // other cases ignore it.
                        systemTableData = SystemTables.ContractTypes.Get(categoryID, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        oSysTableEntries = ((ContractTypes)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                        break;
                    case SysTables.Currencies:
                        systemTableData = SystemTables.Currencies.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        oSysTableEntries = ((Currencies)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                        break;
                    case SysTables.CurrencyRates:
                        // CurrencyRates takes only the inactive flag, so the culture, language and
                        // ordering options have no effect for this table.
                        systemTableData = SystemTables.CurrencyRates.Get(IncludeInactiveEntries);
                        oSysTableEntries = ((CurrencyRates)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                        break;
                    case SysTables.EventTypes:
                        systemTableData = SystemTables.EventTypes.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        oSysTableEntries = ((EventTypes)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                        break;
                    case SysTables.MsgTypes:
                        systemTableData = SystemTables.MsgTypes.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        oSysTableEntries = ((MsgTypes)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                        break;
                    case SysTables.Roles:
                        systemTableData = SystemTables.Roles.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        oSysTableEntries = ((Roles)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                        break;
                    case SysTables.Statuses:
                        systemTableData = SystemTables.Statuses.Get(categoryID, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        oSysTableEntries = ((Statuses)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                        break;
                    case SysTables.Users:
                        // Users ignore the CultureID argument: null is passed when the license
                        // allows multiple languages, otherwise the application's default culture.
                        if (InfoPipe.AppLicense.AllowMultipleLanguages)
                        {
                            systemTableData = SystemTables.Users.Get(null);
                        }
                        else
                        {
                            systemTableData = SystemTables.Users.Get(InfoPipe.AppPrefs.DefaultCulture);
                        }

                        // Entries flagged IsRobot are left out of the returned list, while
                        // systemTableData still holds the whole Users object.
                        oSysTableEntries = ((Users)systemTableData).Entries.Where(x=> x.IsRobot == false).Cast<SysTableEntryBaseOfBase>().ToList();
                        break;
                    case SysTables.UserPrefs:
                        if (InfoPipe.AppLicense.AllowMultipleLanguages)
                        {
                            systemTableData = SystemTables.Users.Get(null);
                        }
                        else
                        {
                            systemTableData = SystemTables.Users.Get(InfoPipe.AppPrefs.DefaultCulture);
                        }
                        // The same users load as above, narrowed to the non-robot entry whose ID
                        // equals the current user's ID. UserInfo is then reloaded by ID.
                        // InfoPipe.User.ID.Value is cast to int, so an ID without a value throws
                        // and ends up in the catch below.
                        oSysTableEntries = ((Users)systemTableData).Entries.Where(x => x.IsRobot == false).Where(ent => (ent.ID == InfoPipe.User.ID)).Cast<SysTableEntryBaseOfBase>().ToList();

                        // Refresh user object
                        UserInfo = AlveNia.SystemTables.User.GetUserById((int)InfoPipe.User.ID.Value);

                        break;
                    case SysTables.Units:
                        systemTableData = SystemTables.Units.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        oSysTableEntries = ((Units)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                        break;
                    case SysTables.Fields:
                        // Fields are read as field groups for the category.
                        // TransformCalcFieldFormula receives oFG by ref and may replace it before
                        // it is stored. The returned entries are therefore FieldGroup objects, not
                        // single fields.
                        FieldGroups oFG = SystemTables.FieldGroups.Get(categoryID, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        // Transform the structure of the calculation-param-bundle for each group
                        TransformCalcFieldFormula(ref oFG, CultureID);
                        systemTableData = oFG;
                        oSysTableEntries = ((FieldGroups)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                        break;

                    case SysTables.Applications:
                        systemTableData = AlveNia.Applications.Get();
                        oSysTableEntries = ((Applications)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                        break;

                    case SysTables.SavedSearches:
                        // Saved searches are read for the current InfoPipe.User only.
                        systemTableData = AlveNia.DasboardTables.SaveSearchs.Get(InfoPipe.User, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        oSysTableEntries = ((AlveNia.DasboardTables.SaveSearchs)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any exception from a loader or cast is handed to
                // Utils.LogWarningAndThrowException with ExceptionUnknownAdminRead as the
                // exception type and the table name as context.
                Utils.LogWarningAndThrowException("SysTableCommonManager - GetSystemTable", "Unexpected error encountered when preparing system-table for update", typeof(ExceptionUnknownAdminRead), "Initializing table " + SystemTableType.ToString(), ex);
            }

            // On success this holds the converted entries; for an unmatched enum value it is the
            // empty list.
            return oSysTableEntries;

        }

        /// <summary>
        /// Reads a system table
        /// </summary>
        /// <param name="IncludeAllLanguages">Determins if texts for all languages will be read, or only the users language</param>
        /// <param name="IncludeInactiveEntries">Determins if inactive records will be filtered out</param>
        /// <param name="UseDisplayOrder">Determins if the records will be sorted according to their display order ot alphabetically</param>
        public List<SysTableEntryBaseOfBase> GetEntityTable(EntityTables EntityTableType, string CultureID, bool IncludeAllLanguages, bool IncludeInactiveEntries, bool UseDisplayOrder = false, long EntityID = -1)
        {
            // Sets EntityTableType rather than SystemTableType, but it overwrites the same shared
            // language, inactive and ordering fields as GetSystemTable.
            this.EntityTableType = EntityTableType;
            this.IncludeAllLanguages = IncludeAllLanguages;
            this.IncludeInactiveEntries = IncludeInactiveEntries;
            this.UseDisplayOrder = UseDisplayOrder;

            List<SysTableEntryBaseOfBase> oEntityTableEntries = new List<SysTableEntryBaseOfBase>();

            try
            {
                switch (EntityTableType)
                {
                    case EntityTables.Entities:

                        // Entities are contract types read through GetWithoutParentContractTypeID
                        // with the caller's options.
                        entityTableData = SystemTables.ContractTypes.GetWithoutParentContractTypeID(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        oEntityTableEntries = ((ContractTypes)entityTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();

                        break;

                    case EntityTables.EntityFields:

                        // Returns the field groups of catalogs. It also loads the same contract
                        // types as the Entities case into contractTypesTableData, and that second
                        // table is not part of the returned list.
                        entityTableData = SystemTables.FieldGroups.GetFieldGroupsOfCatalogs(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        oEntityTableEntries = ((FieldGroups)entityTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
                        contractTypesTableData = SystemTables.ContractTypes.GetWithoutParentContractTypeID(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);

                        break;

                    case EntityTables.EntityRecordParentContractTypes:

                        // EntityID defaults to -1 and is used only in this case.
                        entityTableData = SystemTables.ContractTypes.GetforEntityRecords(EntityID, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        oEntityTableEntries = ((ContractTypes)entityTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();

                        break;

                    // Any other value returns the empty list and leaves entityTableData unchanged.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {

                // Unlike GetSystemTable, the error is wrapped and thrown directly, without going
                // through Utils.
                throw new ExceptionUnknownAdminRead("Initializing table " + EntityTableType.ToString(), ex);
            }

            return oEntityTableEntries;

        }


        /// <summary>
        /// Reads the organization table for the given channel. It stores that InfoPipe in the
        /// instance field the private helpers below read.
        /// </summary>
        public List<SysTableEntryBaseOfBase> GetOrganization(InfoPipe InfoPipe, bool includeAllLanguages)
        {
            SystemTableType = SysTables.Organization;
            this.InfoPipe = InfoPipe;
            // The IncludeAllLanguages field is set to true whatever the argument is. The
            // includeAllLanguages argument is what goes to the Organization constructor.
            IncludeAllLanguages = true;
            IncludeInactiveEntries = false;
            UseDisplayOrder = false;

            // Channel and user are checked before the try, so these security exceptions reach the
            // caller as they are and are not wrapped as read errors.
            if (InfoPipe == null)
            {
                throw new ExceptionSecurityAdminIdentifyChannel("Reading table");
            }
            else
            if (InfoPipe.User == null)
            {
                throw new ExceptionSecurityAdminIdentifyUser("Reading table");
            }

            try
            {
                string cultureID = InfoPipe.CultureIdentifier;
                
                if (IncludeAllLanguages == false)
                {
                    cultureID = null;
                }

                // The Organization object is built from the argument and the culture, kept in
                // systemTableData, and its entries are returned.
                systemTableData = new Organization(includeAllLanguages, cultureID);

                return ((Organization)systemTableData).Entries.Cast<SysTableEntryBaseOfBase>().ToList();
            }
            catch (Exception ex)
            {
                throw new ExceptionUnknownAdminRead("Initializing table - Organization", ex);
            }
        }


        /// <summary>
        /// Runs SaveTable with the shared cascadeDelete flag set and returns its result. The flag
        /// is cleared again whether the save returns or throws, so later SaveTable calls on this
        /// instance run without it.
        /// </summary>
        public int SaveTableCascadeDelete(InfoPipe infoPipe, List<SysTableEntryBaseOfBase> EntriesToSave) 
        {
            cascadeDelete = true;

            try
            {
                int ret = SaveTable(infoPipe, EntriesToSave);
                cascadeDelete = false;
                return ret;
            }
            catch (Exception ex)
            {
                cascadeDelete = false;
                throw ex;
            }
        }

        /// <summary>
        /// If only one language is defined in the list, all entries will be given that language.
        /// Isa user has badly messed up his data, this action will repair some consistency.
        /// </summary>
        private void addLanguagesToNewRecords(List<SysTableEntryBaseOfBase> EntiesToFix)
        {
            // Only entries marked New are changed, and each gets the organization identifier from
            // the application preferences.
            foreach (SysTableEntryBaseOfBase baseEntry in EntiesToFix.Where(ent => ent.New))
            {
                baseEntry.OrganizationIdentifier = InfoPipe.AppPrefs.OrganizationIdentifier;

                SysTableEntryBase entryToFix = baseEntry as SysTableEntryBase;
                // Only SysTableEntryBase entries with exactly one text, and only when more than
                // one language is configured, get copies. Example: with languages en, de and fr
                // and one text keyed en, the de and fr keys are added with the same value, giving
                // three texts. The filter skips the key already present, so that key is never
                // added twice.
                if (entryToFix != null && entryToFix.EntryTexts.Count() == 1 && InfoPipe.Languages.Count() > 1)
                {
                    foreach (KeyValuePair<string, Language> ln in InfoPipe.Languages.Where(ln => ln.Key != entryToFix.EntryTexts.First().Key))
                    {
                        entryToFix.EntryTexts.Add(ln.Key, entryToFix.EntryTexts.First().Value);

                    }
                }

            }
        }

        /// <summary>
        /// Stamps the organization identifier on every entry in the list, new or not.
        /// </summary>
        private void addOrganizationIdentifierToRecords(List<SysTableEntryBaseOfBase> EntriesToFix)
        {
            foreach (SysTableEntryBaseOfBase baseEntry in EntriesToFix)
            {
                baseEntry.OrganizationIdentifier = InfoPipe.AppPrefs.OrganizationIdentifier;

                // A FieldGroup holds its fields in GroupFields.Entries, and each of those fields
                // gets the same identifier as the group.
                if (baseEntry is FieldGroup)
                {
                    FieldGroup FG = (FieldGroup)baseEntry;

                    foreach (Field cf in FG.GroupFields.Entries)
                    {
                        cf.OrganizationIdentifier = InfoPipe.AppPrefs.OrganizationIdentifier;
                    }
                }
            }
        }
        /// <summary>
        /// Single-entry overload, which sets only the entry itself and does not go into the fields
        /// of a FieldGroup.
        /// </summary>
        private void addOrganizationIdentifierToRecords(SysTableEntryBaseOfBase EntryToFix)
        {
            EntryToFix.OrganizationIdentifier = InfoPipe.AppPrefs.OrganizationIdentifier;
        }
    }
}
