/*
 * Builds view models for the field groups that are mapped to at least one catalog contract type,
 * passing each one the current culture ID from a CultureRepository that the constructor creates.
 */
using System.Collections.Generic;
using System.Linq;
using AlveNia.Models.ContractFieldGroupModels;
using CyleFen;

namespace AlveNia.Repository
{
    public class FieldGroupsOfCatalogsRepository
    {

        private readonly CultureRepository _cultureRepository;

        public FieldGroupsOfCatalogsRepository() 
        {
            this._cultureRepository = new CultureRepository();

        }

        public List<FieldGroupViewModel> GetCatalogFieldGroupModels()
        {

            using (var context = new TopContractsV01Entities())
            {
                List<FieldGroupViewModel> resultFieldGroups = new List<FieldGroupViewModel>();
                // Any returns a field group once even when it is mapped to several catalog types.
                var catalogFieldGroups = context.FieldGroups.Where(fg => fg.FieldGroupsContractTypesMAPs.Any(mp => mp.ContractType.IsCatalog == true)).ToList();
                foreach (var item in catalogFieldGroups)
                {
                    // The view model is built while the context is still open, so the entity's
                    // related data can still be read.
                    resultFieldGroups.Add(new FieldGroupViewModel(item, this._cultureRepository.CurrentCultureID));
                }

                return resultFieldGroups;
            }

        }

    }
}
