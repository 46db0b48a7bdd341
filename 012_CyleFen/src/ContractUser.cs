/*
 * Assigns a user to a contract with a role and an optional owner flag, and exposes the assignment
 * through EFContractRelatedEntryWithUpdate.
 */
namespace CyleFen
{
    using System;



    public class ContractUser : EFContractRelatedEntryWithUpdate
    {
        /// <summary>
        /// The class has no key column of its own, so through these overrides an assignment is told
        /// apart only by UserID and ContractID; the setter narrows through int before storing.
        /// </summary>
        public override long? EntryIdentifier
        {
            get { return UserID; }
            set { UserID = (int) value.Value; }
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

        public long ContractID { get; set; }
        public long UserID { get; set; }
        public long RoleID { get; set; }
        public DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public byte[] TS { get; set; }
        public Guid OrganizationIdentifier { get; set; }
        public long? SourceContractFieldGroupFieldID { get; set; }
        /// <summary>
        /// IsOwner is bool?, so null is a third state besides true and false.
        /// </summary>
        public bool? IsOwner { get; set; }
        public virtual ContractField ContractField { get; set; }
        public virtual Contract Contract { get; set; }
        public virtual Role Role { get; set; }
        public virtual User User { get; set; }
        public virtual User User1 { get; set; }
    }
}
