/*
 * Links a contract type to a unit within an organization, with audit details.
 */
namespace CyleFen
{
    using System;
    
    public class ContractTypesUnitsMAP
    {
        public long PK_ContractTypesUnits { get; set; }
        public long ContractTypeID { get; set; }
        /// <summary>
        /// UnitID has no navigation of its own here; the only related entities are ContractType,
        /// Organization and User.
        /// </summary>
        public long UnitID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual ContractType ContractType { get; set; }
        public virtual Organization Organization { get; set; }
        public virtual User User { get; set; }
    }
}
