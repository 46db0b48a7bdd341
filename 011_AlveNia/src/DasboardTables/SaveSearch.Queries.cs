/*
 * Adds to the saved-search entry the stored query text, its culture, its root entity type and the
 * contracts it found, along with the constructors and lookups that move searches in and out of the
 * database. The public constructor builds an entry to be written and marks it New, and the
 * internal one rebuilds an entry from a database row. GetSavedSearchPhraseByID reads a search's
 * stored query and parses it as JSON into a SearchPhrase. SaveSearchs.Get loads a user's searches,
 * optionally with other users' shared ones and filtered by root entity type, ordered by name. Each
 * static method reuses a context passed in, or otherwise builds a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;

namespace AlveNia.DasboardTables
{
    public partial class SaveSearch
    {
        public string SearchQuery { get; set; }
        public string CultureId { get; set; }
        public long? RootEntityTypeID { get; set; }
        /// <summary>
        /// Filled only by the public constructor; the row constructor leaves it null.
        /// </summary>
        public List<SearchResultsContract> SearchResultsContracts { get; set; }

        /// <summary>
        /// A search to store: its query as the search page sends it, and the contracts it found.
        /// </summary>
        public SaveSearch(Guid OrganizationIdentifier, string Name, string Description, string SearchQuery, long UserId, string CultureId,
                          List<SearchResultsContract> SearchResultsContracts, bool Shared, long RootEntityTypeID)
        {
            this.OrganizationIdentifier = OrganizationIdentifier;
            this.Name = Name;
            this.Description = Description;
            this.SearchQuery = SearchQuery;
            this.UserId = UserId;
            this.CultureId = CultureId;
            // The list is kept as given; DataHandler's single-search save adds one result row for
            // each of its items.
            this.SearchResultsContracts = SearchResultsContracts;
            this.Shared = Shared;
            this.RootEntityTypeID = RootEntityTypeID;
            // DataHandler's list save skips New entries, so an entry built here is written through
            // the single-search save instead.
            New = true;
        }

        internal SaveSearch(CyleFen.SaveSearch efSearch)
        {
            ID = efSearch.SearchId;
            OrganizationIdentifier = efSearch.OrganizationIdentifier;
            Name = efSearch.Name;
            Description = efSearch.Description;
            SearchQuery = efSearch.SearchQuery;
            // The row's user is nullable; a row without one gets user 0.
            UserId = efSearch.UserId ?? 0;
            CultureId = efSearch.CultureId;
            // The row's flag is nullable; only true counts as shared, while null and false both
            // give false.
            Shared = efSearch.Shared == true;
            RootEntityTypeID = efSearch.RootEntityTypeID;
        }

        public static string GetSavedSearchPhraseString(long SearchID, object contextOrConnectionString = null)
        {
            // An argument that is already a context is reused; anything else, null included, goes
            // through Utilities.getTestEnvName to build a new context.
            CyleFen.TopContractsV01Entities context = contextOrConnectionString is CyleFen.TopContractsV01Entities ? (CyleFen.TopContractsV01Entities)contextOrConnectionString : new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // Gives null when no search has the ID.
            return context.SaveSearches.Where(s => s.SearchId == SearchID).Select(s => s.SearchQuery).FirstOrDefault();
        }

        public static SearchPhrase GetSavedSearchPhraseByID(long SearchID, object contextOrConnectionString = null)
        {
            // The query stored with the search is JSON text, parsed back here into the
            // SearchPhrase it was saved from.
            return JsonHelper.JsonDeserialize<SearchPhrase>(GetSavedSearchPhraseString(SearchID, contextOrConnectionString));
        }
    }

    /// <summary>
    /// The saved searches of a user, with the ones other users share when asked.
    /// </summary>
    public class SaveSearchs : SysTableBase<SaveSearch>
    {
        public static SaveSearchs Get(SystemTables.User user, bool IncludeInactiveEntries, bool UseDisplayOrder, bool IncludeAllLanguages, string CultureIdentifier, bool IncludeSharedSearches = false, object contextOrConnectionString = null)
        {
            // Passes root entity type 0, which the overload below treats as taking every type.
            return Get(user, 0, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier, IncludeSharedSearches, contextOrConnectionString);
        }

        /// <summary>
        /// A root entity type of 0 or less takes the searches of every type.
        /// </summary>
        public static SaveSearchs Get(SystemTables.User user, long rootEntityTypeID, bool IncludeInactiveEntries, bool UseDisplayOrder, bool IncludeAllLanguages, string CultureIdentifier, bool IncludeSharedSearches = false, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = contextOrConnectionString is CyleFen.TopContractsV01Entities ? (CyleFen.TopContractsV01Entities)contextOrConnectionString : new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // user.ID is nullable; a user without an ID makes .Value throw
            // InvalidOperationException.
            long userID = user.ID.Value;
            SaveSearchs result = new SaveSearchs() { IncludeInactiveEntries = IncludeInactiveEntries, UseDisplayOrder = UseDisplayOrder, IncludeAllLanguages = IncludeAllLanguages, CultureIdentifier = CultureIdentifier };
            // A row passes when it is the user's own, shared or not, or when shared searches are
            // asked for and it is shared; it must also match the root type unless that is 0 or
            // less. Example: type 5 keeps only rows of type 5 and drops rows with no type. Sorting
            // runs in the database, and the first ToList runs the query there, so the SaveSearch
            // constructor is applied in memory to the rows it returns.
            result.Entries = context.SaveSearches.Where(s => (s.UserId == userID || (IncludeSharedSearches && s.Shared == true))
                                                            && (rootEntityTypeID <= 0 || s.RootEntityTypeID == rootEntityTypeID))
                                                 .OrderBy(s => s.Name).ToList().Select(s => new SaveSearch(s)).ToList();
            return result;
        }
    }
}
