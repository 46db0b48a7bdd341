/*
 * Data holder for one category's display data: singular and plural names, long description,
 * external ID, inactive flag, nullable display order and HasChildOfAllCategory.
 */
namespace AlveNia.Models.CategoryModels
{
    public class CategoryViewModel
    {
        public long CategoryID { get; set; }
        public string NameInSingle { get; set; }
        public string NameInPlural { get; set; }
        public string DescLong { get; set; }
        public string ExternalID { get; set; }
        public bool Inactive { get; set; }
        public int? DisplayOrder { get; set; }
        public bool? HasChildOfAllCategory { get; set; }
    }
}
