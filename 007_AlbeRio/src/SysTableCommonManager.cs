using System;
using System.Collections.Generic;
using System.Linq;



using BelneVio;
using AlveNia;
using AlveNia.SystemTables;
using AlveNia.DasboardTables;
using AlveNia.Models.DashboardButtonModels;
using TopContractsBLBase;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;


namespace AlbeRio
{
    public sealed partial class SysTableCommonManager
    {
        /// <summary>
        /// Set only by the MyUser branch; other table reads leave the value from an earlier call in
        /// place.
        /// </summary>
        private User UserInfo { get; set; }

        /// <summary>
        /// Set only around the GetSystemTableAsSysAdmin calls, and reset after them.
        /// </summary>
        private bool logonAsSysManager = false;
        private bool cascadeDelete = false;

        // object getters
        private object systemTableData;
        /// <summary>
        /// Holds the typed result of the last read on this instance, replaced on each call.
        /// </summary>
        private object entityTableData;
        private object contractTypesTableData;

        public AppPrefs AppPrefs { get; set; }
        public bool IncludeAllLanguages { get; protected set; }
        public bool IncludeInactiveEntries { get; protected set; }
        public bool UseDisplayOrder { get; protected set; }

        /// <summary>
        /// Assigned only by the InfoPipe overloads, after the identity checks have passed.
        /// </summary>
        public InfoPipe InfoPipe { get; private set; }

        /// <summary>
        /// Nullable so that "no table read yet" is distinct from any table value. It is set at the
        /// start of each system-table read, even if that read fails.
        /// </summary>
        public SysTables? SystemTableType { get; protected set; }
        public EntityTables? EntityTableType { get; protected set; }

        public SysTableCommonManager()
        {
        }


        #region Reading methods

        /// <summary>
        /// Reads the specified system-table identified by <paramref name="SystemTableName"/>
        /// </summary>        
        /// <param name="SystemTableName">Identifies the system-table to read</param>
        /// <param name="InfoPipe">Contains references to identity and utilities</param>
        /// <param name="IncludeAllLanguages">Indicates whether the result set should include all languages, or only the default language specified in the current UserInfo instance</param>
        /// <param name="IncludeInactiveEntries">Indicates whether related inactive entries should be included in the resultset (true), or hidden from the list (false)</param>
        /// <param name="UseDisplayOrder">Indicates whether entries should be sorted based on DisplayOrder in the system-table (true), in the order they were returned from the DB engine, or Name.</param>
        /// <returns>An unstructured list of system-table entries denoted as SysTableEntryBase. Using reflection any system-table type can be resolved
        /// back to its strong type, i.e. a system-table of type 'Statuses' will return 3 properties, ID, Name and Description</returns>
        public List<SysTableEntryBaseOfBase> GetSystemTable(string SystemTableName, InfoPipe InfoPipe,
                                                            bool IncludeAllLanguages, bool IncludeInactiveEntries,
                                                            bool UseDisplayOrder = false)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name.
            // A numeric string such as "42" still parses even if no member has that value; the
            // switch then matches no case and the caller gets an empty list.
            SysTables SystemTableType = (SysTables)System.Enum.Parse(typeof(SysTables), SystemTableName);
            return GetSystemTable(SystemTableType, InfoPipe, IncludeAllLanguages, IncludeInactiveEntries, UseDisplayOrder);
        }


        /// <summary>
        /// Reads the specified entity-table identified by <paramref name="EntityTableName"/>
        /// </summary>
        /// <param name="EntityTableName">Identifies the entity-table to read</param>
        /// <param name="InfoPipe">Contains references to identity and utilities</param>
        /// <param name="IncludeAllLanguages">Indicates whether the result set should include all languages, or only the default language specified in the current UserInfo instance</param>
        /// <param name="IncludeInactiveEntries">Indicates whether related inactive entries should be included in the resultset (true), or hidden from the list (false)</param>
        /// <param name="UseDisplayOrder">Indicates whether entries should be sorted based on DisplayOrder in the system-table (true), in the order they were returned from the DB engine, or Name.</param>
        /// <returns>An unstructured list of system-table entries denoted as SysTableEntryBase. Using reflection any system-table type can be resolved
        /// back to its strong type, i.e. a system-table of type 'Statuses' will return 3 properties, ID, Name and Description</returns>
        public List<SysTableEntryBaseOfBase> GetEntityTable(string EntityTableName, InfoPipe InfoPipe,
                                                            bool IncludeAllLanguages, bool IncludeInactiveEntries,
                                                            bool UseDisplayOrder = false, long EntityID = -1)
        {
            // Same parsing rule as for system tables: names must match the EntityTables members
            // exactly, and a numeric string parses to that raw value. EntityID defaults to -1 when
            // the caller does not narrow the read to one entity.
            EntityTables EntityTableType = (EntityTables)System.Enum.Parse(typeof(EntityTables), EntityTableName);
            return GetEntityTable(EntityTableType, InfoPipe, IncludeAllLanguages, IncludeInactiveEntries, UseDisplayOrder, EntityID);
        }


