/*
 * Wraps a stored gallery image for callers and, at construction, adds a public URL and a readable
 * file size taken from the file on disk. The base constructor sets the entry ID and audit data.
 * Updates through this class write nothing, because the gallery's own update handles the image
 * fields.
 */
using System;
using CyleFen;
using TopContractsStorage;
using System.IO;
using BelneVio.Diagnostics;
using System.Diagnostics;

namespace AlveNia
{
    #region Contract Image Gallery
    public class ContractGalleryImage : ContractRelatedEntryOneToMany<CyleFen.ContractGalleryImage>
    {
        #region Main Properties
        public string ImageTitle
        {
            get;
            set;
        }


        public string ImageDescription
        {
            get;
            set;
        }


        public long GalleryID
        {
            get;
            set;
        }


        public string FileName
        {
            get;
            set;
        }


        public string FileDirectory
        {
            get;
            set;
        }


        public string ExternalID
        {
            get;
            set;
        }


        public DateTime AddedOn
        {
            get;
            set;
        }




		
        #endregion Main Properties

        public ContractGalleryImage()
        {

        }
        #region internal defualt 

        /// <summary>
        /// Reads efContractGalleryImage.ContractGallery, so that navigation must be loaded or
        /// construction throws.
        /// </summary>
        internal ContractGalleryImage(CyleFen.ContractGalleryImage efContractGalleryImage, object contextOrConnectionString = null)
            : base(efContractGalleryImage, contextOrConnectionString)
        {

            this.ImageTitle = efContractGalleryImage.ImageTitle;
            this.ImageDescription = efContractGalleryImage.ImageDescription;
            this.GalleryID = efContractGalleryImage.GalleryID;
            this.FileName = efContractGalleryImage.FileName;
            this.FileDirectory = efContractGalleryImage.FileDirectory;
            this.ExternalID = efContractGalleryImage.ExternalID;
            this.AddedOn = efContractGalleryImage.AddedOn;
            // The URL and the disk path are built from the same contract and gallery IDs, joined
            // to the file name with "/" and the system's path separator respectively.
            this.ImageUrl = string.Format("{0}/{1}", new StorageManager().BuildGalleryRootUrl(efContractGalleryImage.ContractGallery.ContractID, efContractGalleryImage.GalleryID), efContractGalleryImage.FileName);

            var path = Path.Combine(new StorageManager().BuildGalleryRootPath(efContractGalleryImage.ContractGallery.ContractID, efContractGalleryImage.GalleryID), efContractGalleryImage.FileName);
            // Creating FileInfo does not touch the disk. Reading Length does, and it throws when
            // the file is missing.
            FileInfo fileInfo = new FileInfo(path);

            try
            {
                this.FileSize = new StorageManager().GetFileSize(fileInfo.Length);
            }
            catch(Exception)
            {
                // A missing or unreadable file is logged as a warning and shown as size "0", so
                // construction still succeeds.
                Logger.Write(LogCategory.DataAccess, "ContractDoc CTOR", "No file found - " + path, TraceEventType.Warning);
                FileSize = "0";
            }
          
        }
        /// <summary>
        /// Left out of XML serialization and settable only within the assembly, so XML input cannot
        /// supply it; the entity constructor sets it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public string ImageUrl
        {
            get;
            internal set;
        }
        #endregion internal defualt 

        #region CRUD Methods


        /// <summary>
        /// Returns null without touching the entity. Title, description and external ID are copied
        /// in ContractGallery's update instead.
        /// </summary>
        protected override Exception UpdateEntityInherited(ref CyleFen.ContractGalleryImage efContractGalleryImage, long ParentID)
        {
            return null;
        }
        #endregion CRUD Methods


        /// <summary>
        /// Text produced by the storage helper from the byte length, or "0" when the file was not
        /// found.
        /// </summary>
        public string FileSize { get; set; }
    }
    #endregion Contract Image Gallery
}
