/*
 * Builds a child-marked related item from a contract entity: it copies ID, name, description and
 * type, takes status and the parent type (as category) only when they are set, then records the ID
 * and passes the shared chain list on.
 */
using System.Collections.Generic;
using CyleFen;

namespace AlveNia
{
    public class ChildContract : RelatedItemBase
    {
        public ChildContract()
        {
            IsChild = true;
        }

        public ChildContract(ref TopContractsV01Entities context, CyleFen.Contract Contract, List<long> idsAddedToChain)
            : this()
        {
            ContractID = Contract.ContractID;
            ContractName = Contract.Name;
            ContractDescription = Contract.Description;
            ContractTypeID = Contract.ContractTypeID;
            if (Contract.StatusID != null)
            {
                StatusID = Contract.StatusID.Value;
            }
            if (Contract.ContractType.ParentContractTypeID != null)
            {
                CategoryID = Contract.ContractType.ParentContractTypeID.Value;
            }
            // The ID joins the shared list before both base lookups run, so they see it already
            // present.
            idsAddedToChain.Add(Contract.ContractID);
            GetChildContract(ref context, Contract, idsAddedToChain);
            GetContractRelation(ref context, Contract, idsAddedToChain);
        }
    }
}
