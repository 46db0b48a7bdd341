/*
 * Holds one named value shown by a dashboard element, defined by a formula and with an optional
 * display order.
 */
namespace CyleFen
{
    using System;
    
    public class DashboardElementDisplayValue
    {
        public long DashboardElementDisplayId { get; set; }
        public long DashboardElementId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Kept as a string; this type does not evaluate it.
        /// </summary>
        public string Formula { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual DashboardElement DashboardElement { get; set; }
        public virtual User User { get; set; }
    }
}
