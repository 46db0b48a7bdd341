/*
 * Describes one action of a field UI condition: what triggers it, by property code, field group,
 * field or formula, and what it does, by action code, formula and parameters.
 */
namespace CyleFen
{
    using System;
    
    public class FieldUIConditionAction
    {
        public System.Guid OrganizationIdentifier { get; set; }
        /// <summary>
        /// The key of this row is a string, while PK_FieldUICondition holds the long key of the
        /// parent condition.
        /// </summary>
        public string PK_FieldUIConditionAction { get; set; }
        public long PK_FieldUICondition { get; set; }
        public Nullable<int> TriggerPropertyCode { get; set; }
        public Nullable<long> TriggerFieldGroupID { get; set; }
        public Nullable<long> TriggerFieldID { get; set; }
        public string TriggerFormula { get; set; }
        public Nullable<int> ActionCode { get; set; }
        public string ActionFormula { get; set; }
        public string ActionParameters { get; set; }
    
        public virtual FieldGroup FieldGroup { get; set; }
        public virtual Field Field { get; set; }
        public virtual FieldUICondition FieldUICondition { get; set; }
    }
}
