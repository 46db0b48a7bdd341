/*
 * Grants a role view and edit rights on a field group, with audit details.
 */
namespace CyleFen
{
    using System;
    
    public class FieldGroupsRolesMAP
    {
        public int FieldGroupRoleID { get; set; }
        public long FieldGroupID { get; set; }
        public long RoleID { get; set; }
        /// <summary>
        /// Two independent flags, so a row can allow edit without view; this type does not enforce
        /// any link between them.
        /// </summary>
        public bool AllowView { get; set; }
        public bool AllowEdit { get; set; }
        public byte[] TS { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual FieldGroup FieldGroup { get; set; }
        public virtual Role Role { get; set; }
        public virtual User User { get; set; }
    }
}
