/*
 * Wraps the AlveNia.ContractGalleryImage transfer object in a business-layer class and converts
 * between the two. ContractGallery relies on it for the images inside each gallery. The internal
 * constructor reads one DTO, and CreateContractGalleryImageList maps a whole list through it.
 * GetDtoList copies business objects back into new DTOs, field by field. Two factory methods
 * create an image either from given values or from generated test values.
 */
namespace DralaLix
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Business-layer image, converted to and from AlveNia.ContractGalleryImage. Deleted, New
    /// and ExternalID come from ContractTableBase.
    /// </summary>
    public class ContractGalleryImage : ContractTableBase
    {
        public String ImageTitle
        {
            get;
            set;
        }
        public String ImageDescription
        {
            get;
            set;
        }
        public String FileName
        {
            get;
            set;
        }
        public String FileDirectory
        {
            get;
            set;
        }
        public DateTime AddedOn
        {
            get;
            set;
        }

        public ContractGalleryImage()
        { 

        }

        /// <summary>
        /// Copies title, description, file name, directory, added date and ExternalID from the DTO.
        /// </summary>
        internal ContractGalleryImage(AlveNia.ContractGalleryImage contractGalleryImage)
        {
            ImageTitle = contractGalleryImage.ImageTitle;
            ImageDescription = contractGalleryImage.ImageDescription;
            FileName = contractGalleryImage.FileName;
            FileDirectory = contractGalleryImage.FileDirectory;
            AddedOn = contractGalleryImage.AddedOn;
            ExternalID = contractGalleryImage.ExternalID;
        }
        /// <summary>
        /// An instance method, called by ContractGallery's constructor on a newly created instance.
        /// It returns one image per record, in input order.
        /// </summary>
        public List<ContractGalleryImage> CreateContractGalleryImageList(List<AlveNia.ContractGalleryImage> records)
        {
            List<ContractGalleryImage> contractGalleryImageList = new List<ContractGalleryImage>();

            foreach (AlveNia.ContractGalleryImage contractGalleryImage in records)
            {
                contractGalleryImageList.Add(new ContractGalleryImage(contractGalleryImage));
            }

            return contractGalleryImageList;
        }

        /// <summary>
        /// Static, and used by ContractGallery.GetDtoList. A null input gives an empty list rather
        /// than null. Deleted, New and ExternalID are copied along with the image's own fields.
        /// </summary>
        public static List<AlveNia.ContractGalleryImage> GetDtoList(List<ContractGalleryImage> records)
        {
            List<AlveNia.ContractGalleryImage> contractGalleryImageList = new List<AlveNia.ContractGalleryImage>();

            if (records != null)
            {
                foreach (ContractGalleryImage record in records)
                {
                    AlveNia.ContractGalleryImage element = new AlveNia.ContractGalleryImage();

                    element.Deleted = record.Deleted;
                    element.ExternalID = record.ExternalID;
                    element.New = record.New;
                    element.ImageTitle = record.ImageTitle;
                    element.ImageDescription = record.ImageDescription;
                    element.FileName = record.FileName;
                    element.FileDirectory = record.FileDirectory;
                    element.AddedOn = record.AddedOn;

                    contractGalleryImageList.Add(element);
                }
            }

            return contractGalleryImageList;
        }

        /// <summary>
        /// Sets every property from its argument of the same name in a single object initializer.
        /// Nothing is validated or defaulted.
        /// </summary>
        public ContractGalleryImage PrepareContractGalleryImages(bool Deleted, bool New, String ExternalID, String ImageTitle, String ImageDescription, String FileName, String FileDirectory, DateTime AddedOn)
        {
            ContractGalleryImage galleryImage = new ContractGalleryImage()
            {
                Deleted = Deleted,
                New = New,
                ExternalID = ExternalID,
                ImageTitle = ImageTitle,
                ImageDescription = ImageDescription,
                FileName = FileName,
                FileDirectory = FileDirectory,
                AddedOn = AddedOn
            };

            return galleryImage;
        }

        /// <summary>
        /// Builds an image with generated values. New is true, Deleted is false and ExternalID
        /// holds a new GUID. Title, description, file name and directory each end in the same
        /// millisecond timestamp, so images made more than a millisecond apart differ.
        /// </summary>
        public ContractGalleryImage PrepareContractGalleryImagesForTest()
        {
            ContractGalleryImage galleryImage = new ContractGalleryImage();

            // The timestamp is formatted down to milliseconds and computed once per call. AddedOn
            // reads the clock again below, so it can differ slightly from this text.
            String timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

            galleryImage.Deleted = false;
            galleryImage.New = true;
            galleryImage.ExternalID = "External ID " + Guid.NewGuid().ToString();
            galleryImage.ImageTitle = "ImageTitle" + timeStamp;
            galleryImage.ImageDescription = "ImageDescription" + timeStamp;
            galleryImage.FileName = "FileName" + timeStamp;
            galleryImage.FileDirectory = "FileDirectory" + timeStamp;
            galleryImage.AddedOn = DateTime.Now;

            return galleryImage;
        }
    }
}
