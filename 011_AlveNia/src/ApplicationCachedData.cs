/*
 * Caches, for the whole process, the field-group structure of contract types and catalogs, the
 * system languages, saved searches and Word template entries read from a Templates.xml file.
 * initData builds the entries in dependency order: languages, then the display-order flag, then
 * per-language item and catalog group lists, then the visible-to-all subset, the per-type maps,
 * catalog default fields, the Temp wrappers and templates. Saved searches load only on first read.
 * ClearCachedData nulls every entry and the context, and each Update*CacheTicks method clears,
 * rebuilds and then stamps the tick counters that GetCacheTimeFlags hands out. The lookup methods
 * search item groups before catalog groups and turn any exception into a not-found result.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;
using Newtonsoft.Json;
using BelneVio.Configuration;
using BelneVio.Diagnostics;
using CyleFen;
using TopContractsStorage;
using System.IO;
using System.Xml;

namespace AlveNia
{
    /// <summary>
    /// Process-wide lazy cache of contract and catalog structure. The static constructor fills
    /// every entry; later property reads rebuild only the entries that ClearCachedData has set back
    /// to null, recreating the context first. One lock keeps reads and rebuilds apart.
    /// </summary>
    public static class ApplicationCachedData
    {
        /// <summary>
        /// Groups with ContractTypeVisibility 1, keyed by trimmed language, in item-list order. A
        /// language in which no such group exists gets no key at all, so callers must test for a
        /// key before reading it.
        /// </summary>
        public static Dictionary<string, List<FieldGroup>> FieldGroupsMappedToAllItemTypes
        {
            get
            {
                // The init methods call these getters while a rebuild already holds cacheLock. C#
                // lock is re-entrant on the same thread, so those nested reads do not block.
                lock (cacheLock)
                {
                    // The item lists are ensured first because initFieldGroupsVisibleToAll only
                    // filters them and would throw on a null dictionary. It has no null guard of
                    // its own, so it runs only inside this check.
                    if (_efFieldGroupsVisibleToAll == null)
                    {
                        initContext();
                        if (_itemsFieldGroupsByLang == null)
                            initFieldGroupsOfItems();
                        initFieldGroupsVisibleToAll();
                    }
                    return _efFieldGroupsVisibleToAll;
                }
            }
        }

        // SYSTEM languages
        public static List<string> SysLanguages
        {
            get
            {
                lock (cacheLock)
                {
                    // The CultureId list drives every per-language loop. After a clear, the next
                    // rebuild of a per-language entry rereads the language set through this
                    // getter.
                    if (_sysLanguages == null)
                    {
                        Logger.WriteGeneralVerbose("ApplicationCachedData - FieldGroupsOfItems prop", "Initializing system languages");
                        initContext();
                        initSysLanguages();
                    }
                    return _sysLanguages;
                }
            }
        }

        // store/extract structure of field groups (as they are definded inside database)
        //  - sorted in the same order as they are read from DTB
        public static Dictionary<string, List<FieldGroup>> FieldGroupsOfItems
        {
            get
            {
                lock (cacheLock)
                {
                    // This path does not rerun initGroupsDispOrderUsage. After a bare
                    // ClearCachedData, the lists are therefore sorted with UseGroupsDisplayOrder
                    // still false, which means by localized name, until initData runs.
                    if (_itemsFieldGroupsByLang == null)
                    {
                        Logger.WriteGeneralVerbose("ApplicationCachedData - FieldGroupsOfItems prop", "Initializing field groups of Items");
                        initContext();
                        initFieldGroupsOfItems();
                    }
                    return _itemsFieldGroupsByLang;
                }
            }
        }

        // store/extract catalogs
        //  - sorted in the same order as they are read from DTB
        public static Dictionary<string, List<FieldGroup>> FieldGroupsOfCatalogs
        {
            get
            {
                lock (cacheLock)
                {
                    // Same pattern as the item lists, but filled from groups mapped to a catalog
                    // type.
                    if (_catalogsFieldGroupsByLang == null)
                    {
                        Logger.WriteGeneralVerbose("ApplicationCachedData - FieldGroupsOfCatalogs prop", "Initializing field groups of catalogs");
                        initContext();
                        initFieldGroupsOfCatalogs();
                    }
                    return _catalogsFieldGroupsByLang;
                }
            }
        }

        // store/extract field gropus mapped with contract type they are assigend to
        public static List<ContractTypeFieldGroupsMap> ContractTypeFieldGroupsMap
        {
            get
            {
                lock (cacheLock)
                {
                    // initContractTypeFieldGroupsMap reads FieldGroupsMappedToAllItemTypes and
                    // FieldGroupsOfItems through their getters, so either entry is rebuilt on the
                    // way if it was cleared.
                    if (_contractTypeFieldGroupsMAP == null)
                    {
                        Logger.WriteGeneralVerbose("ApplicationCachedData - ContractTypeFieldGroupsMap prop", "Initializing contract type field groups maps");
                        initContext();
                        initContractTypeFieldGroupsMap();
                    }
                    return _contractTypeFieldGroupsMAP;
                }
            }
        }

        // store/extract field gropus mapped with catalog they are assigend to
        public static List<ContractTypeFieldGroupsMap> CatalogFieldGroupsMap
        {
            get
            {
                lock (cacheLock)
                {
                    // Draws only on FieldGroupsOfCatalogs, which its getter reloads if it was
                    // cleared.
                    if (_catalogFieldGroupsMAP == null)
                    {
                        Logger.WriteGeneralVerbose("ApplicationCachedData - ContractTypeFieldGroupsMap prop", "Initializing contract type field groups maps");
                        initContext();
                        initCatalogFieldGroupsMap();
                    }
                    return _catalogFieldGroupsMAP;
                }
            }
        }

        // store/extract catalog fields which are copied to contract
        public static Dictionary<long, CatalogFieldsToCopyInContract> CatalogFieldToCreateDefault
        {
            get
            {
                lock (cacheLock)
                {
                    // Keyed by catalog ContractTypeID. A catalog with no default rows still gets
                    // an entry, with an empty Fields list.
                    if (_catalogFieldsToCreateDefault == null)
                    {
                        Logger.WriteGeneralVerbose("ApplicationCachedData - ContractTypeFieldGroupsMap prop", "Initializing contract type field groups maps");
                        initContext();
                        initCatalogFieldsToCreateDefault();
                    }
                    return _catalogFieldsToCreateDefault;
                }
            }
        }

        /// <summary>
        /// Returned without taking cacheLock. initGroupsDispOrderUsage sets the flag and
        /// ClearCachedData resets it to false.
        /// </summary>
        public static bool UseGroupsDisplayOrder
        {
            get { return _useGroupsDisplayOrder; }
        }

        // store/extract structure of field groups (as they are definded inside database)
        //  - sorted in the same order as they are read from DTB
        public static Dictionary<string, List<ContractFieldGroupCache>> FieldGroupsOfItemsTemp
        {
            get
            {
                lock (cacheLock)
                {
                    // No initContext here: the wrappers are built from FieldGroupsOfItems and
                    // SysLanguages, whose getters open the context if they need the database.
                    if (_itemsFieldGroupsCache == null)
                    {
                        Logger.WriteGeneralVerbose("ApplicationCachedData - FieldGroupsOfItems prop", "Initializing contract field groups of items");
                        initFieldGroupsOfItemsTemp();
                    }
                    return _itemsFieldGroupsCache;
                }
            }
        }

        // store/extract catalogs
        //  - sorted in the same order as they are read from DTB
        public static Dictionary<string, List<ContractFieldGroupCache>> FieldGroupsOfCatalogsTemp
        {
            get
            {
                lock (cacheLock)
                {
                    // Catalog counterpart, built through FieldGroupsOfCatalogs in the same way.
                    if (_catalogsFieldGroupsCache == null)
                    {
                        Logger.WriteGeneralVerbose("ApplicationCachedData - FieldGroupsOfCatalogs prop", "Initializing field groups of catalogs");
                        initFieldGroupsOfCatalogsTemp();
                    }
                    return _catalogsFieldGroupsCache;
                }
            }
        }

        /// <summary>
        /// Not part of initData, so saved searches are read from the database on the first access
        /// after startup and again on the first access after each clear.
        /// </summary>
        public static List<SavedSearchesCache> SavedSearches
        {
            get
            {
                lock (cacheLock)
                {
                    if (_savedSearchesCache == null)
                    {
                        Logger.WriteGeneralVerbose("ApplicationCachedData - FieldGroupsOfItems prop", "Initializing saved searched");
                        initContext();
                        initSavedSearchesCache();
                    }
                    return _savedSearchesCache;
                }
            }
        }

        /// <summary>
        /// Built from the templates directory rather than the database, so its getter skips
        /// initContext. A failed or empty load still leaves a non-null list, which is not retried
        /// until the next clear.
        /// </summary>
        public static List<WordTemplates> WordDocTemplatesName
        {
            get
            {
                lock (cacheLock)
                {
                    if (_wordDocTemplatesName == null)
                    {
                        Logger.WriteGeneralVerbose("ApplicationCachedData - WordDocTemplatesName prop", "Initializing list of Word document templates");
                        initWordDocTemplatesCache();
                    }
                    return _wordDocTemplatesName;
                }
            }
        }

        // cache time ticks
        public static long CacheContractsStructureTicks; // contracts structure
        /// <summary>
        /// Written by every Set*CacheTicks method and by UpdateContractDisplayCacheTicks.
        /// </summary>
        public static long CacheContractDisplayTicks; // contract display
        /// <summary>
        /// Written by SetCatalogCacheTicks and SetAllCacheTicks; GetCacheTimeFlags exposes it as
        /// CacheCatalogStructureTicks.
        /// </summary>
        public static long CacheCatalogsStructureTicks; // catalog structure

        // private variables for internal use
        private static TopContractsV01Entities context;
        // Held while an entry is read, built or cleared, and through a clear and rebuild, so that
        // concurrent requests neither build an entry twice nor see one half built.
        private static readonly object cacheLock = new object();
        /// <summary>
        /// Starts false and becomes true only when initGroupsDispOrderUsage finds no group with a
        /// null DisplayOrder. While it is false, groups sort by localized short name.
        /// </summary>
        private static bool _useGroupsDisplayOrder = false;
        // system
        private static List<string> _sysLanguages = null;
        // items
        private static Dictionary<string, List<FieldGroup>> _itemsFieldGroupsByLang = null;
        // catalogs
        private static Dictionary<string, List<FieldGroup>> _catalogsFieldGroupsByLang = null;
        // maps of contracts and fields
        private static Dictionary<string, List<FieldGroup>> _efFieldGroupsVisibleToAll = null;
        /// <summary>
        /// One entry per contract type that has a parent type, each holding one group list per
        /// language; built by initContractTypeFieldGroupsMap.
        /// </summary>
        private static List<ContractTypeFieldGroupsMap> _contractTypeFieldGroupsMAP = null;
        /// <summary>
        /// Same shape for catalog types, but without the visible-to-all groups.
        /// </summary>
        private static List<ContractTypeFieldGroupsMap> _catalogFieldGroupsMAP = null;
        // items caching - for stable field externalIds
        private static Dictionary<string, List<ContractFieldGroupCache>> _itemsFieldGroupsCache = null;
        // catalogs caching - for stable field externalIds
        private static Dictionary<string, List<ContractFieldGroupCache>> _catalogsFieldGroupsCache = null;
        // fields which are to be copy to contract
        private static Dictionary<long, CatalogFieldsToCopyInContract> _catalogFieldsToCreateDefault = null;
        // saved searches
        private static List<SavedSearchesCache> _savedSearchesCache = null;
        // word templates
        private static List<WordTemplates> _wordDocTemplatesName = null;


        /// <summary>
        /// Runs before the first use of any member. It loads every entry except saved searches and
        /// stamps all three tick counters with one current UTC tick value. If it throws, every
        /// later access to the class raises TypeInitializationException.
        /// </summary>
        static ApplicationCachedData()
        {
            Logger.WriteGeneralVerbose("ApplicationCachedData class - CTOR", "Initializing application cache");
            initData();
            SetAllCacheTicks();
        }

        /// <summary>
        /// Reads the Temp caches through their properties, which reload them after a clear. Item
        /// groups are searched before catalog groups.
        /// </summary>
        public static bool CheckFieldGroupExistance(string ExternalId)
        {
            // The Temp getters hold cacheLock only while they return the dictionary; the search
            // then runs on the returned object.
            bool result = false;
            try
            {
                // Every language's list is flattened, so a group counts if its ExternalID appears
                // under any language.
                result = (from fgs in FieldGroupsOfItemsTemp.SelectMany(x => x.Value) where fgs.ExternalID == ExternalId select fgs).Any();
                if (!result)
                {
                    result = (from fgs in FieldGroupsOfCatalogsTemp.SelectMany(x => x.Value) where fgs.ExternalID == ExternalId select fgs).Any();
                }
            }
            catch (Exception cheExc) { }

            // Any exception during either search is dropped and result stays false, so a failure
            // reads as not found.
            return result;
        }

        /// <summary>
        /// Reads the backing fields rather than the Temp properties, so nothing is reloaded. If
        /// ClearCachedData ran with no rebuild, the field is null and SelectMany throws
        /// ArgumentNullException. The catch swallows it and 0 is returned.
        /// </summary>
        public static long GetFieldGroupIDByExternalID(string ExternalId)
        {
            lock (cacheLock)
            {
                ContractFieldGroupCache fGroupOA;
                long result = 0;
                try
                {
                    // Each group appears once per language, so several entries can match;
                    // FirstOrDefault keeps the first one in enumeration order.
                    fGroupOA = (from fgs in _itemsFieldGroupsCache.SelectMany(x => x.Value) where fgs.ExternalID == ExternalId select fgs).FirstOrDefault();
                    if (fGroupOA != null)
                    {
                        result = fGroupOA.EntryId;
                    }
                    // 0 doubles as not found. Catalogs are therefore searched when no item group
                    // matched, and also when the matched item group has EntryId 0.
                    if (result == 0)
                    {
                        fGroupOA = (from fgs in _catalogsFieldGroupsCache.SelectMany(x => x.Value) where fgs.ExternalID == ExternalId select fgs).FirstOrDefault();
                        if (fGroupOA != null)
                        {
                            result = fGroupOA.EntryId;
                        }
                    }
                }
                catch (Exception cheExc) { }

                return result;
            }
        }

        /// <summary>
        /// Mirror of GetFieldGroupIDByExternalID: item groups first, then catalog groups. It
        /// returns null when neither matches, or when a cache field is null and the search throws.
        /// </summary>
        public static string GetFieldGroupExternalID(long FieldGroupID)
        {
            lock (cacheLock)
            {
                ContractFieldGroupCache fGroupOA;

                try
                {
                    fGroupOA = (from fgs in _itemsFieldGroupsCache.SelectMany(x => x.Value) where fgs.EntryId == FieldGroupID select fgs).FirstOrDefault();
                    if (fGroupOA == null)
                    {
                        fGroupOA = (from fgs in _catalogsFieldGroupsCache.SelectMany(x => x.Value) where fgs.EntryId == FieldGroupID select fgs).FirstOrDefault();
                    }
                    if (fGroupOA != null)
                    {
                        return fGroupOA.ExternalID;
                    }
                }
                catch (Exception cheExc) { }

                return null;
            }
        }

        /// <summary>
        /// Searches the fields of every group in every language. The result is true as soon as
        /// either cache holds a field with this ExternalID; catalogs are searched only after items
        /// gave false.
        /// </summary>
        public static bool CheckFieldExistance(string ExternalId)
        {
            lock (cacheLock)
            {
                bool result = false;
                try
                {
                    result = (from fgs in _itemsFieldGroupsCache.SelectMany(x => x.Value).SelectMany(y => y.FieldsCache) where fgs.ExternalID == ExternalId select fgs).Any();
                    if (!result)
                    {
                        result = (from fgs in _catalogsFieldGroupsCache.SelectMany(x => x.Value).SelectMany(y => y.FieldsCache) where fgs.ExternalID == ExternalId select fgs).Any();
                    }
                }
                catch (Exception cheExc) { }

                return result;
            }
        }

        /// <summary>
        /// Same two-stage search, matching field EntryId instead of ExternalID.
        /// </summary>
        public static bool CheckFieldExistance(long FieldId)
        {
            lock (cacheLock)
            {
                bool result = false;
                try
                {
                    result = (from fgs in _itemsFieldGroupsCache.SelectMany(x => x.Value).SelectMany(y => y.FieldsCache) where fgs.EntryId == FieldId select fgs).Any();
                    if (!result)
                    {
                        result = (from fgs in _catalogsFieldGroupsCache.SelectMany(x => x.Value).SelectMany(y => y.FieldsCache) where fgs.EntryId == FieldId select fgs).Any();
                    }
                }
                catch (Exception cheExc) { }

                return result;
            }
        }

        /// <summary>
        /// Restricts the field search to groups whose ExternalID matches, so the same field in
        /// another group does not count. For example, with field F only in group A, (A, F) is true
        /// and (B, F) is false. With no matching group the result is false.
        /// </summary>
        public static bool CheckFieldExistanceInGroup(string FieldGroupExternalId, string FieldExternalId)
        {
            lock (cacheLock)
            {
                bool result = false;
                try
                {
                    result = (from fgs in _itemsFieldGroupsCache.SelectMany(x => x.Value.Where(q => q.ExternalID == FieldGroupExternalId)).SelectMany(y => y.FieldsCache) where fgs.ExternalID == FieldExternalId select fgs).Any();
                    if (!result)
                    {
                        result = (from fgs in _catalogsFieldGroupsCache.SelectMany(x => x.Value.Where(q => q.ExternalID == FieldGroupExternalId)).SelectMany(y => y.FieldsCache) where fgs.ExternalID == FieldExternalId select fgs).Any();
                    }
                }
                catch (Exception cheExc) { }

                return result;
            }
        }

        /// <summary>
        /// Id-based counterpart of the overload above, matching group EntryId and then field
        /// EntryId.
        /// </summary>
        public static bool CheckFieldExistanceInGroup(long FieldGroupId, long FieldId)
        {
            lock (cacheLock)
            {
                bool result = false;
                try
                {
                    result = (from fgs in _itemsFieldGroupsCache.SelectMany(x => x.Value.Where(q => q.EntryId == FieldGroupId)).SelectMany(y => y.FieldsCache) where fgs.EntryId == FieldId select fgs).Any();
                    if (!result)
                    {
                        result = (from fgs in _catalogsFieldGroupsCache.SelectMany(x => x.Value.Where(q => q.EntryId == FieldGroupId)).SelectMany(y => y.FieldsCache) where fgs.EntryId == FieldId select fgs).Any();
                    }
                }
                catch (Exception cheExc) { }

                return result;
            }
        }

        /// <summary>
        /// Keeps an existing context; a new one is made only while the field is null, which
        /// ClearCachedData arranges. A TopContractsV01Entities argument is adopted as is. Anything
        /// else, including the default null passed by every call in this class, goes through
        /// AlveNia.Utilities.getTestEnvName to build the constructor argument.
        /// </summary>
        private static void initContext(object contextOrConnectionString = null)
        {
            if (context == null)
            {
                context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(AlveNia.Utilities.getTestEnvName(contextOrConnectionString));
            }
        }

        /// <summary>
        /// Order matters. Languages come first because every per-language loop reads them, and the
        /// display-order flag must be set before any sort. Item lists must exist before the
        /// visible-to-all subset and the contract-type map, and the Temp wrappers copy the finished
        /// lists. Each step skips work when its entry is already non-null, except
        /// initFieldGroupsVisibleToAll and initGroupsDispOrderUsage, which always recompute.
        /// </summary>
        public static void initData()
        {
            lock (cacheLock)
            {
                initContext();
                initSysLanguages();
                initGroupsDispOrderUsage();
                initFieldGroupsOfItems();
                initFieldGroupsOfCatalogs();
                initFieldGroupsVisibleToAll();
                initContractTypeFieldGroupsMap();
                initCatalogFieldGroupsMap();
                initCatalogFieldsToCreateDefault();
                initFieldGroupsOfItemsTemp();
                initFieldGroupsOfCatalogsTemp();
                initWordDocTemplatesCache();
            }
        }

        /// <summary>
        /// Same clear-and-rebuild as the Update methods below, but it leaves all three tick
        /// counters unchanged.
        /// </summary>
        public static void reInitCacheData()
        {
            lock (cacheLock)
            {
                ClearCachedData();
                initData();
            }
        }

        /// <summary>
        /// After the rebuild, stamps the contract-structure and display counters with the current
        /// UTC ticks; the catalog counter keeps its value.
        /// </summary>
        public static void UpdateContractStructureCacheTicks()
        {
            lock (cacheLock)
            {
                ClearCachedData();
                initData();

                SetContractCacheTicks();
            }
        }

        /// <summary>
        /// Every entry is rebuilt, but only the display counter moves, set directly to the current
        /// UTC ticks. Both structure counters keep their values.
        /// </summary>
        public static void UpdateContractDisplayCacheTicks()
        {
            lock (cacheLock)
            {
                ClearCachedData();
                initData();

                CacheContractDisplayTicks = DateTime.UtcNow.Ticks;
            }
        }

        /// <summary>
        /// After the rebuild, stamps the catalog-structure and display counters; the
        /// contract-structure counter is unchanged.
        /// </summary>
        public static void UpdateCatalogCacheTicks()
        {
            lock (cacheLock)
            {
                ClearCachedData();
                initData();
                SetCatalogCacheTicks();
            }
        }

        /// <summary>
        /// After the rebuild, stamps all three counters with one shared value.
        /// </summary>
        public static void UpdateAllCacheTicks()
        {
            lock (cacheLock)
            {
                ClearCachedData();
                initData();
                SetAllCacheTicks();
            }
        }

        /// <summary>
        /// A null, zero or negative argument is replaced by DateTime.UtcNow.Ticks. For example,
        /// SetContractCacheTicks(-5) and SetContractCacheTicks() both stamp the current time, while
        /// SetContractCacheTicks(42) sets both counters to 42. The method takes no lock itself; the
        /// Update methods call it while holding cacheLock.
        /// </summary>
        public static void SetContractCacheTicks(long? ticksVal = null)
        {
            if (ticksVal == null || ticksVal <= 0)
                ticksVal = DateTime.UtcNow.Ticks;
            CacheContractsStructureTicks = Convert.ToInt64(ticksVal);
            CacheContractDisplayTicks = Convert.ToInt64(ticksVal);
        }

        /// <summary>
        /// Same rule for the value; writes the catalog-structure and display counters.
        /// </summary>
        public static void SetCatalogCacheTicks(long? ticksVal = null)
        {
            if (ticksVal == null || ticksVal <= 0)
                ticksVal = DateTime.UtcNow.Ticks;
            CacheCatalogsStructureTicks = Convert.ToInt64(ticksVal);
            CacheContractDisplayTicks = Convert.ToInt64(ticksVal);
        }

        /// <summary>
        /// Same rule; all three counters receive the same value, which is how the static
        /// constructor starts them equal.
        /// </summary>
        public static void SetAllCacheTicks(long? ticksVal = null)
        {
            if (ticksVal == null || ticksVal <= 0)
                ticksVal = DateTime.UtcNow.Ticks;
            CacheContractsStructureTicks = Convert.ToInt64(ticksVal);
            CacheCatalogsStructureTicks = Convert.ToInt64(ticksVal);
            CacheContractDisplayTicks = Convert.ToInt64(ticksVal);
        }

        /// <summary>
        /// Copies the three counters into a new CacheTimeFlags object; the catalog value goes into
        /// the property named CacheCatalogStructureTicks.
        /// </summary>
        public static CacheTimeFlags GetCacheTimeFlags()
        {
            CacheTimeFlags flags = new CacheTimeFlags { CacheContractsStructureTicks = CacheContractsStructureTicks, CacheCatalogStructureTicks = CacheCatalogsStructureTicks, CacheContractDisplayTicks = CacheContractDisplayTicks };
            return flags;
        }

        /// <summary>
        /// Loads CultureId values in database order. They are stored untrimmed and trimmed wherever
        /// they become dictionary keys or are compared.
        /// </summary>
        private static void initSysLanguages()
        {
            // - if list of systme lanuages is null, re-initialize it
            if (_sysLanguages == null)
            {
                _sysLanguages = new List<string>();
                // - retrieve all languages which are valid in the system
                _sysLanguages = context.Languages.Select(lng => lng.CultureId).ToList();
            }
        }

        /// <summary>
        /// load field groups
        /// </summary>
        private static void initFieldGroupsOfItems()
        {
            // check whether cached field groups are null - if so, reinitialize (reload) them
            if (_itemsFieldGroupsByLang == null)
            {
                Logger.WriteGeneralVerbose("ApplicationCachedData - initFieldGroupsOfItems()", "Initiaizing field groups");
                // Keys are trimmed culture ids. Dictionary.Add throws if two CultureId values are
                // equal after trimming, and the partly filled dictionary then stays in the field,
                // where the null checks treat it as loaded.
                _itemsFieldGroupsByLang = new Dictionary<string, List<FieldGroup>>();
                List<FieldGroup> feildGrps;

                // - for each system supported language retrieve field groups and append to application level cache
                foreach (string lang in SysLanguages)
                {
                    feildGrps = new List<FieldGroup>();
                    // Item groups are those visible to all types (ContractTypeVisibility 1) or
                    // mapped to at least one type with a null IsCatalog and a parent type. The
                    // query runs once per language because the name sort depends on the language.
                    if (UseGroupsDisplayOrder)
                    {
                        feildGrps.AddRange(context.FieldGroups.Where(fg => fg.ContractTypeVisibility == 1 || fg.FieldGroupsContractTypesMAPs.Any(mp => mp.ContractType.IsCatalog == null && mp.ContractType.ParentContractTypeID != null)).OrderBy(fg => fg.DisplayOrder));
                    }
                    else
                    {
                        // Without a DisplayOrder on every group, the sort key is the group's short
                        // description in this language, matched against the trimmed culture id.
                        feildGrps.AddRange(context.FieldGroups.Where(fg => fg.ContractTypeVisibility == 1 || fg.FieldGroupsContractTypesMAPs.Any(mp => mp.ContractType.IsCatalog == null && mp.ContractType.ParentContractTypeID != null)).OrderBy(fg => fg.FieldGroupsLNGs.FirstOrDefault(cul => cul.CultureId.Trim() == lang.Trim()).DescShort));
                    }
                    // Field order inside each loaded group is then set for this language.
                    OrderFields(lang.Trim(), ref feildGrps);
                    // add field groups to a list
                    _itemsFieldGroupsByLang.Add(lang.Trim(), feildGrps);
                }
            }
        }

        /// <summary>
        /// Order fields inside fieldGroup by either their displayOrder or by their localized name
        /// </summary>
        /// <param name="cultureID"></param>
        /// <param name="efGroups"></param>
        private static void OrderFields(string cultureID, ref List<FieldGroup> efGroups)
        {
            // Whether to use DisplayOrder is decided per group. If all of a group's fields have
            // one, the group sorts by it; a single null switches the whole group to name order.
            // For example, DisplayOrder 3, 1, 2 gives 1, 2, 3, while 3, null, 2 sorts all three by
            // localized DescShort. A field without a translation for the culture yields a null key
            // through ?., and the default string comparer puts null first.
            foreach(FieldGroup group in efGroups)
            {
                if (!group.Fields.Any(fld => fld.DisplayOrder == null))
                {
                    // The sorted list replaces the Fields collection on the FieldGroup object
                    // itself.
                    group.Fields = group.Fields.OrderBy(fg => fg.DisplayOrder).ToList();
                }
                else
                {
                    group.Fields = group.Fields.OrderBy(fg => fg.FieldsLNGs.FirstOrDefault(cul => cul.CultureId.Trim() == cultureID.Trim())?.DescShort).ToList();
                }
            }
        }

        /// <summary>
        /// load field groups
        /// </summary>
        private static void initFieldGroupsOfCatalogs()
        {
            // check whether cached field groups are null - if so, reinitialize (reload) them
            if (_catalogsFieldGroupsByLang == null)
            {
                Logger.WriteGeneralVerbose("ApplicationCachedData - initFieldGroupsOfItems()", "Initiaizing field groups");
                // Same structure as the item lists, keyed by trimmed culture id.
                _catalogsFieldGroupsByLang = new Dictionary<string, List<FieldGroup>>();
                List<FieldGroup> feildGrps;

                // - for each system supported language retrieve field groups and append to application level cache
                foreach (string lang in SysLanguages)
                {
                    feildGrps = new List<FieldGroup>();
                    // Catalog groups are those mapped to at least one type whose IsCatalog is
                    // true. A visible-to-all group lands here only if it is also mapped that way.
                    if (UseGroupsDisplayOrder)
                    {
                        feildGrps.AddRange(context.FieldGroups.Where(fg => fg.FieldGroupsContractTypesMAPs.Any(mp => mp.ContractType.IsCatalog == true)).OrderBy(fg => fg.DisplayOrder));
                    }
                    else
                    {
                        feildGrps.AddRange(context.FieldGroups.Where(fg => fg.FieldGroupsContractTypesMAPs.Any(mp => mp.ContractType.IsCatalog == true)).OrderBy(fg => fg.FieldGroupsLNGs.FirstOrDefault(cul => cul.CultureId.Trim() == lang.Trim()).DescShort));
                    }
                    OrderFields(lang.Trim(), ref feildGrps);
                    // add field groups to a list
                    _catalogsFieldGroupsByLang.Add(lang.Trim(), feildGrps);
                }
            }
        }

        /// <summary>
        /// load field groups
        /// </summary>
        private static void initFieldGroupsVisibleToAll()
        {
            // Rebuilt unconditionally. The getter and initData both fill _itemsFieldGroupsByLang
            // before this runs, because enumerating a null dictionary throws.
            _efFieldGroupsVisibleToAll = new Dictionary<string, List<FieldGroup>>();
            List<FieldGroup> feildGrps;

            foreach (KeyValuePair<string, List<FieldGroup>> grp in _itemsFieldGroupsByLang)
            {
                feildGrps = new List<FieldGroup>();
                // A language with no visible-to-all group gets no key rather than an empty list.
                // Within a language, order follows the item list.
                if (grp.Value.Any(fg => fg.ContractTypeVisibility == 1))
                {
                    feildGrps.AddRange(grp.Value.Where(fg => fg.ContractTypeVisibility == 1));
                    _efFieldGroupsVisibleToAll.Add(grp.Key.Trim(), feildGrps);
                }
            }
        }

        /// <summary>
        /// load mapping data for contract types and field groups available inside contract type
        /// </summary>
        private static void initContractTypeFieldGroupsMap()
        {
            // check whether cached field groups are null - if so, reinitialize (reload) them
            if (_contractTypeFieldGroupsMAP == null)
            {
                // The list is assigned before the loop, so an exception midway leaves a partial,
                // non-null list that the getter will not rebuild.
                _contractTypeFieldGroupsMAP = new List<ContractTypeFieldGroupsMap>();

                Logger.WriteGeneralVerbose("ApplicationCachedData - initFieldGroupsOfItems()", "Initializing field groups mapped with contract types.");

                // get all contract tyes (without catalogs)
                IQueryable<ContractType> efContractTypes = context.ContractTypes.Where(pct => pct.ParentContractTypeID != null);

                // initialize contract type - field group mapping
                foreach (ContractType cType in efContractTypes)
                {
                    // One map per contract type, holding one group list per language.
                    ContractTypeFieldGroupsMap ctfgMap = new ContractTypeFieldGroupsMap();
                    ctfgMap.ContractTypeID = cType.ContractTypeID;

                    foreach (string lang in SysLanguages)
                    {
                        List<FieldGroup> fieldGroups = new List<FieldGroup>();
                        // The key test is needed because FieldGroupsMappedToAllItemTypes omits
                        // languages with no visible-to-all group, and Single throws on a missing
                        // key.
                        if (FieldGroupsMappedToAllItemTypes.Any(fg => fg.Key.Trim() == lang.Trim()))
                        {
                            fieldGroups.AddRange(FieldGroupsMappedToAllItemTypes.Single(fg => fg.Key.Trim() == lang.Trim()).Value);
                        }
                        // Mapped group ids are first loaded into a list, so the match against item
                        // groups runs in memory. Only groups already in this language's item list
                        // can be added; for a type with no mapping rows, the list holds just the
                        // visible-to-all groups.
                        if (context.FieldGroupsContractTypesMAPs.Any(map => map.ContractTypeID == cType.ContractTypeID))
                        {
                            List<long> groupIDs = new List<long>();
                            groupIDs.AddRange(context.FieldGroupsContractTypesMAPs.Where(map => map.ContractTypeID == cType.ContractTypeID).Select(map => map.FieldGroupID));
                            fieldGroups.AddRange(FieldGroupsOfItems.Single(fg => fg.Key.Trim() == lang.Trim()).Value.Where(grp => groupIDs.Contains(grp.FieldGroupID)));
                        }
                        // The combined list is sorted again because it joins two separately
                        // ordered sources. In name order, a group without a translation gets a
                        // null key through ?. and sorts first.
                        if (UseGroupsDisplayOrder)
                        {
                            fieldGroups = fieldGroups.OrderBy(fg => fg.DisplayOrder).ToList();
                        }
                        else
                        {
                            fieldGroups = fieldGroups.OrderBy(fg => fg.FieldGroupsLNGs.FirstOrDefault(cul => cul.CultureId.Trim() == lang.Trim())?.DescShort).ToList();
                        }
                        ctfgMap.FieldGroupsByLang.Add(lang.Trim(), fieldGroups);
                    }

                    // add mapping data of contract type and field groups
                    _contractTypeFieldGroupsMAP.Add(ctfgMap);
                }
                Logger.WriteGeneralVerbose("ApplicationCachedData - initFieldGroupsOfItems()", "Completed - Initializing field groups mapped with contract types.");
            }
        }

        /// <summary>
        /// load mapping data for catalogs types and field groups available inside catalog
        /// </summary>
        private static void initCatalogFieldGroupsMap()
        {
            // check whether cached field groups are null - if so, reinitialize (reload) them
            if (_catalogFieldGroupsMAP == null)
            {
                // Catalog counterpart of the contract-type map: no visible-to-all groups are
                // added, and groups come from FieldGroupsOfCatalogs.
                _catalogFieldGroupsMAP = new List<ContractTypeFieldGroupsMap>();

                Logger.WriteGeneralVerbose("ApplicationCachedData - initFieldGroupsOfItems()", "Initializing field groups mapped with catalogs.");

                // get all catalogs
                IQueryable<ContractType> efContractTypes = context.ContractTypes.Where(pct => pct.IsCatalog == true);

                // initialize contract type - field group mapping
                foreach (ContractType cType in efContractTypes)
                {
                    ContractTypeFieldGroupsMap ctfgMap = new ContractTypeFieldGroupsMap();
                    ctfgMap.ContractTypeID = cType.ContractTypeID;

                    foreach (string lang in SysLanguages)
                    {
                        List<FieldGroup> fieldGroups = new List<FieldGroup>();
                       
                        // A catalog with no mapping rows still gets an empty list for every
                        // language.
                        if (context.FieldGroupsContractTypesMAPs.Any(map => map.ContractTypeID == cType.ContractTypeID))
                        {
                            List<long> groupIDs = new List<long>();
                            groupIDs.AddRange(context.FieldGroupsContractTypesMAPs.Where(map => map.ContractTypeID == cType.ContractTypeID).Select(map => map.FieldGroupID));
                            fieldGroups.AddRange(FieldGroupsOfCatalogs.Single(fg => fg.Key.Trim() == lang.Trim()).Value.Where(grp => groupIDs.Contains(grp.FieldGroupID)));
                        }
                        if (UseGroupsDisplayOrder)
                        {
                            fieldGroups = fieldGroups.OrderBy(fg => fg.DisplayOrder).ToList();
                        }
                        else
                        {
                            fieldGroups = fieldGroups.OrderBy(fg => fg.FieldGroupsLNGs.FirstOrDefault(cul => cul.CultureId.Trim() == lang.Trim())?.DescShort).ToList();
                        }
                        ctfgMap.FieldGroupsByLang.Add(lang.Trim(), fieldGroups);
                    }

                    // add mapping data of contract type and field groups
                    _catalogFieldGroupsMAP.Add(ctfgMap);
                }
                Logger.WriteGeneralVerbose("ApplicationCachedData - initFieldGroupsOfItems()", "Completed - Initializing field groups mapped with catalogs.");
            }
        }

        private static void initGroupsDispOrderUsage()
        {
            // check whether group displayOrder are not null
            if (context.FieldGroups.Any(fg => fg.DisplayOrder == null))
            {
                _useGroupsDisplayOrder = false;
            }
            else
            {
                _useGroupsDisplayOrder = true;
            }
        }

        /// <summary>
        /// load field groups
        /// </summary>
        private static void initFieldGroupsOfItemsTemp()
        {
            // check whether cached field groups are null - if so, reinitialize (reload) them
            if (_itemsFieldGroupsCache == null)
            {
                // Each FieldGroup is wrapped in a ContractFieldGroupCache for the same language,
                // keeping the order of FieldGroupsOfItems. Single finds its key because both
                // dictionaries are keyed by the same trimmed SysLanguages values.
                _itemsFieldGroupsCache = new Dictionary<string, List<ContractFieldGroupCache>>();
                List<ContractFieldGroupCache> feildGrps;

                // - for each system supported language retrieve field groups and append to application level cache
                foreach (string lang in SysLanguages)
                {
                    feildGrps = new List<ContractFieldGroupCache>();
                    feildGrps.AddRange(FieldGroupsOfItems.Single(grp => grp.Key.Trim() == lang.Trim()).Value.Select(fg => new ContractFieldGroupCache(fg, lang.Trim())));
                    _itemsFieldGroupsCache.Add(lang.Trim(), feildGrps);
                }
            }
        }

        /// <summary>
        /// load field groups
        /// </summary>
        private static void initFieldGroupsOfCatalogsTemp()
        {
            // check whether cached field groups are null - if so, reinitialize (reload) them
            if (_catalogsFieldGroupsCache == null)
            {
                // Catalog counterpart, wrapping the lists of FieldGroupsOfCatalogs.
                _catalogsFieldGroupsCache = new Dictionary<string, List<ContractFieldGroupCache>>();
                List<ContractFieldGroupCache> feildGrps;

                // - for each system supported language retrieve field groups and append to application level cache
                foreach (string lang in SysLanguages)
                {
                    feildGrps = new List<ContractFieldGroupCache>();
                    feildGrps.AddRange(FieldGroupsOfCatalogs.Single(grp => grp.Key.Trim() == lang.Trim()).Value.Select(fg => new ContractFieldGroupCache(fg, lang.Trim())));
                    _catalogsFieldGroupsCache.Add(lang.Trim(), feildGrps);
                }
            }
        }

        /// <summary>
        /// load fields to copy from catalog to contract
        /// </summary>
        private static void initCatalogFieldsToCreateDefault()
        {
            // check whether cached field groups are null - if so, reinitialize (reload) them
            if (_catalogFieldsToCreateDefault == null)
            {
                // One entry per catalog type, keyed by ContractTypeID; a repeated key would make
                // Add throw.
                _catalogFieldsToCreateDefault = new Dictionary<long, CatalogFieldsToCopyInContract>();

                Logger.WriteGeneralVerbose("ApplicationCachedData - initFieldGroupsOfItems()", "Initializing catalogs fields which are copy to contract.");

                CatalogFieldsToCopyInContract cacheData;

                // get all catalogs
                IEnumerable<ContractType> efContractTypes = context.ContractTypes.Where(pct => pct.IsCatalog == true);

                // initialize contract type - field group mapping
                foreach (ContractType cType in efContractTypes)
                {
                    cacheData = new CatalogFieldsToCopyInContract();
                    // Both lists are projected from the type's ContractTypesFieldsToCreateDefaults
                    // rows. Fields holds the related Field objects, and DefaultCatalogFields holds
                    // the per-row settings.
                    cacheData.Fields = cType.ContractTypesFieldsToCreateDefaults.Select(f => f.Field).ToList();
                    // IsSelectorField is true only for the row whose FieldID equals the catalog's
                    // SelectorFieldID. For example, SelectorFieldID 12 marks field 12 and no
                    // other.
                    cacheData.DefaultCatalogFields.AddRange(cType.ContractTypesFieldsToCreateDefaults.Select(f => new DefaultCatalogField
                        {
                            FieldID = f.FieldID,
                            IsEditable = f.Editable,
                            ColumnNumber = f.ColumnNumber,
                            IsSelectorField = cType.SelectorFieldID == f.FieldID ? true : false
                        }).ToList());

                    // add mapping data of contract type and field groups
                    _catalogFieldsToCreateDefault.Add(cType.ContractTypeID, cacheData);
                }
                Logger.WriteGeneralVerbose("ApplicationCachedData - initFieldGroupsOfItems()", "Completed - Initializing fields which are copy to contract.");
            }
        }

        /// <summary>
        /// Sets every entry and the context to null, so the next initContext opens a new context
        /// and every entry is reread from the database. The display-order flag returns to false
        /// until initGroupsDispOrderUsage runs again.
        /// </summary>
        public static void ClearCachedData()
        {
            lock (cacheLock)
            {
                _itemsFieldGroupsByLang = null;
                _contractTypeFieldGroupsMAP = null;
                _efFieldGroupsVisibleToAll = null;
                _useGroupsDisplayOrder = false;
                _sysLanguages = null;
                _contractTypeFieldGroupsMAP = null;
                _catalogFieldGroupsMAP = null;
                _itemsFieldGroupsCache = null;
                _catalogFieldsToCreateDefault = null;
                context = null;

                _catalogsFieldGroupsByLang = null;
                _catalogsFieldGroupsCache = null;
                _savedSearchesCache = null;
                _wordDocTemplatesName = null;
                // The field names the group models read, kept apart (nothing else reloads them).
                CachedData.ClearCachedData();
            }
        }

        /// <summary>
        /// Rebuilds only the catalog map, from the catalog group lists as currently cached. It
        /// picks up changed mappings to groups already loaded, but not groups those lists lack. It
        /// uses context without calling initContext, so the context must already be set.
        /// </summary>
        public static void reInitCatalogFieldGroupsMap()
        {
            lock (cacheLock)
            {
                _catalogFieldGroupsMAP = null;
                initCatalogFieldGroupsMap();
            }
        }

        /// <summary>
        /// Runs under cacheLock but reads context without calling initContext; the SavedSearches
        /// getter calls initContext before it.
        /// </summary>
        public static void initSavedSearchesCache()
        {
            lock (cacheLock)
            {
                if (_savedSearchesCache == null)
                {
                    // ToList runs the query before Select, so the SavedSearchesCache constructor
                    // is applied in memory to loaded rows rather than inside the database query.
                    _savedSearchesCache = context.SaveSearches.ToList().Select(srch => new SavedSearchesCache(srch)).ToList();
                }
            }
        }

        /// <summary>
        /// Never throws to the caller. Any exception is logged as a warning, and templates already
        /// added stay in the list, which the getter then treats as loaded.
        /// </summary>
        private static void initWordDocTemplatesCache()
        {
            try
            {
                if (_wordDocTemplatesName == null)
                {
                    _wordDocTemplatesName = new List<WordTemplates>();

                    // If the directory does not exist, the list stays empty but non-null.
                    string templatesDirectory = (new StorageManager()).DocTemplatesPath;
                    if (Directory.Exists(templatesDirectory))
                    {
                        Logger.WriteGeneralVerbose("ApplicationCachedData - initWordDocTemplatesCache", "Word templates directory found - loading templates into cache");

                        // Only a file named Templates.xml directly in that directory is used; this
                        // GetFiles overload does not search subfolders.
                        string[] templatesFile = Directory.GetFiles(templatesDirectory, "Templates.xml");
                        if (templatesFile.Length > 0)
                        {
                            XmlDocument templatesXml = new XmlDocument();
                            templatesXml.Load(templatesFile[0]);

                            XmlNode templatesXmlConfig = templatesXml.DocumentElement;
                            // Each child of the root element describes one template. A child
                            // missing a FileName, TemplateName or TemplateDescription element
                            // makes the [0] indexer return null, and the resulting exception ends
                            // the whole load through the outer catch.
                            foreach (XmlNode template in templatesXmlConfig.ChildNodes)
                            {
                                WordTemplates templatesMatrix = new WordTemplates();
                                templatesMatrix.FileName = Path.Combine(templatesDirectory, template.SelectNodes("FileName")[0].InnerText);

                                // Entries whose file is absent are logged and skipped, not added.
                                if (!File.Exists(templatesMatrix.FileName))
                                {
                                    Logger.WriteGeneralVerbose("ApplicationCachedData - initWordDocTemplatesCache", "File named {0} is included in Templates.xml, but does not exist in the templates directory - skipping file", template.SelectNodes("FileName")[0].InnerText);
                                    continue;
                                }

                                templatesMatrix.TemplateName = template.SelectNodes("TemplateName")[0].FirstChild.InnerText;
                                templatesMatrix.TemplateDescription = template.SelectNodes("TemplateDescription")[0].FirstChild.InnerText;

                                // Forbidden types take precedence: the allowed list is read only
                                // when the forbidden list is empty after this loop. For example,
                                // with forbidden 5 and allowed 7 listed, only 5 is recorded.
                                // Values must parse as Int64; otherwise Convert.ToInt64 throws and
                                // the load ends.
                                XmlNodeList forbiddenDocTypes = template.SelectNodes("ForbiddenContractTypes/ForbiddenContractType");
                                foreach (XmlNode forbidden in forbiddenDocTypes)
                                {
                                    templatesMatrix.ForbiddenContractTypes.Add(Convert.ToInt64(forbidden.InnerText));
                                }

                                if (templatesMatrix.ForbiddenContractTypes.Count == 0)
                                {
                                    XmlNodeList allowedDocTypes = template.SelectNodes("AllowedContractTypes/AllowedContractType");
                                    foreach (XmlNode allowed in allowedDocTypes)
                                    {
                                        templatesMatrix.AllowedContractTypes.Add(Convert.ToInt64(allowed.InnerText));
                                    }
                                }
                                _wordDocTemplatesName.Add(templatesMatrix);
                            }
                        }
                        else
                        {
                            Logger.WriteGeneralVerbose("ApplicationCachedData - initWordDocTemplatesCache", "Templates.xml not found, aborting processing templates");
                        }
                    }
                }
            }
            catch (Exception eX)
            {
                Logger.WriteGeneralWarning("ApplicationCachedData - initWordDocTemplatesCache", eX, "Loading doc templates failed");
            }
        }
    }
}
