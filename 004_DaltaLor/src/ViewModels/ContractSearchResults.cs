/*
 * Supports contract search screens: one class runs a file search over a list of contract results,
 * and the other builds the lookup lists for an advanced search form and passes simple, advanced
 * and ID-list searches to a ContractFinder. The category constructor loads contract types,
 * statuses, currencies, event types, users and field groups. It then gathers the entities linked
 * from fields and the selector-field records of those entities. Each search call creates a new
 * ContractFinder, and the file and advanced searches copy that finder's results into Results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TopContractsBLBase;
using BelneVio;
using AlveNia;
using AlbeRio;
using AlveNia.SystemTables;
using BelneVio.Diagnostics;
namespace DaltaLor.ViewModels
{
    public class ContractSearchFilesResults
    {
        /// <summary>
        /// Null until RunFilesSearch assigns the finder's FilesResults.
        /// </summary>
        public List<ContractSearchFilesResult> Results;
        private ContractFinder contractFinder;
        public ContractSearchFilesResults() { }

        /// <summary>
        /// When contracts is null no search runs, yet Results is still read from the new, unused
        /// finder.
        /// </summary>
        public List<ContractSearchFilesResult> RunFilesSearch(InfoPipe InfoPipe, List<ContractSearchResult> contracts, long rootEntityTypeID)
        {
            contractFinder = new ContractFinder();

            if (contracts != null)
            {
                contractFinder.RunAdvSearchFilesWithContractIds(contracts, InfoPipe, rootEntityTypeID);
            }

            // Must be read after the search call, since the finder exposes its results only
            // through FilesResults.
            Results = contractFinder.FilesResults;

            return Results;
        }
    }

    public class ContractSearchResults : BaseModelWithContracts
    {
        /// <summary>
        /// Assigned only by the category constructor; the other constructors leave it null.
        /// </summary>
        public SysTableCommonManager sysTablesManager;
        public Search AdvancedSearch { get; set; }
        public string SearchPhrase { get; set; }
        /// <summary>
        /// Filled only by the advanced RunSearch overload.
        /// </summary>
        public List<ContractSearchResult> Results;
        public List<ContractType> ContractTypes { get; set; }
        public List<Status> Statuses { get; set; }
        public List<Currency> Currencies { get; set; }
        public List<EventType> EventTypes { get; set; }
        public List<User> Users { get; set; }
        public List<FieldGroup> FieldGroups { get; set; }
        public List<EntityRecordValues> EntityRecords { get; set; }
        public List<ContractType> Entities { get; set; }
        private ContractFinder contractFinder;

        /// <summary>
        /// Adds one search phrase per parent contract type, with fields in the user's default
        /// culture; AdvancedSearch must already be assigned, which is why both calling constructors
        /// set it first.
        /// </summary>
        private void initFields()
        {
            foreach (long contractTypeID in AlveNia.Utilities.GetParentContractTypeList())
            {
                AdvancedSearch.AddPhrase(new SearchPhrase(ContractFinder.GetFieldsForSearch(contractTypeID, InfoPipe.User.DefaultCultureIdentifier)));
            }
        }

        /// <summary>
        /// Leaves AdvancedSearch, SearchPhrase and every lookup list null.
        /// </summary>
        public ContractSearchResults(HttpContextBase httpContext) : base(httpContext) { }

        public ContractSearchResults(HttpContextBase httpContext, string SearchPhrase)
            : base(httpContext)
        {
            this.SearchPhrase = SearchPhrase;
            AdvancedSearch = new Search();
            initFields();
        }

        /// <summary>
        /// A null request is replaced by a new Search so initFields always has a target.
        /// </summary>
        public ContractSearchResults(HttpContextBase httpContext, Search SearchRequest, long categoryID) : base(httpContext)
        {
            if (SearchRequest != null)
            {
                AdvancedSearch = SearchRequest;
            }
            else
            {
                AdvancedSearch = new Search();
            }
            initFields();

            sysTablesManager = new SysTableCommonManager();
            
            List<SysTableEntryBaseOfBase> sysTable = null;

            Dictionary<string, SysTableEntryText> entryTexts = new Dictionary<string, SysTableEntryText>();
            // One dictionary with single-space descriptions for the current culture, shared by
            // every ID -1 placeholder below rather than copied.
            entryTexts.Add(InfoPipe.CultureIdentifier, new SysTableEntryText() { DescShort = " ", DescLong = " " });

            // Contract types and statuses are filtered by categoryID; currencies, event types,
            // users and fields are requested without it.
            sysTable = sysTablesManager.GetSystemTableAsSysAdmin(SysTables.ContractTypes, InfoPipe, categoryID);

            foreach (SysTableEntryBaseOfBase entry in sysTable)
            {
                // Entries that are not SysTableEntryBase fail the as-cast and are left unmarked.
                SysTableEntryBase item = entry as SysTableEntryBase;
                if (item != null && item.Inactive)
                {
                    // Marks an inactive entry by changing its first text entry itself, so a short
                    // description "Lease" becomes "*Lease".
                    item.EntryTexts.First().Value.DescShort = "*" + item.EntryTexts.First().Value.DescShort;
                    item.EntryTexts.First().Value.DescLong = "*" + item.EntryTexts.First().Value.DescLong;
                }
            }
            // Cast throws if any returned entry is not a ContractType.
            ContractTypes = sysTable.Cast<ContractType>().ToList();
            // Index 0 puts the blank placeholder first; ID -1 tells it apart from real entries.
            ContractTypes.Insert(0, new ContractType() { ID = -1, EntryTexts = entryTexts });
            
            sysTable = sysTablesManager.GetSystemTableAsSysAdmin(SysTables.Statuses, InfoPipe, categoryID);
            foreach (SysTableEntryBaseOfBase entry in sysTable)
            {
                SysTableEntryBase item = entry as SysTableEntryBase;
                if (item != null && item.Inactive)
                {
                    item.EntryTexts.First().Value.DescShort = "*" + item.EntryTexts.First().Value.DescShort;
                    item.EntryTexts.First().Value.DescLong = "*" + item.EntryTexts.First().Value.DescLong;
                }
            }
            Statuses = sysTable.Cast<Status>().ToList();
            Statuses.Insert(0, new Status() { ID = -1, EntryTexts = entryTexts });

            sysTable = sysTablesManager.GetSystemTableAsSysAdmin(SysTables.Currencies, InfoPipe);
            foreach (SysTableEntryBaseOfBase entry in sysTable)
            {
                SysTableEntryBase item = entry as SysTableEntryBase;
                if (item != null && item.Inactive)
                {
                    item.EntryTexts.First().Value.DescShort = "*" + item.EntryTexts.First().Value.DescShort;
                    item.EntryTexts.First().Value.DescLong = "*" + item.EntryTexts.First().Value.DescLong;
                }
            }
            Currencies = sysTable.Cast<Currency>().ToList();
            Currencies.Insert(0, new Currency() { ID = -1, EntryTexts = entryTexts });

            sysTable = sysTablesManager.GetSystemTableAsSysAdmin(SysTables.EventTypes, InfoPipe);
            foreach (SysTableEntryBaseOfBase entry in sysTable)
            {
                SysTableEntryBase item = entry as SysTableEntryBase;
                if (item != null && item.Inactive)
                {
                    item.EntryTexts.First().Value.DescShort = "*" + item.EntryTexts.First().Value.DescShort;
                    item.EntryTexts.First().Value.DescLong = "*" + item.EntryTexts.First().Value.DescLong;
                }
            }
            EventTypes = sysTable.Cast<EventType>().ToList();
            EventTypes.Insert(0, new EventType() { ID = -1, EntryTexts = entryTexts });

            sysTable = sysTablesManager.GetSystemTableAsSysAdmin(SysTables.Users, InfoPipe);
            Users = sysTable.Cast<User>().ToList();
            // Users get no inactive marking, and their placeholder uses an empty FullName instead
            // of the shared texts.
            Users.Insert(0, new User() { ID = -1, FullName = "" });

            sysTable = sysTablesManager.GetSystemTableAsSysAdmin(SysTables.Fields, InfoPipe);

            // When no field groups table is returned, an empty list is still passed through the
            // category mapping, so FieldGroups is always assigned before the loop below.
            if (sysTable != null)
            {
                foreach (SysTableEntryBaseOfBase entry in sysTable)
                {
                    SysTableEntryBase item = entry as SysTableEntryBase;
                    if (item != null && item.Inactive)
                    {
                        item.EntryTexts.First().Value.DescShort = "*" + item.EntryTexts.First().Value.DescShort;
                        item.EntryTexts.First().Value.DescLong = "*" + item.EntryTexts.First().Value.DescLong;
                    }
                }
                FieldGroups = FieldGroup.GetFieldGroupsByCategoryIDMaps(sysTable.Cast<FieldGroup>().ToList(), categoryID);
            }
            else
            {
                FieldGroups = FieldGroup.GetFieldGroupsByCategoryIDMaps(new List<FieldGroup>(), categoryID);
            }

            Entities = new List<ContractType>();
            EntityRecords = new List<EntityRecordValues>();

            // The full entity list, used to resolve each linked entity ID from the field groups.
            List<ContractType> allEntities = SysTableCommonManager.GetAllEntities(true, InfoPipe.CultureIdentifier);

            // Holds the last linked entity whose selector records were loaded, so only
            // back-to-back repeats are skipped: fields linking 5, 5, 7, 5 load entity 5 twice, and
            // the Distinct at the end drops the duplicates.
            long RemebermeLinkedFieldID = 0;

            foreach (FieldGroup fieldGroup in FieldGroups)
            {
                // Only fields whose FieldType is 40 are checked for a linked entity.
                foreach (Field field in fieldGroup.GroupFields.Entries.Where(f => f.FieldType == 40).ToList())
                {
                    // The Any check guarantees the SingleOrDefault below finds an entity;
                    // SingleOrDefault still throws if two entities share the ID.
                    if (field.LinkedEntityID != null && field.LinkedEntityID > 0 && 
                        allEntities.Any(ct => ct.ID == field.LinkedEntityID))
                    {
                        ContractType entity = allEntities.SingleOrDefault(ct => ct.ID == field.LinkedEntityID);
                        // Keeps each linked entity in Entities at most once, even when several
                        // fields link to it.
                        if (!Entities.Contains(entity))
                        {
                            Entities.Add(entity);
                        }

                        if (RemebermeLinkedFieldID != field.LinkedEntityID)
                        {
                            // An entity with no selector field (null or not above zero) adds no
                            // records and leaves the remembered ID unchanged.
                            if (entity.SelectorField != null && entity.SelectorField > 0)
                            {
                                RemebermeLinkedFieldID = Convert.ToInt64(field.LinkedEntityID);

                                // Matches the entity's fields against SelectorField so only the
                                // selector field's records are fetched.
                                foreach (Field thisField in entity.EntityFields.Entries.Where(df => df.ID == entity.SelectorField))
                                {
                                    EntityRecords.AddRange(SysTableCommonManager.GetSelectorFieldRecords(Convert.ToInt64(thisField.ID), Convert.ToInt64(thisField.FieldGroupID)));
                                }
                            }
                        }
                    }
                }
            }
            // Removes duplicates using the case-insensitive comparer below.
            EntityRecords = EntityRecords.Distinct(new EntityRecordEqualityComparer()).ToList();
        }

        /// <summary>
        /// A null SearchText logs a warning and returns a default pair, with a null list and a
        /// count of 0; an empty string is still searched.
        /// </summary>
        public KeyValuePair<List<SearchItemMatch>, int> RunSearch(bool IsSearchInsideFiles, string SearchText = null, long categoryID = 0, int skip = 10, int pageSize = 10)
        {
            if (SearchText == null)
            {
                Logger.WriteGeneralWarning("ContractSearchResults - RunSearch()", "Cannot perform search when Search-Text is null");
                return new KeyValuePair<List<SearchItemMatch>, int>();
            }

            SearchPhrase = SearchText;

            return new ContractFinder().RunSimpleSearch(InfoPipe, IsSearchInsideFiles, SearchText, categoryID, skip, pageSize);
        }

        /// <summary>
        /// Returns the finder's ID list and count, and keeps the finder's detailed Results for the
        /// view.
        /// </summary>
        public KeyValuePair<List<long>, int> RunSearch(AdvancedSearchPagingModel model, AdvanceSearchPhrase AdvancedSearchPhrase)
        {
            contractFinder = new ContractFinder();
            var returnValue = contractFinder.RunAdvancedSearch(AdvancedSearchPhrase, InfoPipe, model);
            Results = contractFinder.Results;
            return returnValue;
        }

        /// <summary>
        /// Takes a comma-separated list such as "12,34", which becomes [12, 34]; null or empty
        /// input passes an empty list on.
        /// </summary>
        public KeyValuePair<List<SearchItemMatch>, int> RunSearch(string ContractIDs, int skip = 10, int pageSize = 10)
        {
            List<long> contractIDs = new List<long>();
            if (!String.IsNullOrEmpty(ContractIDs))
            {
                string[] ids = ContractIDs.Split(',').ToArray();
                foreach (string id in ids)
                {
                    // An empty piece, as in "1,,2", or non-numeric text makes Convert.ToInt64
                    // throw FormatException.
                    contractIDs.Add(Convert.ToInt64(id));
                }
            }
            return new ContractFinder().RunSimpleSearchWithContractIds(contractIDs, InfoPipe, skip, pageSize);
        }
    }

    /// <summary>
    /// Treats two records as equal when their contract, field group and field IDs match and their
    /// values match without regard to case.
    /// </summary>
    public class EntityRecordEqualityComparer : IEqualityComparer<EntityRecordValues>
    {
        public bool Equals(EntityRecordValues x, EntityRecordValues y)
        {
            // Values are lowercased before comparison, so "ABC" equals "abc"; two null values are
            // equal, and null never equals a non-null value.
            return x.ContractID == y.ContractID
                && x.FieldGroupID == y.FieldGroupID
                && x.FieldID == y.FieldID
                && (x.FieldValue == null ? null : x.FieldValue.ToLower()) == (y.FieldValue == null ? null : y.FieldValue.ToLower());
        }

        /// <summary>
        /// Hashes the lowercased value so records that Equals treats as equal get the same hash; a
        /// null value hashes only the three IDs.
        /// </summary>
        public int GetHashCode(EntityRecordValues obj)
        {
            int hashCode = 0;
            if (obj.FieldValue != null)
                hashCode = obj.ContractID.GetHashCode() ^ obj.FieldGroupID.GetHashCode() ^ obj.FieldID.GetHashCode() ^ obj.FieldValue.ToLower().GetHashCode();
            else
                hashCode = obj.ContractID.GetHashCode() ^ obj.FieldGroupID.GetHashCode() ^ obj.FieldID.GetHashCode();

            return hashCode;
        }
    }
}
