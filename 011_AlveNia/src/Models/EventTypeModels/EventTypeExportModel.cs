/*
 * Export form of an event type, with names kept per culture rather than tied to an ID.
 */
using System.Collections.Generic;
using AlveNia.Models.CommonModels;

namespace AlveNia.Models.EventTypeModels
{
    public class EventTypeExportModel
    {
        public EventTypeExportModel()
        {
            ListName = new List<KeyVal<string, KeyVal<string, string>>>();
        }

        /// <summary>
        /// Each entry maps a culture ID to a short and long description pair; the list starts
        /// empty.
        /// </summary>
        public List<KeyVal<string, KeyVal<string, string>>> ListName { get; set; }
        public int? DisplayOrder { get; set; }
        public bool Inactive { get; set; }

        public string ExternalID { get; set; }
    }
}
