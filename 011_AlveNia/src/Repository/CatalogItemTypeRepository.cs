using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

using CyleFen;
using AlveNia.Models.ItemTypeModels;
using AlveNia.RepositoryUtility;

namespace AlveNia.Repository
{
    /// <summary>
    /// Catalog types (the contract types marked IsCatalog) in the current culture.
    /// </summary>
    public class CatalogItemTypeRepository
    {
        public List<KeyValuePair<long, string>> GetCategoryTypeNames()
        {
            return GetCategoryTypeModels().Select(x => new KeyValuePair<long, string>(x.ContractTypeID, x.DescShort)).ToList();
        }

        public List<ItemTypeViewModel> GetCategoryTypeModels()
        {
            using (TopContractsV01Entities context = new TopContractsV01Entities())
            {
                IQueryable<ContractTypesLNG> query = context.ContractTypesLNGs.AsNoTracking()
                    .Where(x => x.ContractType.IsCatalog == true && x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)
                    .OrderBy(x => x.ContractType.DisplayOrder);

                return query.Select(x => new ItemTypeViewModel
                {
                    ContractTypeID = x.ContractTypeID,
                    DescShort = x.DescShort,
                    DescLong = x.DescLong,
                    NameInPlural = x.NameInPlural,
                    ExternalID = x.ContractType.ExternalID,
                    Inactive = x.ContractType.Inactive,
                    DisplayOrder = x.ContractType.DisplayOrder,
                    IsCatalog = true,
                    SelectorFieldID = x.ContractType.SelectorFieldID,
                    ParentContractTypeID = x.ContractType.ParentContractTypeID
                }).ToList();
            }
        }
    }
}
