/*
 * An entity row for a saved search, holding its name, query text, culture, sharing flag and root
 * entity type, with the dashboard elements that show it and the contracts it stored. Owner,
 * updater and root type are optional relations, since UserId, UpdateUserID and RootEntityTypeID
 * are all nullable.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A saved search: its query (JSON) or the contracts it found. User is the owner (UserId),
    /// User1 the last updater (UpdateUserID).
    /// </summary>
    public class SaveSearch
    {
        public SaveSearch()
        {
            // Both child sets start empty, so elements and result rows can be attached before the
            // search is first saved.
            this.DashboardElements = new HashSet<DashboardElement>();
            this.SearchResultsContracts = new HashSet<SearchResultsContract>();
        }

        public long SearchId { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SearchQuery { get; set; }
        public Nullable<long> UserId { get; set; }
        public string CultureId { get; set; }
        public Nullable<bool> Shared { get; set; }
        /// <summary>
        /// The foreign key of the ContractType navigation: the type the search starts from.
        /// </summary>
        public Nullable<long> RootEntityTypeID { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
        public byte[] TS { get; set; }

        public virtual AppSetting AppSetting { get; set; }
        public virtual ContractType ContractType { get; set; }
        public virtual User User { get; set; }
        public virtual User User1 { get; set; }
        public virtual ICollection<DashboardElement> DashboardElements { get; set; }
        public virtual ICollection<SearchResultsContract> SearchResultsContracts { get; set; }
    }
}
