/*
 * Stores one field value of a contract, keyed by ContractFieldGroupFieldID and tied to a contract,
 * field group and field. The value can sit in several typed columns: FieldValue as text,
 * FieldValueNumeric as float, FieldValueDate and FieldValueTime as dates, plus links to an event,
 * user, document, contract or other contract field. Its EFContractRelatedEntryWithUpdate overrides
 * differ from the other entries because the update columns here are nullable and are read through
 * fallbacks.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    

    

    public class ContractField : EFContractRelatedEntryWithUpdate
    {
        /// <summary>
        /// The entry identifier is FieldID, not the row key ContractFieldGroupFieldID. The setter
        /// narrows through int, so under unchecked arithmetic 4294967301 becomes 5, and a null
        /// value throws from value.Value.
        /// </summary>
        public override long? EntryIdentifier
        {
            get { return FieldID; }
            set { FieldID = (int) value.Value; }
        }

        public override long ParentIdentifier
        {
            get { return ContractID; }
            set { ContractID = value; }
        }

        /// <summary>
        /// A null UpdateUserID reads as -1. Writing that value back stores -1 rather than null, so
        /// a read followed by a write changes the column.
        /// </summary>
        public override long UpdatingUserID
        {
            get { return UpdateUserID ?? -1; }
            set { UpdateUserID = value; }
        }

        /// <summary>
        /// A null UpdateDate reads as DateTime.MinValue; as with UpdatingUserID, writing the read
        /// value back replaces null with that minimum.
        /// </summary>
        public override DateTime UpdatingDate
        {
            get { return UpdateDate ?? DateTime.MinValue; }
            set { UpdateDate = value; }
        }

        public override Guid TheOrganizationIdentifier
        {
            get { return OrganizationIdentifier; }
            set { OrganizationIdentifier = value; }
        }

        /// <summary>
        /// Every collection starts empty; ContractActivity, ContractDoc, ContractField1, Contract
        /// and the other single references stay null.
        /// </summary>
        public ContractField()
        {
            ContractActivities = new HashSet<ContractActivity>();
            ContractDocs = new HashSet<ContractDoc>();
            ContractFields1 = new HashSet<ContractField>();
            ContractTodos = new HashSet<ContractTodo>();
            ContractUsers = new HashSet<ContractUser>();
        }
    
        public long ContractFieldGroupFieldID { get; set; }
        public long ContractID { get; set; }
        public long FieldGroupID { get; set; }
        public long FieldID { get; set; }
        public string FieldValue { get; set; }
        public string Remarks { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public Nullable<long> RecordCounter { get; set; }
        /// <summary>
        /// A float keeps only about seven significant digits, so 123456789 is held as 123456792.
        /// </summary>
        public Nullable<float> FieldValueNumeric { get; set; }
        public Nullable<System.DateTime> FieldValueDate { get; set; }
        public Nullable<System.DateTime> FieldValueTime { get; set; }
        public Nullable<long> FieldCurrencyID { get; set; }
        public Nullable<long> LinkedEventID { get; set; }
        public Nullable<long> LinkedUserID { get; set; }
        public Nullable<long> LinkedDocumentID { get; set; }
        public Nullable<long> LinkedContractID { get; set; }
        public Nullable<long> LinkedContractFieldID { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
        public Nullable<bool> IsGroupSummary { get; set; }
        public Nullable<bool> IsContractSummary { get; set; }
        public Nullable<int> FieldColumNumber { get; set; }
        public Nullable<long> CatalogFieldID { get; set; }
        public Guid OrganizationIdentifier { get; set; }
        public Nullable<float> CurrencyBaseRate { get; set; }
        public Nullable<System.DateTime> CurrencyBaseDate { get; set; }
        public Nullable<long> FieldIndexTypeID { get; set; }
        public Nullable<float> IndexTypeBaseRate { get; set; }
        public Nullable<System.DateTime> IndexTypeBaseDate { get; set; }
        public string CultureId { get; set; }
        public Nullable<long> ContractFieldsRecordsID { get; set; }
        public Nullable<bool> TreatAsSingleRecord { get; set; }

        public virtual ICollection<ContractActivity> ContractActivities { get; set; }
        public virtual ContractActivity ContractActivity { get; set; }
        public virtual ICollection<ContractDoc> ContractDocs { get; set; }
        public virtual ContractDoc ContractDoc { get; set; }
        /// <summary>
        /// ContractFields1 and ContractField1 have ContractField as their type, so one field row
        /// can hold a single ContractField reference and a collection of others.
        /// </summary>
        public virtual ICollection<ContractField> ContractFields1 { get; set; }
        public virtual ContractField ContractField1 { get; set; }
        public virtual ContractFieldsRecord ContractFieldsRecord { get; set; }
        public virtual Contract Contract { get; set; }
        public virtual Currency Currency { get; set; }
        public virtual FieldGroup FieldGroup { get; set; }
        public virtual Field Field { get; set; }
        public virtual Field Field1 { get; set; }
        public virtual IndexType IndexType { get; set; }
        public virtual Language Language { get; set; }
        public virtual User User { get; set; }
        public virtual User User1 { get; set; }
        public virtual ICollection<ContractTodo> ContractTodos { get; set; }
        public virtual ICollection<ContractUser> ContractUsers { get; set; }
    }
}
