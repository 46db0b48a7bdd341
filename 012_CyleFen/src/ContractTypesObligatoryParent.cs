/*
 * Records that a contract type requires a parent of a given contract type, with audit details.
 */
namespace CyleFen
{
    using System;
    
    public class ContractTypesObligatoryParent
    {
        public long PK_ContractTypesObligatoryParents { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public long ContractTypeID { get; set; }
        public long ParentContractTypeID { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual ContractType ContractType { get; set; }
        /// <summary>
        /// ContractType and ContractType1 are two separate navigations to ContractType.
        /// </summary>
        public virtual ContractType ContractType1 { get; set; }
        public virtual User User { get; set; }
    }
}
