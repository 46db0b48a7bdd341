namespace CyleFen
{
    /// <summary>
    /// A category (contract type, CategoryID) a status that is not mapped to all applies to.
    /// </summary>
    public class StatusesCategoryMap
    {
        public int ID { get; set; }
        public long StatusID { get; set; }
        public long CategoryID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }

        public virtual ContractType ContractType { get; set; }
        public virtual Status Status { get; set; }
    }
}
