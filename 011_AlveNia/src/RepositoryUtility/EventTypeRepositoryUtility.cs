/*
 * Turns an event type entity into its export model.
 */
using System.Linq;
using CyleFen;
using AlveNia.Models.CommonModels;
using AlveNia.Models.EventTypeModels;

namespace AlveNia.RepositoryUtility
{
    public static class EventTypeRepositoryUtility
    {
        /// <summary>
        /// Copies the external ID, ordering and inactive flag, and turns each localized row into
        /// one ListName entry, in row order. The key is the trimmed culture ID and the value is the
        /// short and long description pair.
        /// </summary>
        public static EventTypeExportModel
                ToExportModel(this EventType o)
        {
            return new EventTypeExportModel()
            {
                ExternalID = o.ExternalID,
                DisplayOrder = o.DisplayOrder,
                Inactive = o.Inactive,
                ListName = o.EventTypesLNGs.AsEnumerable().Select(x => new KeyVal<string, KeyVal<string, string>>() { Key = x.CultureId.Trim(), Value = new KeyVal<string, string>() { Key = x.DescShort, Value = x.DescLong } }).ToList()
            };
        }
    }
}
