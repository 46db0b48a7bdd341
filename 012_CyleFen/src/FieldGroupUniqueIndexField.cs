/*
 * Names one field of one field group as a member of a unique index.
 */
namespace CyleFen
{
    using System;
    
    public class FieldGroupUniqueIndexField
    {
        public System.Guid OrganizationIdentifier { get; set; }
        public long PK_FieldGroupUniqueIndexFields { get; set; }
        public long FieldGroupUniqueIndexID { get; set; }
        public long FieldGroupID { get; set; }
        public long FieldID { get; set; }
    
        public virtual FieldGroup FieldGroup { get; set; }
        public virtual FieldGroupUniqueIndex FieldGroupUniqueIndex { get; set; }
        public virtual Field Field { get; set; }
    }
}
