using System.Collections.Generic;
using System.Linq;

namespace AlveNia
{
    public partial class Contract
    {
        /// <summary>
        /// The contracts of a category: those whose contract type has it as parent.
        /// </summary>
        public static List<ContractInfo> GetContractsInfo(long categoryID, object contextOrConnectionString = null)
        {
            return getContext(contextOrConnectionString).Contracts.Where(c => c.ContractType.ParentContractTypeID == categoryID)
                .Select(c => new ContractInfo() { ContractID = c.ContractID, Name = c.Name, ContractTypeID = c.ContractTypeID }).ToList();
        }
    }
}
