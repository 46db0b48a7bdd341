using System.Collections.Generic;
using System.Linq;
using AlveNia.Models.ItemTypeModels;
using AlveNia.RepositoryUtility;
using CyleFen;

namespace AlveNia.Repository
{
    /// <summary>
    /// Reads the contract types flagged IsCatalog.
    /// </summary>
    public class CatalogItemTypeRepository
    {
        public List<KeyValuePair<long, string>> GetCategoryTypeNames()
        {
            using (TopContractsV01Entities context = new TopContractsV01Entities())
            {
                return context.ContractTypesLNGs.AsNoTracking()
                    .Where(x => x.ContractType.IsCatalog == true && x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)
                    .OrderBy(x => x.ContractType.DisplayOrder)
                    .Select(x => new { ID = x.ContractTypeID, Name = x.DescShort }).AsEnumerable()
                    .Select(x => new KeyValuePair<long, string>(x.ID, x.Name)).ToList();
            }
        }

        public List<ItemTypeViewModel> GetCategoryTypeModels()
        {
            using (TopContractsV01Entities context = new TopContractsV01Entities())
            {
                return ItemTypeRepository.GetModels(context, context.ContractTypesLNGs.Where(x => x.ContractType.IsCatalog == true));
            }
        }
    }
}