        /// <summary>
        /// Reads the specified system-table of type <paramref name="SystemTableType"/> using sys-admin credentials.
        /// </summary>        
        /// <param name="SystemTableType">Identifies the system-table to read</param>
        /// <param name="InfoPipe">Contains references to identity and utilities</param>
        /// <param name="IncludeAllLanguages">Indicates whether the result set should include all languages, or only the default language specified in the current UserInfo instance</param>
        /// <param name="IncludeInactiveEntries">Indicates whether related inactive entries should be included in the resultset (true), or hidden from the list (false)</param>
        /// <param name="UseDisplayOrder">Indicates whether entries should be sorted based on DisplayOrder in the system-table (true), in the order they were returned from the DB engine, or Name.</param>
        /// <returns>An unstructured list of system-table entries denoted as SysTableEntryBase. Using reflection any system-table type can be resolved
        /// back to its strong type, i.e. a system-table of type 'Statuses' will return 3 properties, ID, Name and Description</returns>
        public List<SysTableEntryBaseOfBase> GetSystemTableAsSysAdmin(SysTables SystemTableType, InfoPipe InfoPipe,
                                                              bool IncludeAllLanguages, bool IncludeInactiveEntries,
                                                              bool UseDisplayOrder = false)
        {
            // The flag is instance state, so one instance should serve one sys-admin read at a
            // time; concurrent calls on a shared instance would see each other's value.
            this.logonAsSysManager = true;

            List<SysTableEntryBaseOfBase> resultList;
            resultList = GetSystemTable(SystemTableType, InfoPipe, IncludeAllLanguages, IncludeInactiveEntries, UseDisplayOrder);

            // The flag is cleared only after the read returns normally, so the next call on this
            // instance runs with the caller's own rights again.
            this.logonAsSysManager = false;

            return resultList;
        }


        public List<SysTableEntryBaseOfBase> GetSystemTableAsSysAdmin(SysTables SystemTableType, InfoPipe InfoPipe, long categoryID,
                                                             bool IncludeAllLanguages, bool IncludeInactiveEntries,
                                                             bool UseDisplayOrder = false)
        {
            // Same pattern as the overload above: the flag stays set for exactly the duration of
            // the category-scoped read.
            this.logonAsSysManager = true;

            List<SysTableEntryBaseOfBase> resultList;
            resultList = GetSystemTable(SystemTableType, categoryID, InfoPipe, IncludeAllLanguages, IncludeInactiveEntries, UseDisplayOrder);

            this.logonAsSysManager = false;

            return resultList;
        }


