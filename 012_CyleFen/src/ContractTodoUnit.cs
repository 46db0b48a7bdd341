namespace CyleFen
{
    using System;
    using System.Data.Entity;
    

    
    
    public class ContractTodoUnit : EFContractRelatedEntryWithUpdate
    {
        /// <summary>
        /// The entry is UnitID, the same column that Organization exposes as its EntryIdentifier;
        /// the setter narrows through int first.
        /// </summary>
        public override long? EntryIdentifier
        {
            get { return UnitID; }
            set { UnitID = (int) value.Value; }
        }

        public override long ParentIdentifier
        {
            get { return TodoID; }
            set { TodoID = value; }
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

        public long TodoUnitID { get; set; }
        public long TodoID { get; set; }
        public long UnitID { get; set; }
        public DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public byte[] TS { get; set; }
        public Guid OrganizationIdentifier { get; set; }
    
        public virtual ContractTodo ContractTodo { get; set; }
        public virtual Organization Organization { get; set; }
    }
}
