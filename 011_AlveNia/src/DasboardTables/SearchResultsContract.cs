using System;
using System.Web;

namespace AlveNia.DasboardTables
{
    using System;
    using System.Collections.Generic;
    using System.Web;

    using BelneVio;
    using CyleFen;

    /// <summary>
    /// Links one saved dashboard search to one contract found by it.
    /// </summary>
    public class SearchResultsContract : SysTableEntryBaseWithID
    {
        //Generated Code. Will be Rebuild each time TopContractsViewModel Will be rebuilded!
        #region Properties and navigation
        //"Foreign Key": SearchId	(Refferring Type: "DashboardSearchs")
        public long SearchId { get; set; }

        //"Foreign Key": ContractId	(Refferring Type: "Contracts")
        public long ContractId { get; set; }

        //Generated Code End (End of the Generated Code Part)
        #endregion Properties and navigation

        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<SearchResultsContractDtos> list)
        {
            // A null input list gives an empty result list, not null.
            List<SysTableEntryBaseOfBase> returnList = new List<SysTableEntryBaseOfBase>();

            if (list != null)
            {
                foreach (SearchResultsContractDtos item in list)
                {
                    var itemDB = new SearchResultsContract(item);
                    returnList.Add(itemDB);
                }
            }

            return returnList;
        }

        public SearchResultsContract() { }

        public SearchResultsContract(SysTableEntryBaseWithIDDto item)
            : base(item)
        {
            // For any other transfer type SearchId and ContractId stay 0 and only the base fields
            // are filled.
            if (item is SearchResultsContractDtos)
            {
                this.SearchId = (item as SearchResultsContractDtos).SearchId;
                this.ContractId = (item as SearchResultsContractDtos).ContractId;
            }
        }
    }
}
