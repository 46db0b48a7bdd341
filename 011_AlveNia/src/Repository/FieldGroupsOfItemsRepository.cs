using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using AlveNia.Models.ContractFieldGroupModels;
using CyleFen;

namespace AlveNia.Repository
{
    public class FieldGroupsOfItemsRepository
    {
        private readonly CultureRepository _cultureRepository;
        
        public FieldGroupsOfItemsRepository()
        {
            _cultureRepository = new CultureRepository();           
        }

        /// <summary>
        /// Builds a fresh list on each call, and returns an empty list when no field group matches.
        /// </summary>
        public List<FieldGroupViewModel> GetFieldGroupModels()
        {
            var items = new List<FieldGroupViewModel>();
            using (var ctx = new TopContractsV01Entities())
            {
                // Keeps groups whose ContractTypeVisibility equals 1, or that are mapped to at
                // least one contract type with a null IsCatalog and a non-null parent.
                IQueryable query = ctx.FieldGroups
                                 .Where(fg => fg.ContractTypeVisibility == 1 
                                 || fg.FieldGroupsContractTypesMAPs.Any(mp => mp.ContractType.IsCatalog == null 
                                                                              && mp.ContractType.ParentContractTypeID != null));

                // The query runs lazily here, so it must be enumerated before the context is
                // disposed.
                foreach (FieldGroup fg in query)
                {                                      
                    // The current culture ID is read again for each group.
                    items.Add(new FieldGroupViewModel(fg, _cultureRepository.CurrentCultureID));
                }
                return items;
            }
        }
    }
}
