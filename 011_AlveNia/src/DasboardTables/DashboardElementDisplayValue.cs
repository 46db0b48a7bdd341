using System;
using System.Linq;
using System.Web;

namespace AlveNia.DasboardTables
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    using BelneVio;
    using CyleFen;

    /// <summary>
    /// Model for one named value shown on a dashboard element; it is built from a transfer object
    /// or from an Entity Framework row.
    /// </summary>
    public class DashboardElementDisplayValue : SysTableEntryBaseWithID
    {
        //Generated Code. Will be Rebuild each time TopContractsViewModel Will be rebuilded!
        #region Properties and navigation
        //"Foreign Key": DashboardElementId	(Refferring Type: "DashboardReportsDisplayElements")
        //Comment: The Id of the Dashboard Element Id to which extrenal box is
        public long DashboardElementId { get; set; }

        //NotNullable: Name	(Type:"string")
        //Comment:The name of a specific external value to be displayed
        public string Name { get; set; }

        //Nullable: Description	(Type:"string")
        //Comment:The Description of the given report element used in table view and tooltips
        public string Description { get; set; }

        //Nullable: Formula	(Type:"string")
        //Comment:The formula used in order to perform the value display for the dashboard element
        public string Formula { get; set; }

        //Nullable: DisplayOrder	(Type:"int")
        //Comment:This is the order of the specific element displayed from left to right
        public int DisplayOrder { get; set; }

        //Generated Code End (End of the Generated Code Part)
        #endregion Properties and navigation

        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<DashboardElementDisplayValueDtos> list)
        {
            // A null input list gives an empty list here, never null, so callers can enumerate the
            // result without a check.
            List<SysTableEntryBaseOfBase> returnList = new List<SysTableEntryBaseOfBase>();

            if (list != null)
            {
                foreach (DashboardElementDisplayValueDtos item in list)
                {
                    // Each item passes through the constructor that takes the base transfer type,
                    // so the subtype check there always holds for these items.
                    var itemDB = new DashboardElementDisplayValue(item);
                    returnList.Add(itemDB);
                }
            }

            return returnList;
        }

        public DashboardElementDisplayValue() { }

        /// <summary>
        /// Any transfer object is accepted, but the display-value fields are copied only when it is
        /// a DashboardElementDisplayValueDtos; other types set only what the base constructor sets.
        /// </summary>
        public DashboardElementDisplayValue(SysTableEntryBaseWithIDDto item)
            : base(item)
        {
            if (item is DashboardElementDisplayValueDtos)
            {
                // ID is assigned here as well as by the base constructor, so this value replaces
                // whatever the base set.
                this.ID = (item as DashboardElementDisplayValueDtos).ID == null ? null : (long?)(item as DashboardElementDisplayValueDtos).ID;
                this.DashboardElementId = (item as DashboardElementDisplayValueDtos).DashboardElementId;
                this.Name = (item as DashboardElementDisplayValueDtos).Name;
                this.Description = (item as DashboardElementDisplayValueDtos).Description;
                this.Formula = (item as DashboardElementDisplayValueDtos).Formula;
                this.DisplayOrder = (item as DashboardElementDisplayValueDtos).DisplayOrder;
            }
        }

        public DashboardElementDisplayValue(CyleFen.DashboardElementDisplayValue efDashboardElement)
        {
            this.ID = (long?)efDashboardElement.DashboardElementDisplayId;
            this.DashboardElementId = efDashboardElement.DashboardElementId;
            this.Name = efDashboardElement.Name;
            this.Description = efDashboardElement.Description;
            this.Formula = efDashboardElement.Formula;
            // A null DisplayOrder in the row becomes 0, which places the value first in
            // left-to-right order together with any that really are 0.
            this.DisplayOrder = (efDashboardElement.DisplayOrder == null) ? 0 : (int)efDashboardElement.DisplayOrder;
        }
    }
}
