/*
 * Maps a source field group to a target field group within one contract type. Its two flags
 * control copying of that group when a contract is cloned, and it carries audit details.
 */
namespace CyleFen
{
    using System;
    
    public class ContractTypesFieldGroupsMapForCloning
    {
        public System.Guid OrganizationIdentifier { get; set; }
        public long PK_ContractTypesFieldGroupsMapForCloning { get; set; }
        public long ContractTypeID { get; set; }
        public long FromFieldGroupID { get; set; }
        public long ToFieldGroupID { get; set; }
        /// <summary>
        /// OnCloneAllowCopy and OnCloneEnforceCopy are independent booleans, so a row can set
        /// either one, both or neither.
        /// </summary>
        public bool OnCloneAllowCopy { get; set; }
        public bool OnCloneEnforceCopy { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual ContractType ContractType { get; set; }
        public virtual FieldGroup FieldGroup { get; set; }
        /// <summary>
        /// FieldGroup and FieldGroup1 are two separate navigations to FieldGroup.
        /// </summary>
        public virtual FieldGroup FieldGroup1 { get; set; }
        public virtual User User { get; set; }
    }
}
