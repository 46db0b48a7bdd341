/*
 * Lists the contract types whose IsCatalog is true, either as (ID, name) pairs or as full view
 * models. It does this by handing a filtered query of text rows to the shared readers in
 * ItemTypeRepository, inside a context that each call opens and disposes.
 */
using System.Collections.Generic;
using System.Linq;
using AlveNia.Models.ItemTypeModels;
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
                // Comparing with true leaves out types whose flag is null; ItemTypeRepository
                // lists those with the non-catalog types.
                return ItemTypeRepository.GetNames(context.ContractTypesLNGs.Where(x => x.ContractType.IsCatalog == true));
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
