using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;

namespace AlveNia
{
    public partial class Contracts
    {
        /// <summary>
        /// The contracts of the user that match every condition of the phrase (name, description,
        /// types, statuses, parents and field values), and how many there are. With sort columns
        /// in the paging model the IDs come sorted and paged by SortingAdvancedSearchData. Each condition
        /// applied counts in SearchParamsCount, as the numeric ones do.
        /// </summary>
        public KeyValuePair<List<long>, int> AdvancedFindContractsAnd(AdvanceSearchPhrase SearchPhrase, bool SearchInsideFiles, AdvancedSearchPagingModel model, string cultureOfUser, long UserID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            groupsMultipleRecords = new Dictionary<long, int>();
            IQueryable<CyleFen.Contract> query = context.Contracts.Where(c => c.ContractUsers.Any(cu => cu.UserID == UserID));
            if (model != null && model.rootEntityTypeID > 0)
                query = query.Where(c => c.ContractType.ParentContractTypeID == model.rootEntityTypeID);
            if (!string.IsNullOrEmpty(SearchPhrase.Name))
            {
                query = query.Where(c => c.Name.Contains(SearchPhrase.Name));
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.Description))
            {
                query = query.Where(c => c.Description.Contains(SearchPhrase.Description));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.ContractTypeIDs != null && SearchPhrase.ContractTypeIDs.Count > 0)
            {
                List<long> typeIDs = SearchPhrase.ContractTypeIDs.Select(id => (long)id).ToList();
                query = query.Where(c => typeIDs.Contains(c.ContractTypeID));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.StatusIDs != null && SearchPhrase.StatusIDs.Count > 0)
            {
                List<long> statusIDs = SearchPhrase.StatusIDs.Select(id => (long)id).ToList();
                query = query.Where(c => c.StatusID != null && statusIDs.Contains(c.StatusID.Value));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.ParentContractIDs != null && SearchPhrase.ParentContractIDs.Count > 0)
            {
                List<long> parentIDs = SearchPhrase.ParentContractIDs.Select(id => (long)id).ToList();
                query = query.Where(c => c.ParentContractID != null && parentIDs.Contains(c.ParentContractID.Value));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.Fields != null)
            {
                foreach (FieldSearchItem fieldSearchItem in SearchPhrase.Fields)
                {
                    if (fieldSearchItem.OperatorValue != null)
                    {
                        query = ContractSearchWithNumericOperations(fieldSearchItem, query, null, (int)fieldSearchItem.FieldID);
                    }
                    else if (!string.IsNullOrEmpty(fieldSearchItem.FieldValue))
                    {
                        long fieldID = fieldSearchItem.FieldID;
                        string fieldValue = fieldSearchItem.FieldValue;
                        query = query.Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && fld.FieldValue.Contains(fieldValue)));
                        SearchParamsCount += 1;
                    }
                }
            }

            int count = query.Count();
            List<long> contractIDs = (model != null && model.sort != null)
                ? SortingAdvancedSearchData(context, query, UserID, cultureOfUser, model, true).Select(c => c.ContractID).ToList()
                : query.Select(c => c.ContractID).ToList();
            return new KeyValuePair<List<long>, int>(contractIDs, count);
        }
    }
}
