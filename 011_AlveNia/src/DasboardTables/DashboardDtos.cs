/*
 * Serializable flat copies of a dashboard, its elements and their display values, plus the link
 * between a saved search and a found contract, each built from its business object. Every copying
 * constructor first hands the source to its base constructor for the shared fields, then copies
 * its own properties. The dashboard constructor builds one element copy per entry, and each
 * element copy builds one copy per display value, so copying a dashboard walks its whole tree. The
 * parameterless constructors leave every property at its default, child lists included, for a
 * serializer to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;

namespace AlveNia.DasboardTables
{
    /// <summary>
    /// Copies a dashboard with its elements.
    /// </summary>
    [Serializable]
    public class DashboardDtos : SysTableEntryBaseWithCommonFieldsDto
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public long UserId { get; set; }
        public long UpdateUserId { get; set; }
        public DateTime UpdateDate { get; set; }
        public List<DashboardElementDtos> DashboardElement { get; set; }

        /// <summary>
        /// Leaves DashboardElement null; only the copying constructor fills it.
        /// </summary>
        public DashboardDtos()
        { }

        public DashboardDtos(DashboardC dashboard)
            : base(dashboard)
        {
            Name = dashboard.Name;
            Description = dashboard.Description;
            UserId = dashboard.UserId;
            UpdateUserId = dashboard.UpdateUserId;
            UpdateDate = dashboard.UpdateDate;
            // A null element table and a table with null Entries both give an empty list, not
            // null. Each entry becomes a DashboardElementDtos, which copies that element's display
            // values in turn. Example: a dashboard with 2 elements of 3 values each gives 2
            // element copies holding 3 value copies each.
            DashboardElement = (dashboard.DashboardElement == null || dashboard.DashboardElement.Entries == null)
                ? new List<DashboardElementDtos>()
                : dashboard.DashboardElement.Entries.Select(e => new DashboardElementDtos(e)).ToList();
        }

        public static List<DashboardDtos> CreateListFromDashboard(List<DashboardC> list)
        {
            // Gives one copy per dashboard, in the list's order. An empty list gives an empty
            // list, and a null list makes Select throw ArgumentNullException.
            return list.Select(d => new DashboardDtos(d)).ToList();
        }
    }

    /// <summary>
    /// Copies one dashboard element with its display values.
    /// </summary>
    [Serializable]
    public class DashboardElementDtos : SysTableEntryBaseWithIDDto
    {
        public long? SearchId { get; set; }
        public long DashboardId { get; set; }
        public int DisplaySeriesType { get; set; }
        public int ElementType { get; set; }
        public int DisplaySizeHeight { get; set; }
        public int DisplaySizeWidth { get; set; }
        public int XAxis { get; set; }
        public int YAxis { get; set; }
        public string ScaleFormula { get; set; }
        public string ScaleName { get; set; }
        public string ChartTitle { get; set; }
        public long UpdateUserId { get; set; }
        public List<DashboardElementDisplayValueDtos> DashboardElementDisplayValues { get; set; }

        public DashboardElementDtos()
        { }

        /// <summary>
        /// The base constructor takes the ID; the lines below copy the element's own columns,
        /// SearchId staying null when the element has none.
        /// </summary>
        public DashboardElementDtos(DashboardElement element)
            : base(element)
        {
            SearchId = element.SearchId;
            DashboardId = element.DashboardId;
            DisplaySeriesType = element.DisplaySeriesType;
            ElementType = element.ElementType;
            DisplaySizeHeight = element.DisplaySizeHeight;
            DisplaySizeWidth = element.DisplaySizeWidth;
            XAxis = element.XAxis;
            YAxis = element.YAxis;
            ScaleFormula = element.ScaleFormula;
            ScaleName = element.ScaleName;
            ChartTitle = element.ChartTitle;
            UpdateUserId = element.UpdateUserId;
            // Same rule as for the dashboard's elements: a missing table or missing Entries gives
            // an empty list, so callers reading a copied element can iterate it without a null
            // check.
            DashboardElementDisplayValues = (element.DashboardElementDisplayValues == null || element.DashboardElementDisplayValues.Entries == null)
                ? new List<DashboardElementDisplayValueDtos>()
                : element.DashboardElementDisplayValues.Entries.Select(v => new DashboardElementDisplayValueDtos(v)).ToList();
        }
    }

    /// <summary>
    /// Copies one named value shown on a dashboard element.
    /// </summary>
    [Serializable]
    public class DashboardElementDisplayValueDtos : SysTableEntryBaseWithIDDto
    {
        public long DashboardElementId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Formula { get; set; }
        public int DisplayOrder { get; set; }

        public DashboardElementDisplayValueDtos()
        { }

        public DashboardElementDisplayValueDtos(DashboardElementDisplayValue value)
            : base(value)
        {
            DashboardElementId = value.DashboardElementId;
            Name = value.Name;
            Description = value.Description;
            Formula = value.Formula;
            DisplayOrder = value.DisplayOrder;
        }
    }

    /// <summary>
    /// Copies the link between a saved search and one contract it found.
    /// </summary>
    [Serializable]
    public class SearchResultsContractDtos : SysTableEntryBaseWithIDDto
    {
        public long SearchId { get; set; }
        public long ContractId { get; set; }

        public SearchResultsContractDtos()
        { }

        /// <summary>
        /// Only the two keys are copied; the base constructor supplies the link's own ID.
        /// </summary>
        public SearchResultsContractDtos(SearchResultsContract item)
            : base(item)
        {
            SearchId = item.SearchId;
            ContractId = item.ContractId;
        }
    }
}
