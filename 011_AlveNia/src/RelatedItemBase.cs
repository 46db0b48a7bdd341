/*
 * Holds the shared contract fields and the recursive walkers that build a tree of related and
 * child contracts from the entity context. GetContractRelation follows links in both directions
 * and builds a ContractRelation for each newly reached contract. That constructor calls both
 * walkers again, so the walk recurses. One ID list, passed by the callers, records the contracts
 * already reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using CyleFen;

namespace AlveNia
{
    public class RelatedItemBase
    {
        public long ContractID { set; get; }
        public string ContractName { set; get; }
        public string ContractDescription { set; get; }
        public long? StatusID { set; get; }
        public long? CategoryID { set; get; }
        public long ContractTypeID { set; get; }
        public bool CascadeDeleteChilds { set; get; }
        public bool Deleted { set; get; }
        public bool IsChild { set; get; }

        public RelatedItemBase()
        {
        }

        /// <summary>
        /// Stays null until the first child is found, so callers get null rather than an empty list
        /// when there are no children.
        /// </summary>
        public List<ChildContract> ChildContracts { set; get; }

        public List<ContractRelation> ContractRelations { set; get; }

        /// <summary>
        /// Appends a ChildContract for every contract whose ParentContractID is this one, passing
        /// the same ID list. Child IDs are not added to the list here. Calling it again on the same
        /// object appends the children a second time.
        /// </summary>
        protected List<ChildContract> GetChildContract(ref TopContractsV01Entities context, CyleFen.Contract efContracts, List<long> idsAddedToChain)
        {
            if (context.Contracts.Any(cnt => cnt.ParentContractID == efContracts.ContractID))
            {
                foreach (CyleFen.Contract efContract in context.Contracts.Where(cnt => cnt.ParentContractID == efContracts.ContractID))
                {
                    if (ChildContracts == null)
                    {
                        ChildContracts = new List<ChildContract>();
                    }
                    var contractChild = new ChildContract(ref context, efContract, idsAddedToChain);
                    ChildContracts.Add(contractChild);
                }
            }

            return ChildContracts;
        }

        /// <summary>
        /// Makes two passes, first over links where this contract is the source and then over links
        /// where it is the target. Example: with A linked to B and B linked to C, the root A starts
        /// as [A]. B is added, giving [A,B], then C is added from B, giving [A,B,C]. The back-links
        /// C to B and B to A are skipped.
        /// </summary>
        protected List<ContractRelation> GetContractRelation(ref TopContractsV01Entities context, CyleFen.Contract efContracts, List<long> idsAddedToChain)
        {
            if (context.ContractRelations.Any(cnt => cnt.ContractID == efContracts.ContractID))
            {
                foreach (CyleFen.ContractRelation efContractRelation in
                    context.ContractRelations.Where(
                        cnt => cnt.ContractID == efContracts.ContractID && idsAddedToChain.Contains(cnt.RelatedContractID) == false))
                {
                    // The query's filter uses the list as it stood when enumeration began. IDs
                    // added by the recursive constructors during this loop are caught by this
                    // second check.
                    if (idsAddedToChain.Contains(efContractRelation.RelatedContractID))
                    {
                        continue;
                    }
                    if (ContractRelations == null)
                    {
                        ContractRelations = new List<ContractRelation>();
                    }

                    // First throws if the linked contract row does not exist.
                    var contract = context.Contracts.First(cnt => cnt.ContractID == efContractRelation.RelatedContractID);
                    // The ID is recorded before recursing so the nested walk does not come back to
                    // this contract.
                    idsAddedToChain.Add(contract.ContractID);
                    var contractRelated = new ContractRelation(ref context, contract, idsAddedToChain);
                    ContractRelations.Add(contractRelated);
                }
            }

            // Second pass, for links that point at this contract, with the same skipping rules.
            if (context.ContractRelations.Any(cnt => cnt.RelatedContractID == efContracts.ContractID))
            {
                foreach (CyleFen.ContractRelation efContractRelation in
                    context.ContractRelations.Where(
                        cnt => cnt.RelatedContractID == efContracts.ContractID && idsAddedToChain.Contains(cnt.ContractID) == false))
                {
                    if (idsAddedToChain.Contains(efContractRelation.ContractID))
                    {
                        continue;
                    }
                    if (ContractRelations == null)
                    {
                        ContractRelations = new List<ContractRelation>();
                    }

                    var contract = context.Contracts.First(cnt => cnt.ContractID == efContractRelation.ContractID);
                    idsAddedToChain.Add(contract.ContractID);
                    var contractRelated = new ContractRelation(ref context, contract, idsAddedToChain);
                    ContractRelations.Add(contractRelated);
                }
            }

            return ContractRelations;
        }
    }
}
