namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    

    
    
    public class ContractTodo : EFContractRelatedEntryWithUpdate
    {
        public override long? EntryIdentifier
        {
            get { return TodoID; }
            set { TodoID = (int) value.Value; }
        }

        public override long ParentIdentifier
        {
            get { return ContractID; }
            set { ContractID = value; }
        }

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

        public ContractTodo()
        {
            ContractTodoRecipients = new HashSet<ContractTodoRecipient>();
            ContractTodoUnits = new HashSet<ContractTodoUnit>();
            DoneTodos = new HashSet<DoneTodo>();
        }
    
        public long TodoID { get; set; }
        public long ContractID { get; set; }
        public Nullable<long> ActivityID { get; set; }
        public Nullable<long> TodoTypeID { get; set; }
        public Nullable<System.Guid> CustomAlertGUID { get; set; }
        /// <summary>
        /// MsgTypeID is non-nullable, so an unset value reads 0 rather than null.
        /// </summary>
        public long MsgTypeID { get; set; }
        public Nullable<System.DateTime> TodoDate { get; set; }
        public Nullable<System.DateTime> TodoTime { get; set; }
        public bool Done { get; set; }
        public System.DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public string TodoCronTrigger { get; set; }
        public Nullable<long> SourceContractFieldGroupFieldID { get; set; }
        public string AlertTitle { get; set; }
        public string AlertDescription { get; set; }
    
        public virtual ContractActivity ContractActivity { get; set; }
        public virtual ContractField ContractField { get; set; }
        public virtual Contract Contract { get; set; }
        public virtual ICollection<ContractTodoRecipient> ContractTodoRecipients { get; set; }
        public virtual MsgType MsgType { get; set; }
        public virtual TodoType TodoType { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<ContractTodoUnit> ContractTodoUnits { get; set; }
        public virtual ICollection<DoneTodo> DoneTodos { get; set; }
    }
}
