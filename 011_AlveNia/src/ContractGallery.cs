/*
 * Carries a contract gallery and its images between the entity model and callers. The internal
 * constructor copies the gallery fields and wraps each entity image. UpdateEntityInherited writes
 * the fields back: it adds entity rows for images flagged New and updates title, description and
 * external ID on existing images matched by ID. Errors are caught and returned rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TopContractsStorage;
using ValriBex;
using CyleFen;

namespace AlveNia
{
    #region Contracts Gallery

    public class ContractGallery : ContractRelatedEntryOneToMany<CyleFen.ContractGallery>
    {
        public string GalleryName
        {
            get;
            set;
        }


        public string GalleryDescription
        {
            get;
            set;
        }
        
        public string ExternalID
        {
            get;
            set;
        }

        public DateTime CreatedOn
        {
            get;
            set;
        }

	

        public List<ContractGalleryImage> Images
        {
            get;
            set;
        }


        /// <summary>
        /// Neither constructor leaves Images null, so the update loop and callers can iterate it
        /// directly.
        /// </summary>
        private void initLists()
        {
                this.Images = new List<ContractGalleryImage>();
        }
        public ContractGallery()
        {
            this.initLists();
        }
        internal ContractGallery(CyleFen.ContractGallery efContractGallery, object contextOrConnectionString = null)
            : base(efContractGallery, contextOrConnectionString)
        {
            this.initLists();
            this.GalleryName = efContractGallery.GalleryName;
            this.GalleryDescription = efContractGallery.GalleryDescription;
            this.ExternalID = efContractGallery.ExternalID;
            this.CreatedOn = efContractGallery.CreatedOn;
            // Each image wrapper receives the same context or connection string, which its base
            // constructor uses for the user-name lookup.
            foreach (var efCgImage in efContractGallery.ContractGalleryImages.ToList())
            {
                this.Images.Add(new ContractGalleryImage(efCgImage, contextOrConnectionString));
            }
        }



        /// <summary>
        /// Returns null on success. On failure it returns the exception, and any fields already
        /// copied onto the entity stay changed.
        /// </summary>
        protected override Exception UpdateEntityInherited(ref CyleFen.ContractGallery efContractGallery, long ParentID)
        {
            try
            {
                // One storage helper serves every new image in the loop.
                var dirHelper = new StorageManager();

                efContractGallery.GalleryName = this.GalleryName;
                efContractGallery.GalleryDescription = this.GalleryDescription;
                efContractGallery.ExternalID = this.ExternalID;
                efContractGallery.CreatedOn = this.CreatedOn;

                foreach (var galleryImage in Images)
                {

                    if (galleryImage.New)
                    {
                        CyleFen.ContractGalleryImage newGallery = new CyleFen.ContractGalleryImage();

                        newGallery.FileName = galleryImage.FileName;


                        // Every new image gets a directory built from the gallery's contract ID
                        // alone, while AddedOn records the current local time.
                        newGallery.FileDirectory = dirHelper.BuildRootUrl((long)efContractGallery.ContractID);


                        newGallery.ImageTitle = galleryImage.ImageTitle;
                        newGallery.ImageDescription = galleryImage.ImageDescription;
                        newGallery.ExternalID = galleryImage.ExternalID;
                        newGallery.AddedOn = DateTime.Now;

     
                        efContractGallery.ContractGalleryImages.Add(newGallery);
                    }
                    else
                    {

                        // SingleOrDefault throws if two images share the ID, and the catch returns
                        // that exception. An image with no match is skipped.
                        var efContractGalleryImage = efContractGallery.ContractGalleryImages.SingleOrDefault(i => i.GalleryImageID == galleryImage.EntryId);

                        if (efContractGalleryImage != null)
                        {
                            efContractGalleryImage.ImageTitle = galleryImage.ImageTitle;
                            efContractGalleryImage.ImageDescription = galleryImage.ImageDescription;
                            efContractGalleryImage.ExternalID = galleryImage.ExternalID;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                return ex;
            }
            return null;
        }

    }

    #endregion Contracts Gallery
}
