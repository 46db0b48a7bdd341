using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;
using BelneVio;
using CyleFen;
using ValriBex;
using AlveNia.RepositoryUtility;

namespace AlveNia.Repository
{
    public class ContractRepository
    {

        /// <summary>
        /// Gets list of item names by category
        /// </summary>
        public List<KeyValuePair<long, string>> GetItemNamesByCategory(long categoryID, long permittedUserID)
        {
            // Zero or a negative category means all items, and that path hides confidential names
            // by user.
            if (categoryID <= 0)//All items
            {
                return GetItemNamesPermitted(permittedUserID);
            }
            else{
                using (TopContractsV01Entities context = new TopContractsV01Entities())
                {
                    // This path filters by parent category and hides confidential names by user.
                    var lstContracts = context.Contracts
                        .Where(x => x.ContractType.ParentContractTypeID == categoryID)
                        .AsNoTracking()
                        .Select(x => new 
                                {
                                    ID = x.ContractID, 
                                    Name = x.ContractUsers.Any(u => u.UserID == permittedUserID) ? x.Name : (RscMain.ConfidentialItem + " " + x.ContractID) 
                                }).AsEnumerable().Select(x => new KeyValuePair<long, string>(x.ID, x.Name)).OrderBy(lst => lst.Value).ToList();

                    return (lstContracts);
                }
            }
        }

        /// <summary>
        /// Gets the name of the item by ID. Used on the items page
        /// </summary>
        /// <param name="ID">ID of the item</param>
        /// <returns>Name of the item</returns>
        public string GetItemNameByID(long ID)
        {
            using (TopContractsV01Entities context = new TopContractsV01Entities())
            {
                // Returns null when no contract has this ID.
                var contract = context.Contracts.FirstOrDefault(x => x.ContractID == ID);
                if(contract!= null)
                {
                    return contract.Name;
                }
                else
                {
                    return null;
                }                
            }
        }

        /// <summary>
        /// Gets list of item names that are permitted for the user
        /// </summary>
        /// <returns>List of items with ID and name</returns>
        public List<KeyValuePair<long, string>> GetItemNamesPermitted(long permittedUserID)
        {
            using (TopContractsV01Entities context = new TopContractsV01Entities())
            {
                // Contract types with IsCatalog set, or with no parent type, exist only for
                // configuration and are left out of the list.
                var lstContracts = context.Contracts
                    .Where(x => (x.ContractType.IsCatalog == null || x.ContractType.IsCatalog == false)
                        && x.ContractType.ParentContractTypeID != null) //Exclude Contract Types used only for Config
                    .AsNoTracking()
                    .Select(x => new 
                            {
                                ID = x.ContractID, 
                                Name = x.ContractUsers.Any(u => u.UserID == permittedUserID) ? x.Name : (RscMain.ConfidentialItem + " " + x.ContractID) 
                            }).AsEnumerable().Select(x => new KeyValuePair<long, string>(x.ID, x.Name)).OrderBy(lst => lst.Value).ToList();

                return (lstContracts);
            }
        }

        /// <summary>
        /// Gets Item object for LookupItem derived classes.  LookupItem does not load most properties.
        /// Cover property sheet generally populated from LookupItem, but since this method is called to populate Details object, not Cover object,
        /// all properties are loaded.
        /// </summary>
        /// <returns>An Item object</returns>
        public Contract GetItemDALPropertiesByID(long ID, long permittedUserID)
        {
            // Loads every property through the Contract constructor with paging turned off, so all
            // sections come back in one call rather than page by page.
            Contract item = new Contract(ID, new ContractSectionPaging().SetDontPage(), permittedUserID, ContractSections.PropSheetCover, null, null);

            return item;
        }
    }
     
}
