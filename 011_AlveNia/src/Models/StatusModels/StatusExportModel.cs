/*
 * Export form of a status, with per-culture names and the external IDs of the categories it maps
 * to.
 */
using System.Collections.Generic;
using AlveNia.Models.CommonModels;

namespace AlveNia.Models.StatusModels
{
    public class StatusExportModel
    {
        /// <summary>
        /// Both lists start empty, so export code can add to them without null checks.
        /// </summary>
        public StatusExportModel()
        {
            ListName = new List<KeyVal<string, KeyVal<string, string>>>();
            ListCategoryExternalID = new List<string>();
        }

        public List<KeyVal<string, KeyVal<string, string>>> ListName { get; set; }
        public int? DisplayOrder { get; set; }
        public bool Inactive { get; set; }

        public string ExternalID { get; set; }
        public bool IsMappedToAll { get; set; }

        public List<string> ListCategoryExternalID { get; set; }

        /// <summary>
        /// Valid when ExternalID has at least one non-whitespace character; names and categories
        /// are not examined.
        /// </summary>
        public bool IsValid()
        {
            return !(string.IsNullOrWhiteSpace(ExternalID));
        }

    }
}
