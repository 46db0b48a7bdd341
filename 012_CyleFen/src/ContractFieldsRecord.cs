/*
 * Holds one record of field values for a contract, keyed by organization, contract, field group
 * and field, together with display and audit details. It owns the set of ContractField entries
 * that belong to the record and exposes it through ContractFields.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    
    public class ContractFieldsRecord
    {
        public ContractFieldsRecord()
        {
            // Starts with an empty HashSet so callers can add ContractField items without a null
            // check; adding the same instance twice leaves one copy.
            this.ContractFields = new HashSet<ContractField>();
        }
        public System.Guid OrganizationIdentifier { get; set; }
        public long ContractFieldsRecordsID { get; set; }
        public long ContractID { get; set; }
        public long FieldGroupID { get; set; }
        public long FieldID { get; set; }
        public long RecordCounter { get; set; }
        public string CultureId { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public bool Inactive { get; set; }
        public bool Locked { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public string ImageName { get; set; }
        public Nullable<int> ForeColor { get; set; }
        public Nullable<int> BackColor { get; set; }
    
        /// <summary>
        /// The setter replaces the whole collection, so code that assigns it takes over the set
        /// made by the constructor.
        /// </summary>
        public virtual ICollection<ContractField> ContractFields { get; set; }
    }
}
