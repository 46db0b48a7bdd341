/*
 * Holds one cloning rule for the contract ContractID. The rule pairs a from and a to field group
 * id and has two flags that allow or enforce copying on clone, plus creation and update stamps;
 * the class only carries values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CyleFen
{
    public class TemplateContractsFieldGroupsMapForCloning
    {
        public System.Guid OrganizationIdentifier { get; set; }
        public long PK_TemplateContractsFieldGroupsMapForCloning { get; set; }
        public long ContractID { get; set; }
        public long FromFieldGroupID { get; set; }
        public long ToFieldGroupID { get; set; }
        public bool OnCloneAllowCopy { get; set; }
        public bool OnCloneEnforceCopy { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual Contract Contract { get; set; }
        public virtual FieldGroup FieldGroup { get; set; }
        /// <summary>
        /// FieldGroup and FieldGroup1 are two references of the same type; nothing in this class
        /// says which belongs to FromFieldGroupID and which to ToFieldGroupID.
        /// </summary>
        public virtual FieldGroup FieldGroup1 { get; set; }
        public virtual User User { get; set; }
    }
}
