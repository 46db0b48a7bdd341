/*
 * Builds a node for a contract that is linked to another contract. It copies the contract's
 * identity fields, then fills its related and child lists through the base-class methods. Both
 * constructors pass one list of contract IDs through the whole recursive walk, so a contract
 * already in that list is not added again as a relation.
 */
using System.Collections.Generic;
using CyleFen;

namespace AlveNia
{
    public class ContractRelation : RelatedItemBase
    {
        public ContractRelation()
        {
            IsChild = false;
        }

        /// <summary>
        /// Used for nested nodes. The caller has already added this contract's ID to
        /// idsAddedToChain, and the same list is passed on so deeper levels see every ID recorded
        /// so far.
        /// </summary>
        public ContractRelation(ref TopContractsV01Entities context, CyleFen.Contract Contract, List<long> idsAddedToChain)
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

            // Relations are walked before children, so the IDs they add are already in the list
            // when the children are built.
            GetContractRelation(ref context, Contract, idsAddedToChain);
            GetChildContract(ref context, Contract, idsAddedToChain);
        }

        /// <summary>
        /// Root entry point. Unlike the nested constructor it leaves ContractDescription and
        /// ContractTypeID at their defaults.
        /// </summary>
        public ContractRelation(ref TopContractsV01Entities context, CyleFen.Contract Contract)
            : this()
        {
            ContractID = Contract.ContractID;
            ContractName = Contract.Name;
            if (Contract.StatusID != null)
            {
                StatusID = Contract.StatusID.Value;
            }
            if (Contract.ContractType.ParentContractTypeID != null)
            {
                CategoryID = Contract.ContractType.ParentContractTypeID.Value;
            }

            // Seeding the chain with the root's own ID stops a relation that points back to the
            // root from recursing into it again.
            var idsAddedToChain = new List<long>();
            idsAddedToChain.Add(Contract.ContractID);

            GetContractRelation(ref context, Contract, idsAddedToChain);
            GetChildContract(ref context, Contract, idsAddedToChain);
        }
    }
}
