/*
 * Records that the unit UnitID may create contracts of type ContractTypeID, with creation and
 * update stamps; it holds an Organization reference but no unit reference.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CyleFen
{
    public class UnitsAllowCreateContractType
    {
        public System.Guid OrganizationIdentifier { get; set; }
        public long PK_UnitsAllowCreateContractTypes { get; set; }
        public long UnitID { get; set; }
        public long ContractTypeID { get; set; }
        /// <summary>
        /// Both stamps are nullable, so a row may have no creation or update time.
        /// </summary>
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual ContractType ContractType { get; set; }
        public virtual Organization Organization { get; set; }
        public virtual User User { get; set; }
    }
}
