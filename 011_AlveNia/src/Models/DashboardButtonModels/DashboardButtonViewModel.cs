/*
 * Base data for a dashboard button. It is extended by AddRecordButtonViewModel and
 * CreateItemButtonViewModel, which each add a typed Action.
 */
using System;

namespace AlveNia.Models.DashboardButtonModels
{
    /// <summary>
    /// Base model for DashboardButtons.
    /// </summary>
    public class DashboardButtonViewModel
    {
        /// <summary>
        /// The base constructor leaves this at 0, while both derived models set it to 1.
        /// </summary>
        public long Version { get; set; }

        public long ID { get; set; }
        public long DashboardId { get; set; }
        public long? DashboardUserId { get; set; }
        /// <summary>
        /// Typed as ActionCreateItem for every derived model, and kept separate from the derived
        /// models' Action.
        /// </summary>
        public ActionCreateItem Formula { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime UpdateDate { get; set; }
        public string ButtonText { get; set; }
        public string Description { get; set; }
        public string DisplayProperties { get; set; }
        public int DisplaySizeHeight { get; set; }
        public int DisplaySizeWidth { get; set; }

        public BelneVio.ElementType ElementType { get; set; }

        public long? SaveSearchID { get; set; }

        public DashboardButtonViewModel()
        {

        }
    }
}
