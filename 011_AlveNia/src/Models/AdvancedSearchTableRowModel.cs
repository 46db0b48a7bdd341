/*
 * Plain data row for an advanced-search results table: an item's ID, title, category, type, status
 * and role names, and last update time.
 */
using System;

namespace AlveNia.Models
{
    public class AdvancedSearchTableRowModel
    {
        public AdvancedSearchTableRowModel() { }

        public long ID { get; set; }
        public string CategoryName { get; set; }
        public string Title { get; set; }
        public string TypeName { get; set; }
        public string StatusName { get; set; }
        public string RoleName { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
