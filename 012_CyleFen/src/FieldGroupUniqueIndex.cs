/*
 * Defines a unique index over fields in field groups, with ordering, state and audit details. It
 * owns the fields that make up the index and its descriptions in each language.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    
    public class FieldGroupUniqueIndex
    {
        public FieldGroupUniqueIndex()
        {
            // Both collections start empty so fields and translations can be added right after
            // construction.
            this.FieldGroupUniqueIndexesLNGs = new HashSet<FieldGroupUniqueIndexesLNG>();
            this.FieldGroupUniqueIndexFields = new HashSet<FieldGroupUniqueIndexField>();
        }
    
        /// <summary>
        /// The key of this index; FieldGroupUniqueIndexField and FieldGroupUniqueIndexesLNG point
        /// back to it through FieldGroupUniqueIndexID.
        /// </summary>
        public long PK_FieldGroupUniqueIndexes { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public bool Inactive { get; set; }
        public bool Locked { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual AppSetting AppSetting { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<FieldGroupUniqueIndexesLNG> FieldGroupUniqueIndexesLNGs { get; set; }
        public virtual ICollection<FieldGroupUniqueIndexField> FieldGroupUniqueIndexFields { get; set; }
    }
}
