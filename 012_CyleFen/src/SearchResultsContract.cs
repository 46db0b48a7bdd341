/*
 * One stored hit of a saved search, with its own key SearchContractId, so the pair of SearchId and
 * ContractId is not the key. Both relations are required because both IDs are non-nullable, and
 * Contract has no collection back to these rows.
 */
namespace CyleFen
{
    using System;

    /// <summary>
    /// One contract found by a saved search.
    /// </summary>
    public class SearchResultsContract
    {
        public long SearchContractId { get; set; }
        public long SearchId { get; set; }
        public long ContractId { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }

        public virtual Contract Contract { get; set; }
        public virtual SaveSearch SaveSearch { get; set; }
        public virtual User User { get; set; }
    }
}
