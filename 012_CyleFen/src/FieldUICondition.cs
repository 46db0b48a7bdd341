/*
 * Defines a UI condition on a field as a formula string, with ordering, state and audit details.
 * It owns the actions run for the condition and its descriptions in each language.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    
    public class FieldUICondition
    {
        public FieldUICondition()
        {
            // Both collections start empty so actions and translations can be added right after
            // construction.
            this.FieldUIConditionActions = new HashSet<FieldUIConditionAction>();
            this.FieldUIConditionsLNGs = new HashSet<FieldUIConditionsLNG>();
        }
    
        public System.Guid OrganizationIdentifier { get; set; }
        public long PK_FieldUICondition { get; set; }
        public long FieldID { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public bool Inactive { get; set; }
        public bool Locked { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
        /// <summary>
        /// Kept as a string; this type does not evaluate it.
        /// </summary>
        public string ConditionFormula { get; set; }
    
        public virtual Field Field { get; set; }
        public virtual ICollection<FieldUIConditionAction> FieldUIConditionActions { get; set; }
        public virtual ICollection<FieldUIConditionsLNG> FieldUIConditionsLNGs { get; set; }
    }
}
