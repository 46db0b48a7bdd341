/*
 * Links an application to a contract and exposes that link through
 * EFContractRelatedEntryWithUpdate, with each override passing straight through to a column.
 */
namespace CyleFen
{
    using System;
    using System.Data.Entity;
    

    

    public class ContractApplication : EFContractRelatedEntryWithUpdate
    {
        public long ContractAppID { get; set; }
        public long ApplicationID { get; set; }
        public long ContractID { get; set; }
        public System.DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public byte[] TS { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
    
        public virtual Application Application { get; set; }
        public virtual Contract Contract { get; set; }

        /// <summary>
        /// The entry is identified by ApplicationID, not by ContractAppID. The setter casts to int
        /// before storing into the long column, so under unchecked arithmetic 4294967301 is stored
        /// as 5, and a null value throws InvalidOperationException from value.Value.
        /// </summary>
        public override long? EntryIdentifier
        {
            get { return ApplicationID; }
            set { ApplicationID = (int) value.Value; }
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
    }
}
