/*
 * Extends ContractProperties with the ID of the contract the properties belong to. It turns a
 * dictionary of data records keyed by contract ID into a list, and each key becomes that item's
 * ContractID.
 */
using System;
using System.Collections.Generic;

namespace DralaLix
{
    /// <summary>
    /// Contract properties with contract ID
    /// </summary>
    [Serializable]
    public class ContractPropertiesWithContractInfo : ContractProperties
    {
        /// <summary>
        /// Contract ID
        /// </summary>
        public Int64 ContractID { get; set; }

        public ContractPropertiesWithContractInfo()
        {
        }

        public ContractPropertiesWithContractInfo(AlveNia.ContractProperties contractProperties)
            : base(contractProperties)
        {
        }

        /// <summary>
        /// Items come out in the dictionary's enumeration order. An empty dictionary gives an empty
        /// list, and a null one throws when enumerated.
        /// </summary>
        public List<ContractPropertiesWithContractInfo> CreateContractPropertiesWithContractInfoList(
            Dictionary<long, AlveNia.ContractProperties> contractPropertiesDAL)
        {
            var contractPropertiesList = new List<ContractPropertiesWithContractInfo>();
            foreach (var pair in contractPropertiesDAL)
            {
                var item = new ContractPropertiesWithContractInfo(pair.Value);
                item.ContractID = pair.Key;

                contractPropertiesList.Add(item);
            }

            return contractPropertiesList;
        }

    }
}
