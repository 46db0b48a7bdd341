/*
 * Turns a status entity into its export model, including its localized names and mapped
 * categories.
 */
using System.Linq;
using CyleFen;
using AlveNia.Models.CommonModels;
using AlveNia.Models.StatusModels;

namespace AlveNia.RepositoryUtility
{
    public static class StatusRepositoryUtility
    {
        /// <summary>
        /// Besides the flat values, each category map row adds its contract type's external ID.
        /// Each localized row adds one ListName entry keyed by its trimmed culture ID. For example,
        /// rows for en-US and fr-FR give two entries with those keys.
        /// </summary>
        public static StatusExportModel
                ToExportModel(this Status o)
        {
            return new StatusExportModel()
            {
                ExternalID = o.ExternalID,
                DisplayOrder = o.DisplayOrder,
                Inactive = o.Inactive,
                IsMappedToAll = o.IsMappedToAll,
                ListCategoryExternalID = o.StatusesCategoryMaps.Select(x => x.ContractType.ExternalID).ToList(),
                ListName = o.StatusesLNGs.AsEnumerable().Select(x => new KeyVal<string, KeyVal<string, string>>() { Key = x.CultureId.Trim(), Value = new KeyVal<string, string>() { Key = x.DescShort, Value = x.DescLong } }).ToList()
            };
        }
    }
}
