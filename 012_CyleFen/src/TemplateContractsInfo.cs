/*
 * Holds the clone settings of the contract ContractID: allow and enforce flag pairs for documents,
 * users, events and all field groups, an optional default event type, and creation and update
 * stamps. No code here links the flags, so enforce may be true while allow is false.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CyleFen
{
    public class TemplateContractsInfo
    {
        public System.Guid OrganizationIdentifier { get; set; }
        public long PK_TemplateContractsInfo { get; set; }
        public long ContractID { get; set; }
        public bool OnCloneAllowCopyDocuments { get; set; }
        public bool OnCloneEnforceCopyDocuments { get; set; }
        public bool OnCloneAllowCopyUsers { get; set; }
        public bool OnCloneEnforceCopyUsers { get; set; }
        public bool OnCloneAllowCopyEvents { get; set; }
        public bool OnCloneEnforceCopyEvents { get; set; }
        /// <summary>
        /// Null means no default event type is stored; the EventType reference below is a separate
        /// property and starts null.
        /// </summary>
        public Nullable<long> OnCloneDefaultEventTypeForBaseEvent { get; set; }
        public bool OnCloneEnforceEventTypeAsBase { get; set; }
        public bool OnCloneAllowCopyAllFieldGroups { get; set; }
        public bool OnCloneEnforceCopyAllFieldGroups { get; set; }
        /// <summary>
        /// Both stamps are nullable and nothing here fills them, so they stay unset until a caller
        /// assigns them.
        /// </summary>
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual Contract Contract { get; set; }
        public virtual EventType EventType { get; set; }
        public virtual User User { get; set; }
    }
}
