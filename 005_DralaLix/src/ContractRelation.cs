/*
 * Carries one contract relation, made up of the related contract's ID, its name and a deleted
 * flag. The constructor copies a relation in from the AlveNia.ContractRelation data type, and
 * GetDALContractRelations copies a list back out to it.
 */
using System;
using System.Collections.Generic;
using AlveNia;

namespace DralaLix
{
    [Serializable]
    public class ContractRelation
    {
        public Int64 ContractID
        {
            get;
            set;
        }

        public string ContractName
        {
            get;
            set;
        }

        public bool Deleted
        {
            get;
            set;
        }


        public ContractRelation()
        {

        }

        public ContractRelation(AlveNia.ContractRelation contractRelation)
        {
            ContractID = contractRelation.ContractID;
            ContractName = contractRelation.ContractName;
            Deleted = contractRelation.Deleted;
        }

        /// <summary>
        /// A null input gives an empty list, not null. Order is kept, and each item becomes a new
        /// data object with the same three values.
        /// </summary>
        public List<AlveNia.ContractRelation> GetDALContractRelations(List<ContractRelation> contractRelations)
        {
            List<AlveNia.ContractRelation> dalContractRelations = new List<AlveNia.ContractRelation>();
            if (contractRelations != null)
            {
                foreach (ContractRelation contractRelation in contractRelations)
                {
                    AlveNia.ContractRelation dalContractRelation = new AlveNia.ContractRelation();
                    dalContractRelation.ContractID = contractRelation.ContractID;
                    dalContractRelation.ContractName = contractRelation.ContractName;               
                    dalContractRelation.Deleted = contractRelation.Deleted;
                    dalContractRelations.Add(dalContractRelation);
                }
            }

            return dalContractRelations;
        }
    }
}
