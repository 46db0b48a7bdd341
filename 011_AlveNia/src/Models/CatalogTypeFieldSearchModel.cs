/*
 * Data holder pairing field-group, field and catalog-field IDs with a separate ID and display
 * text.
 */
namespace AlveNia.Models
{
    public class CatalogTypeFieldSearchModel
    {
        public long FieldGroupID { get; set; }
        public long FieldID { get; set; }
        public long CatalogFieldID { get; set; }

        public long ID { get; set; }
        public string Text { get; set; }
    }
}
