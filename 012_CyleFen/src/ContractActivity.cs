/*
 * Activity row attached to a contract, with recurrence columns and links to users, fields, to-dos
 * and done to-dos. It maps its own columns onto the abstract members of
 * EFContractRelatedEntryWithUpdate, so code written against that base can read and write the
 * activity's identity, owning contract, organization and update stamp without knowing the concrete
 * type. Each override passes straight through to one column with no validation.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;



    public class ContractActivity : EFContractRelatedEntryWithUpdate
    {
        /// <summary>
        /// The collections start empty so relations can be added to an unsaved activity; the
        /// ContractField, Contract, EventType and User references stay null.
        /// </summary>
        public ContractActivity()
        {
            ContractActivityUsers = new HashSet<ContractActivityUser>();
            ContractFields = new HashSet<ContractField>();
            ContractTodos = new HashSet<ContractTodo>();
            DoneTodos = new HashSet<DoneTodo>();
        }

        public long ActivityID { get; set; }
        public long ContractID { get; set; }
        public string ActivityName { get; set; }
        public string ActivityDescription { get; set; }
        public Nullable<long> ActivityTypeID { get; set; }
        public Nullable<long> EventTypeID { get; set; }
        public DateTime ActivityStart { get; set; }
        public Nullable<DateTime> ActivityEnd { get; set; }
        public bool? Outbound { get; set; }
        public DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        /// <summary>
        /// All recurrence columns are nullable, so an unset flag reads null rather than false;
        /// RecurringMonthlyDay through RecurringYearlyDay are short?.
        /// </summary>
        public bool? RecurringDaily { get; set; }
        public bool? RecurringWeekly { get; set; }
        public bool? RecurringMonthly { get; set; }
        public bool? RecurringYearly { get; set; }
        public int? RecurringEvery { get; set; }
        public bool? RecurringWeeklySunday { get; set; }
        public bool? RecurringWeeklyMonday { get; set; }
        public bool? RecurringWeeklyTuesday { get; set; }
        public bool? RecurringWeeklyWednesday { get; set; }
        public bool? RecurringWeeklyThursday { get; set; }
        public bool? RecurringWeeklyFriday { get; set; }
        public bool? RecurringWeeklySaturday { get; set; }
        public short? RecurringMonthlyDay { get; set; }
        public short? RecurringWeekIndex { get; set; }
        public short? RecurringWeekDay { get; set; }
        public short? RecurringYearlyMonth { get; set; }
        public short? RecurringYearlyDay { get; set; }
        public int? RecurringNumOccurances { get; set; }
        public DateTime? RecurringEndDate { get; set; }
        public Guid OrganizationIdentifier { get; set; }
        public long? SourceContractFieldGroupFieldID { get; set; }
        public virtual ContractField ContractField { get; set; }
        public virtual Contract Contract { get; set; }
        public virtual EventType EventType { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<ContractActivityUser> ContractActivityUsers { get; set; }
        public virtual ICollection<ContractField> ContractFields { get; set; }
        public virtual ICollection<ContractTodo> ContractTodos { get; set; }
        public virtual ICollection<DoneTodo> DoneTodos { get; set; }

        /// <summary>
        /// The getter widens ActivityID to long?, so it never returns null; the setter unwraps
        /// value.Value, which throws InvalidOperationException when given null.
        /// </summary>
        public override long? EntryIdentifier
        {
            get { return ActivityID; }
            set { ActivityID = value.Value; }
        }

        /// <summary>
        /// The parent of an activity is its contract, so ParentIdentifier reads and writes
        /// ContractID directly.
        /// </summary>
        public override long ParentIdentifier
        {
            get { return ContractID; }
            set { ContractID = value; }
        }

        /// <summary>
        /// UpdateUserID and UpdateDate are non-nullable here, so these overrides copy values
        /// straight through with no default substitution.
        /// </summary>
        public override long UpdatingUserID
        {
            get { return UpdateUserID; }
            set { UpdateUserID = value; }
        }

        public override DateTime UpdatingDate
        {
            get { return UpdateDate; }
            set { UpdateDate = value; }
        }

        public override Guid TheOrganizationIdentifier
        {
            get { return OrganizationIdentifier; }
            set { OrganizationIdentifier = value; }
        }
    }
}
