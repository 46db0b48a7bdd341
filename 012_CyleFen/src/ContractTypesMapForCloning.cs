/*
 * Maps a source contract type to a target contract type for cloning, with audit details.
 */
namespace CyleFen
{
    using System;
    
    public class ContractTypesMapForCloning
    {
        public System.Guid OrganizationIdentifier { get; set; }
        public long PK_ContractTypesMapForCloning { get; set; }
        public long FromContractTypeID { get; set; }
        /// <summary>
        /// Nullable while FromContractTypeID is not, so a row can name a source type that has no
        /// target.
        /// </summary>
        public Nullable<long> ToContractTypeID { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual ContractType ContractType { get; set; }
        public virtual ContractType ContractType1 { get; set; }
        public virtual User User { get; set; }
    }
}