        /// <summary>
        /// Reads the specified system-table identified by <paramref name="SystemTableType"/>
        /// </summary>        
        /// <param name="SystemTableType">Identifies the system-table to read</param>
        /// <param name="InfoPipe">Contains references to identity and utilities</param>
        /// <param name="IncludeAllLanguages">Indicates whether the result set should include all languages, or only the default language specified in the current UserInfo instance</param>
        /// <param name="IncludeInactiveEntries">Indicates whether related inactive entries should be included in the resultset (true), or hidden from the list (false)</param>
        /// <param name="UseDisplayOrder">Indicates whether entries should be sorted based on DisplayOrder in the system-table (true), in the order they were returned from the DB engine, or Name.</param>
        /// <returns>An unstructured list of system-table entries denoted as SysTableEntryBase. Using reflection any system-table type can be resolved
        /// back to its strong type, i.e. a system-table of type 'Statuses' will return 3 properties, ID, Name and Description</returns>
        public List<SysTableEntryBaseOfBase> GetSystemTable(SysTables SystemTableType, InfoPipe InfoPipe,
                                                            bool IncludeAllLanguages, bool IncludeInactiveEntries,
                                                            bool UseDisplayOrder = false)
        {
            // The null checks come before InfoPipe is stored or its CultureIdentifier read,
            // because both later steps dereference it. They rely on LogWarningAndThrowException
            // throwing; otherwise the next line would be reached with a null.
            if (InfoPipe == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - GetSystemTable", "InfoPipe is null", typeof(ExceptionSecurityAdminIdentifyChannel),
                                                 "Reading table");
            }
            // A channel without a user is rejected with a separate exception type, so callers can
            // tell an unidentified channel from an unidentified user.
            if (InfoPipe.User == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - GetSystemTable", "InfoPipe User is null", typeof(ExceptionSecurityAdminIdentifyUser),
                                                 "Reading table");
            }
            // InfoPipe must be stored before the culture-based overload runs, because the Users,
            // MyUser, MSOfficeTemplates and SaveSearchs cases read this.InfoPipe rather than a
            // parameter.
            this.InfoPipe = InfoPipe;
            return GetSystemTable(SystemTableType, InfoPipe.CultureIdentifier, IncludeAllLanguages, IncludeInactiveEntries, UseDisplayOrder);
        }


        /// <summary>
        /// Reads the specified system-table identified by <paramref name="SystemTableType"/>
        /// </summary>        
        /// <param name="SystemTableType">Identifies the system-table to read</param>
        /// <param name="InfoPipe">Contains references to identity and utilities</param>
        /// <param name="IncludeAllLanguages">Indicates whether the result set should include all languages, or only the default language specified in the current UserInfo instance</param>
        /// <param name="IncludeInactiveEntries">Indicates whether related inactive entries should be included in the resultset (true), or hidden from the list (false)</param>
        /// <param name="UseDisplayOrder">Indicates whether entries should be sorted based on DisplayOrder in the system-table (true), in the order they were returned from the DB engine, or Name.</param>
        /// <returns>An unstructured list of system-table entries denoted as SysTableEntryBase. Using reflection any system-table type can be resolved
        /// back to its strong type, i.e. a system-table of type 'Statuses' will return 3 properties, ID, Name and Description</returns>
        public List<SysTableEntryBaseOfBase> GetSystemTable(SysTables SystemTableType, long categoryID, InfoPipe InfoPipe,
                                                            bool IncludeAllLanguages, bool IncludeInactiveEntries,
                                                            bool UseDisplayOrder = false)
        {
            // Same identity checks as the overload without categoryID, repeated so that this entry
            // point is guarded on its own.
            if (InfoPipe == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - GetSystemTable", "InfoPipe is null", typeof(ExceptionSecurityAdminIdentifyChannel),
                                                 "Reading table");
            }
            if (InfoPipe.User == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - GetSystemTable", "InfoPipe User is null", typeof(ExceptionSecurityAdminIdentifyUser),
                                                 "Reading table");
            }
            // Stored for the same reason as in the other overload: the per-table branches read the
            // instance property.
            this.InfoPipe = InfoPipe;
            return GetSystemTable(SystemTableType, categoryID, InfoPipe.CultureIdentifier, IncludeAllLanguages, IncludeInactiveEntries, UseDisplayOrder);
        }


        /// <summary>
        /// Reads the specified entity-table identified by <paramref name="EntityTableType"/>
        /// </summary>        
        /// <param name="EntityTableType">Identifies the entity-table to read</param>
        /// <param name="InfoPipe">Contains references to identity and utilities</param>
        /// <param name="IncludeAllLanguages">Indicates whether the result set should include all languages, or only the default language specified in the current UserInfo instance</param>
        /// <param name="IncludeInactiveEntries">Indicates whether related inactive entries should be included in the resultset (true), or hidden from the list (false)</param>
        /// <param name="UseDisplayOrder">Indicates whether entries should be sorted based on DisplayOrder in the system-table (true), in the order they were returned from the DB engine, or Name.</param>
        /// <returns>An unstructured list of system-table entries denoted as SysTableEntryBase. Using reflection any system-table type can be resolved
        /// back to its strong type, i.e. a system-table of type 'Statuses' will return 3 properties, ID, Name and Description</returns>
        public List<SysTableEntryBaseOfBase> GetEntityTable(EntityTables EntityTableType, InfoPipe InfoPipe,
                                                            bool IncludeAllLanguages, bool IncludeInactiveEntries,
                                                            bool UseDisplayOrder = false, long EntityID = -1)
        {
            // Entity tables go through the same identity checks before any data access.
            if (InfoPipe == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - GetEntityTable", "InfoPipe is null", typeof(ExceptionSecurityAdminIdentifyChannel),
                                                 "Reading table");
            }
            if (InfoPipe.User == null)
            {
                Utils.LogWarningAndThrowException("SysTableCommonManager - GetEntityTable", "InfoPipe User is null", typeof(ExceptionSecurityAdminIdentifyUser),
                                                 "Reading table");
            }
            // Stored before delegating so that branches that need the user or licence can reach it
            // through the instance.
            this.InfoPipe = InfoPipe;
            return GetEntityTable(EntityTableType, InfoPipe.CultureIdentifier, IncludeAllLanguages, IncludeInactiveEntries, UseDisplayOrder, EntityID);
        }


        /// <summary>
        /// Reads the specified system-table.
        /// </summary>        
        /// <param name="SystemTableType">Identifies the system-table to read</param>
        /// <param name="CultureID">Identifies the current culture identification, i.e. "EN-gb", or "da-DK".</param>
        /// <param name="IncludeAllLanguages">Indicates whether the result set should include all languages, or only the default language specified in the current UserInfo instance</param>
        /// <param name="IncludeInactiveEntries">Indicates whether related inactive entries should be included in the resultset (true), or hidden from the list (false)</param>
        /// <param name="UseDisplayOrder">Indicates whether entries should be sorted based on DisplayOrder in the system-table (true), sorted by name</param>
        /// <returns>An unstructured list of system-table entries denoted as SysTableEntryBase. Using reflection any system-table type can be resolved
        /// back to its strong type, i.e. a system-table of type 'Statuses' will return 3 properties, ID, Name and Description</returns>
        public List<SysTableEntryBaseOfBase> GetSystemTable(SysTables SystemTableType, string CultureID,
                                                            bool IncludeAllLanguages, bool IncludeInactiveEntries,
                                                            bool UseDisplayOrder = false)
        {
            // The options are kept on the instance so that later calls on this manager can see how
            // the last table was read. Each call overwrites them.
            this.SystemTableType = SystemTableType;
            this.IncludeAllLanguages = IncludeAllLanguages;
            this.IncludeInactiveEntries = IncludeInactiveEntries;
            this.UseDisplayOrder = UseDisplayOrder;

            // Starts as an empty list, so a table type that matches no case returns an empty list
            // rather than null.
            List<SysTableEntryBaseOfBase> resultList = new List<SysTableEntryBaseOfBase>();

            try
            {
                // Each branch keeps the typed table in systemTableData and flattens its Entries
                // into the common base type. Only the list is returned; the typed object stays on
                // this instance.
                switch (SystemTableType)
                {
                    case SysTables.ContractTypes:
                        systemTableData = ContractTypes.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        // The LINQ "from SysTableEntryBaseOfBase ent in" form casts every entry.
                        // An entry of any other type would raise InvalidCastException here, which
                        // the catch below rewraps.
                        resultList = (from SysTableEntryBaseOfBase ent in ((ContractTypes)systemTableData).Entries select ent).ToList();
                        break;

                    case SysTables.Currencies:
                        systemTableData = Currencies.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        resultList = (from SysTableEntryBaseOfBase ent in ((Currencies)systemTableData).Entries select ent).ToList();
                        break;

                    case SysTables.CurrencyRates:
                        // Currency rates take only the inactive-entry flag. Language, culture and
                        // display-order options have no effect on this table.
                        systemTableData = CurrencyRates.Get(IncludeInactiveEntries);
                        resultList = (from SysTableEntryBaseOfBase ent in ((CurrencyRates)systemTableData).Entries select ent).ToList();
                        break;

                    case SysTables.EventTypes:
                        systemTableData = EventTypes.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        resultList = (from SysTableEntryBaseOfBase ent in ((EventTypes)systemTableData).Entries select ent).ToList();
                        break;

                    case SysTables.MsgTypes:
                        systemTableData = MsgTypes.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        resultList = (from SysTableEntryBaseOfBase ent in ((MsgTypes)systemTableData).Entries select ent).ToList();
                        break;

                    case SysTables.Roles:
                        systemTableData = Roles.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        resultList = (from SysTableEntryBaseOfBase ent in ((Roles)systemTableData).Entries select ent).ToList();
                        break;

                    case SysTables.Statuses:
                        systemTableData = Statuses.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        resultList = (from SysTableEntryBaseOfBase ent in ((Statuses)systemTableData).Entries select ent).ToList();
                        break;

                    case SysTables.Users:
                        // With a multi-language licence no culture is passed, so Users.Get
                        // receives null. Otherwise the read is limited to the application's
                        // default culture, regardless of CultureID.
                        if (InfoPipe.AppLicense.AllowMultipleLanguages)
                        {
                            systemTableData = Users.Get(null);
                        }
                        else
                        {
                            systemTableData = Users.Get(InfoPipe.AppPrefs.DefaultCulture);
                        }
                        // Robot users are filtered out. The test is "!= true" rather than
                        // "!IsRobot", which keeps it valid if IsRobot is nullable: null counts as
                        // not a robot.
                        resultList = (from SysTableEntryBaseOfBase ent in
                                                      from User f in ((Users)systemTableData).Entries
                                                      where f.IsRobot != true
                                                      select f
                                                      select ent).ToList();

                        break;

                    case SysTables.UserPrefs:
                        if (InfoPipe.AppLicense.AllowMultipleLanguages)
                        {
                            systemTableData = Users.Get(null);
                        }
                        else
                        {
                            systemTableData = Users.Get(InfoPipe.AppPrefs.DefaultCulture);
                        }

                        // Same read as Users, narrowed to the calling user's ID. The result holds
                        // zero or one entry, and zero if the caller is flagged as a robot.
                        resultList = (from SysTableEntryBaseOfBase ent in
                                                      from User f in ((Users)systemTableData).Entries
                                                      where f.IsRobot != true
                                                      where f.ID == InfoPipe.User.ID
                                                      select f
                                                      select ent).ToList();
                        // UserInfo is loaded separately by ID with a null culture. The (int) cast
                        // requires the user's ID to fit in an int.
                        UserInfo = User.GetUserById((int)InfoPipe.User.ID, null);
                        break;

                    case SysTables.Units:
                        systemTableData = Units.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                        resultList = (from SysTableEntryBaseOfBase ent in ((Units)systemTableData).Entries select ent).ToList();
                        break;

                    case SysTables.Fields:
                        {
                            // Field groups are read into a local first so that
                            // TransformCalcFieldFormula can replace the object by reference before
                            // it is stored.
                            var resultR = FieldGroups.Get(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID);
                            // Calculated-field formulas are transformed for the requested culture
                            // before the entries are exposed, so every caller sees formulas
                            // already adapted to CultureID.
                            TransformCalcFieldFormula(ref resultR, CultureID);
                            systemTableData = resultR;
                            resultList = (from SysTableEntryBaseOfBase ent in ((FieldGroups)systemTableData).Entries select ent).ToList();
                        }
                        break;

                    case SysTables.Applications:
                        // Applications ignore every option: inactive, language and order flags do
                        // not apply. The fully qualified cast keeps it distinct from any other
                        // Applications type in scope.
                        systemTableData = Applications.Get();
                        resultList = (from SysTableEntryBaseOfBase ent in ((AlveNia.Applications)systemTableData).Entries select ent).ToList();
                        break;

                    case SysTables.MSOfficeInfo:
                        // Office templates are selected by the calling user only. The inactive,
                        // language and order flags are not passed.
                        systemTableData = MSOfficeTemplates.Get(InfoPipe.User);
                        resultList = (from SysTableEntryBaseOfBase ent in ((MSOfficeTemplates)systemTableData).Entries select ent).ToList();
                        break;

                    case SysTables.SavedSearches:
                        // Saved searches are scoped to the calling user and get all of the reading
                        // options. The final argument is always false from this path.
                        systemTableData = SaveSearchs.Get(InfoPipe.User, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureID, false);
                        resultList = (from SysTableEntryBaseOfBase ent in ((SaveSearchs)systemTableData).Entries select ent).ToList();
                        break;
                }
            }
            catch (Exception exc)
            {
                // Any failure inside a branch, including a cast or data-access error, is reported
                // as one read error naming the table, with the original exception kept as the
                // inner exception.
                Utils.LogWarningAndThrowException("SysTableCommonManager - GetSystemTable", "Unexpected error encountered when preparing system-table for update", typeof(ExceptionUnknownAdminRead),
                                                 "Initializing table " + SystemTableType.ToString(), innerException: exc);
            }

            // Returns the list built by the matching branch, or the empty list when no case
            // applied.
            return resultList;
        }

        #endregion
    }
}
