/*
 * Wraps the AlveNia.ContractGallery transfer object in a business-layer class and converts between
 * the two, handing each gallery's images to ContractGalleryImage. The internal constructor builds
 * one gallery from a DTO, and CreateContractGalleryList applies it to every record. GetDtoList
 * copies business objects back, field by field, into fresh DTOs. Two factory methods build a
 * gallery either from given values or from generated test values.
 */
namespace DralaLix
{
    using System;
    using System.Collections.Generic;
    using AlbeRio;
    using AlveNia;

    /// <summary>
    /// Business-layer gallery, converted to and from AlveNia.ContractGallery. Deleted, New
    /// and ExternalID come from ContractTableBase.
    /// </summary>
    [Serializable]
    public class ContractGallery : ContractTableBase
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
        public DateTime CreatedOn
        {
            get;
            set;
        }
        public List<ContractGalleryImage> ContractGalleryImages
        {
            get;
            set;
        }

        public ContractGallery()
        {

        }

        /// <summary>
        /// Copies name, description, creation date, ExternalID and both flags from the DTO. The
        /// DTO's Images list becomes a new list of ContractGalleryImage objects.
        /// </summary>
        internal ContractGallery(AlveNia.ContractGallery contractGallery)
        {
            GalleryName = contractGallery.GalleryName;
            GalleryDescription = contractGallery.GalleryDescription;
            CreatedOn = contractGallery.CreatedOn;
            ContractGalleryImages = new ContractGalleryImage().CreateContractGalleryImageList(contractGallery.Images);
            Deleted = contractGallery.Deleted;
            ExternalID = contractGallery.ExternalID;
            New = contractGallery.New;
        }

        /// <summary>
        /// An instance method, so the caller needs an instance first, as in new
        /// ContractGallery().CreateContractGalleryList(records). It returns one gallery per record,
        /// in input order.
        /// </summary>
        public List<ContractGallery> CreateContractGalleryList(List<AlveNia.ContractGallery> records)
        {
            List<ContractGallery> contractGalleryList = new List<ContractGallery>();

            foreach (AlveNia.ContractGallery contractGallery in records)
            {
                contractGalleryList.Add(new ContractGallery(contractGallery));
            }

            return contractGalleryList;
        }

        /// <summary>
        /// Static. A null input gives an empty list rather than null. Images go through
        /// ContractGalleryImage.GetDtoList, which likewise turns a null image list into an empty
        /// one.
        /// </summary>
        public static List<AlveNia.ContractGallery> GetDtoList(List<ContractGallery> records)
        {
            List<AlveNia.ContractGallery> contractGalleryList = new List<AlveNia.ContractGallery>();

            if (records != null)
            {
                foreach (ContractGallery record in records)
                {
                    AlveNia.ContractGallery element = new AlveNia.ContractGallery();

                    element.Deleted = record.Deleted;
                    element.ExternalID = record.ExternalID;
                    element.New = record.New;
                    element.GalleryName = record.GalleryName;
                    element.GalleryDescription = record.GalleryDescription;
                    element.CreatedOn = record.CreatedOn;
                    element.Images = ContractGalleryImage.GetDtoList(record.ContractGalleryImages);

                    contractGalleryList.Add(element);
                }
            }

            return contractGalleryList;
        }

        /// <summary>
        /// The images argument is assigned as the same list object, so later changes to that list
        /// show in the gallery.
        /// </summary>
        public ContractGallery PrepareContractGallery(bool Deleted, bool New, String ExternalID, String GalleryName, String GalleryDescription, DateTime CreatedOn, List<ContractGalleryImage> images)
        {
            ContractGallery contractGallery = new ContractGallery()
            {
                Deleted = Deleted,
                New = New,
                ExternalID = ExternalID,
                GalleryName = GalleryName,
                GalleryDescription = GalleryDescription,
                CreatedOn = CreatedOn,
                ContractGalleryImages = images
            };

            return contractGallery;
        }

        /// <summary>
        /// Fills a gallery with generated values. Name and description end in a millisecond
        /// timestamp, ExternalID holds a new GUID, New is true and Deleted is false. Calls more
        /// than a millisecond apart therefore get distinct names.
        /// </summary>
        public ContractGallery PrepareContractGalleryForTest(String GalleryName, List<ContractGalleryImage> images)
        {
            ContractGallery contractGallery = new ContractGallery();

            // The timestamp is taken once, so the name and description from one call share the
            // same suffix.
            String timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

            contractGallery.Deleted = false;
            contractGallery.New = true;
            contractGallery.ExternalID = "External ID " + Guid.NewGuid().ToString();
            contractGallery.GalleryName = "GalleryName" + timeStamp;
            contractGallery.GalleryDescription = "GalleryDescription" + timeStamp;
            contractGallery.CreatedOn = DateTime.Now;
            contractGallery.ContractGalleryImages = images;

            return contractGallery;
        }
    }
}
