/*
 * Document row attached to a contract, holding its name, description, file type, text and file
 * location, and exposing its key, contract, organization and update stamp through
 * EFContractRelatedEntryWithUpdate.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    

    

    public class ContractDoc : EFContractRelatedEntryWithUpdate
    {
        /// <summary>
        /// Only ContractFields is initialized; the single references ContractField, Contract and
        /// User stay null until set or loaded.
        /// </summary>
        public ContractDoc()
        {
            ContractFields = new HashSet<ContractField>();
        }

        public long DocumentID { get; set; }
        public long ContractID { get; set; }
        public string DocName { get; set; }
        public string DocDescription { get; set; }
        public string FileType { get; set; }
        public string DocText { get; set; }
        public string FileName { get; set; }
        public string FileDirectory { get; set; }
        public DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public Guid OrganizationIdentifier { get; set; }
        /// <summary>
        /// Nullable, so a document need not point at a contract field; the single ContractField
        /// reference sits beside a ContractFields collection of the same type.
        /// </summary>
        public long? SourceContractFieldGroupFieldID { get; set; }
        public virtual ContractField ContractField { get; set; }
        public virtual Contract Contract { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<ContractField> ContractFields { get; set; }

        /// <summary>
        /// Returns DocumentID unchanged; unlike ContractApplication the setter does not narrow
        /// through int, but a null value still throws from value.Value.
        /// </summary>
        public override long? EntryIdentifier
        {
            get { return DocumentID; }
            set { DocumentID = value.Value; }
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
