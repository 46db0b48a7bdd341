/*
 * Describes a named gallery attached to a contract, with its images, creation time and last
 * update. It also implements the EFContractRelatedEntryWithUpdate members by forwarding each one
 * to a property of its own, so shared code can read or write the id, parent contract, updater,
 * update date and organization without knowing this type. Because each override reads and writes
 * the matching property, both names always show the same value.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    
    public class ContractGallery : EFContractRelatedEntryWithUpdate
	{

        #region EFContractRelatedEntryWithUpdate implementation

        public override long? EntryIdentifier
        {
            get { return (long)this.GalleryID; }
            // The cast unwraps the nullable argument, so assigning null here throws
            // InvalidOperationException instead of clearing GalleryID.
            set { this.GalleryID = (long)value; }
        }
        public override long ParentIdentifier
        {
            get { return this.ContractID; }
            set { this.ContractID = value; }
        }
        public override long UpdatingUserID
        {
            // UpdateUserID and UpdateDate are non-nullable here, so these casts change nothing and
            // the getters cannot fail.
            get { return (long)this.UpdateUserID; }
            set { this.UpdateUserID = value; }
        }
        public override DateTime UpdatingDate
        {
            get { return (DateTime)this.UpdateDate; }
            set { this.UpdateDate = value; }
        }

        public override Guid TheOrganizationIdentifier
        {
            get
            {
                return this.OrganizationIdentifier;
            }

            set
            {
                this.OrganizationIdentifier = value;
            }
        }

        #endregion

        public ContractGallery()
        {
            // Starts with an empty image set so images can be added right after construction.
            this.ContractGalleryImages = new HashSet<ContractGalleryImage>();
        }

        public long GalleryID { get; set; }
        public long ContractID { get; set; }
        public string GalleryName { get; set; }
        public string GalleryDescription { get; set; }
        public string ExternalID { get; set; }
        /// <summary>
        /// CreatedOn has no counterpart among the overrides above, so shared code working through
        /// the base members never sees it.
        /// </summary>
        public System.DateTime CreatedOn { get; set; }
        public System.DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public byte[] TS { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
    
        public virtual Contract Contract { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<ContractGalleryImage> ContractGalleryImages { get; set; }
    }
}
