/*
 * Places a field group on a contract type and sets how it is shown: its order, whether it shows
 * independently, whether it is hidden from the contract or its summary, and a maximum page size.
 */
namespace CyleFen
{
    using System;
    
    public class FieldGroupsContractTypesMAP
    {
        public int FieldGroupContractTypeID { get; set; }
        public long FieldGroupID { get; set; }
        public long ContractTypeID { get; set; }
        public byte[] TS { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        /// <summary>
        /// Nullable flags, so each may be true, false or unset.
        /// </summary>
        public Nullable<bool> DisplayIndependent { get; set; }
        public Nullable<bool> HideFromContractSummary { get; set; }
        public Nullable<bool> HideFromContract { get; set; }
        /// <summary>
        /// Nullable long, so a row may leave the page size unset.
        /// </summary>
        public Nullable<long> MaxPageSize { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual ContractType ContractType { get; set; }
        public virtual FieldGroup FieldGroup { get; set; }
        public virtual User User { get; set; }
    }
}
