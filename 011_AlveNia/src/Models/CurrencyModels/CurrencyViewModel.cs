/*
 * Plain data carrier for a currency entry with its descriptions, external key, optional ordering
 * and inactive flag.
 */
namespace AlveNia.Models.CurrencyModels
{
    public class CurrencyViewModel
    {
        public long ID { get; set; }
        public string ShortDescription { get; set; }

        public string LongDescription { get; set; }

        public string ExternalID { get; set; }
        public int? DisplayOrder { get; set; }
        public bool Inactive { get; set; }

    }
}
