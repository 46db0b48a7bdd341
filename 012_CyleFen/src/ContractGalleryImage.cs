/*
 * Describes one image in a contract gallery: its title, description and file location, with audit
 * details. It implements the EFContractRelatedEntryWithUpdate members by forwarding each one to
 * its own properties, so shared code can handle images the same way it handles galleries.
 */
namespace CyleFen
{
    using System;
    
    public class ContractGalleryImage : EFContractRelatedEntryWithUpdate
    {
        #region EFContractRelatedEntryWithUpdate implementation

        public override long? EntryIdentifier
        {
            get { return (long)this.GalleryImageID; }
            // Assigning null throws InvalidOperationException, because the cast unwraps the
            // nullable before it is stored.
            set { this.GalleryImageID = (long)value; }
        }
        public override long ParentIdentifier
        {
            // The parent here is the gallery, not the contract. Code that walks up from an image
            // through ParentIdentifier reaches a ContractGallery and must read that gallery's
            // ParentIdentifier to get the contract.
            get { return this.GalleryID; }
            set { this.GalleryID = value; }
        }
        public override long UpdatingUserID
        {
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

        public long GalleryImageID { get; set; }
        public long GalleryID { get; set; }
        public string ImageTitle { get; set; }
        public string ImageDescription { get; set; }
        /// <summary>
        /// The file name and its directory are stored in separate properties.
        /// </summary>
        public string FileName { get; set; }
        public string FileDirectory { get; set; }
        public System.DateTime AddedOn { get; set; }
        public System.DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
    
        public virtual ContractGallery ContractGallery { get; set; }
        public virtual User User { get; set; }
    }
}
