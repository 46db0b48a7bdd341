/*
 * Plain data carrier for one row of an items table with its title, type, status, role and last
 * update.
 */
using System;

namespace AlveNia.Models
{
    public class ItemsTableRowModel
    {
        public long ID { get; set; }
        public string Title { get; set; }
        public string TypeName { get; set; }
        public string StatusName { get; set; }
        public string RoleName { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
