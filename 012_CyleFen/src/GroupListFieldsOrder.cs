/*
 * Sets the position of a field within a field group's list, with a flag for mapping to the group
 * and audit details.
 */
namespace CyleFen
{
    using System;
    
    public class GroupListFieldsOrder
    {
        public long PK_GroupListFieldsOrder { get; set; }
        public long FieldGroupID { get; set; }
        public long FieldID { get; set; }
        /// <summary>
        /// A plain int, so this type does not check that positions are unique or contiguous.
        /// </summary>
        public int FieldOrderIndex { get; set; }
        public bool MapToGroup { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual FieldGroup FieldGroup { get; set; }
        public virtual Field Field { get; set; }
        public virtual User User { get; set; }
    }
}
