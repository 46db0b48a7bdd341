/*
 * Describes one element placed on a dashboard, with its size, axes, series and element type, its
 * scale settings and title. It can point to a saved search, and it owns the display values listed
 * under it.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;

    public class DashboardElement
    {
        public DashboardElement()
        {
            // Starts with an empty set of display values so they can be added right after
            // construction.
            this.DashboardElementDisplayValues = new HashSet<DashboardElementDisplayValue>();
        }
        public long DashboardElementId { get; set; }
        /// <summary>
        /// Nullable, so an element can exist without a saved search.
        /// </summary>
        public long? SearchId { get; set; }
        public long DashboardId { get; set; }
        /// <summary>
        /// DisplaySeriesType and ElementType are stored as plain ints, with no enum in this type to
        /// restrict their values.
        /// </summary>
        public int DisplaySeriesType { get; set; }
        public int ElementType { get; set; }
        public int DisplaySizeHeight { get; set; }
        public int DisplaySizeWidth { get; set; }
        public int XAxis { get; set; }
        public int YAxis { get; set; }
        /// <summary>
        /// Free-form strings; this type does not parse or check them.
        /// </summary>
        public string DisplayProperties { get; set; }
        public string ScaleFormula { get; set; }
        public string ScaleName { get; set; }
        public string ChartTitle { get; set; }
        public long UpdateUserID { get; set; }
        public System.DateTime UpdateDate { get; set; }
        public byte[] TS { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
    
        public virtual ICollection<DashboardElementDisplayValue> DashboardElementDisplayValues { get; set; }
        public virtual Dashboard Dashboard { get; set; }
        public virtual SaveSearch SaveSearch { get; set; }
        public virtual User User { get; set; }
    }
}
