/*
 * Plain data carrier for a status with its descriptions, external key, optional ordering and
 * inactive flag.
 */
namespace AlveNia.Models.StatusModels
{
    public class StatusViewModel
    {
        public long ID { get; set; }
        public string ShortDescription { get; set; }

        public string LongDescription { get; set; }

        public string ExternalID { get; set; }
        public int? DisplayOrder { get; set; }
        public bool Inactive { get; set; }

    }
}
