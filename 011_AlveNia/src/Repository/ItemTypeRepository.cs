using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

using CyleFen;
using AlveNia.Models.ItemTypeModels;
using AlveNia.RepositoryUtility;

namespace AlveNia.Repository
{
    /// <summary>
    /// Item types and categories (the contract types that are not catalogs) in the current culture.
    /// </summary>
    public class ItemTypeRepository
    {
        public List<ItemTypeViewModel> GetItemTypeAndCategoryModels()
        {
            using (TopContractsV01Entities context = new TopContractsV01Entities())
            {
                IQueryable<ContractTypesLNG> query = context.ContractTypesLNGs.AsNoTracking()
                    .Where(x => (x.ContractType.IsCatalog == null || x.ContractType.IsCatalog == false) && x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)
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
                    SelectorFieldID = x.ContractType.SelectorFieldID,
                    HasChildOfAllCategory = x.ContractType.HasChildOfAllCategory ?? false,
                    ParentContractTypeID = x.ContractType.ParentContractTypeID
                }).ToList();
            }
        }
    }
}
