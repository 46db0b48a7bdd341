using System;
using System.Collections.Generic;
using System.Linq;
using CyleFen;
using ValriBex;
using AlveNia.Models;
using System.Data.Entity.Validation;
using BelneVio;
using System.Resources;
using System.Web;
using System.Web.Configuration;
using System.Data.Entity;
using AlveNia.Models.ContractFieldGroupModels;
using System.Web.UI;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;
using AlveNia.Models.ItemTypeModels;

namespace AlveNia
{
    /// Represents the data layer service for Contract specific operations.
    public partial class Contracts
    {
        public int SearchParamsCount;
        private Dictionary<long, int> groupsMultipleRecords;

        #region Get Contract Methods

        /// <summary>
        /// Gets the Category of the contract.
        /// <returns>The current category for the contract given a contract ID.</returns>
        /// </summary>
        public static long? GetCategoryOfContract(Int64 contractID, object contextOrConnectionString = null)
        {
            // A passed context is reused as is; anything else is handed to
            // Utilities.getTestEnvName to build a new context.
            TopContractsV01Entities entities = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            CyleFen.Contract contract = entities.Contracts.FirstOrDefault(c => c.ContractID == contractID);
            if (contract == null)
            {
                return null;
            }
            // Returns null when the contract's type has no parent, as well as when no contract has
            // this ID.
            return contract.ContractType.ParentContractTypeID;
        }

        #region Home Page Methods
        public static List<long> GetLastTenContracts(int UserID, long rootEntityTypeID, object contextOrConnectionString = null)
        {
            List<long> list = new List<long>();



            TopContractsV01Entities entities = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));


            // SQL command to retrieved last viewed 10 contracts ordered by last viewed date time descending

            var ContractTypeContractsID = rootEntityTypeID;

            // Newest update first, at most ten ids; a user with no matching contracts gets an
            // empty list, never null.
            var sortedList = entities.Contracts
                .Where(c => c.ContractUsers.Any(cu => cu.UserID == UserID)
                    && c.ContractType.ParentContractTypeID == ContractTypeContractsID)
                    .OrderByDescending(c => c.ContractUpdateDetail.UpdateDate)
                    .Take(10);

            list.AddRange(sortedList.Select(entry => entry.ContractID).ToList());

            return list;
        }


        public static KeyValuePair<List<long>, int> GetLastTenContractsByPaging(int UserID, string cultureOfUser, PagingModel model, object contextOrConnectionString = null)
        {
            List<long> list = new List<long>();
            TopContractsV01Entities entities = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // SQL command to retrieved last viewed 10 contracts ordered by last viewed date time descending
            var ContractTypeContractsID = model.categoryID;

            // The total counts every matching contract, not one page, so a pager can size itself;
            // it uses the same filter as the unsorted page query, so both must change together.
            var totalLastViewedItems = entities.Contracts
                .Where(c => c.ContractUsers.Any(cu => cu.UserID == UserID)
                    && c.ContractType.ParentContractTypeID == ContractTypeContractsID)
                    .Count();

            // Search through all contracts if a sort is specified
            if (model.sort != null && model.sort.Count() > 0)
            {
                // With a sort given, the page comes wholly from SortingDasboardData; skip and
                // paging are left to that routine here.
                list = SortingDasboardData(entities, UserID, cultureOfUser, model);
            }
            else
            {
                // Skip before Take gives a page of at most pageSize ids; a skip past the total yields
                // an empty list while the count still holds the full total.
                var sortedList = entities.Contracts
                .Where(c => c.ContractUsers.Any(cu => cu.UserID == UserID)
                    && c.ContractType.ParentContractTypeID == ContractTypeContractsID)
                    .OrderByDescending(c => c.ContractUpdateDetail.UpdateDate)
                    .Skip(model.skip)
                    .Take(model.pageSize);
                list.AddRange(sortedList.Select(entry => entry.ContractID).ToList());
            }
            // The key holds this page's ids and the value the count of all matches.
            return new KeyValuePair<List<long>, int>(list, totalLastViewedItems);
        }

        #endregion
        #endregion
    }
}
