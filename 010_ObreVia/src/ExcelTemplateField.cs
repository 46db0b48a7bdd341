namespace ObreVia
{
    /// <summary>
    /// The keys of one template field cell: the field id, and for a field associated to a catalog
    /// the linked catalog id and the catalog's field id (null when the key cell is blank).
    /// </summary>
    internal class ExcelTemplateField
    {
        public int FieldID { get; set; }
        public int? LinkedEntityID { get; set; }
        public int? CatalogFieldID { get; set; }
    }
}
