namespace CyleFen
{
    using System;
    using System.Data.Entity;
    

    
    
    public class ContractTodoRecipient : EFContractRelatedEntryWithUpdate
    {
        public override long? EntryIdentifier
        {
            get { return UserID; }
            // The int cast wraps ids above 2147483647, and null throws.
            set { UserID = (int) value.Value; }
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

        public long TodoRecipientID { get; set; }
        public long TodoID { get; set; }
        public long UserID { get; set; }
        public System.DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public byte[] TS { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
    
        public virtual ContractTodo ContractTodo { get; set; }
        public virtual User User { get; set; }
        /// <summary>
        /// User and User1 both point to users; their roles are not set by this class.
        /// </summary>
        public virtual User User1 { get; set; }
    }
}
