/*
 * Contract search hits carrying base contract properties plus the user's view and edit
 * permissions, with a subclass adding documents, child contracts and related contracts.
 */
using System;
using System.Collections.Generic;
using AlveNia;

namespace AlbeRio
{
    public class ContractSearchResult : ContractProperties
    {
        public bool UserPermittedToView { get; private set; }
        public bool UserPermittedToEdit { get; private set; }

        public ContractSearchResult() : base()
        {

        }
        /// <summary>
        /// Built from public info only, so viewing is denied and edit keeps its default of false.
        /// </summary>
        public ContractSearchResult(ContractPropertiesPublicInfo contractPublic) : base(contractPublic)
        {
            UserPermittedToView = false;
        }

        /// <summary>
        /// Being built from a contract ID grants viewing; edit comes from the caller's flag.
        /// </summary>
        public ContractSearchResult(long ContractId, bool UserCanEditContract, long UserId) : base(ContractId, UserId: UserId)
        {
            UserPermittedToView = true;
            UserPermittedToEdit = UserCanEditContract;
        }

    }

    public class ContractSearchFilesResult : ContractSearchResult
    {
        public List<ContractDoc> ContractDocs;
        public List<ChildContract> ChildContracts;
        public List<ContractRelation> RelatedContracts;

        public ContractSearchFilesResult() : base()
        {

        }
        public ContractSearchFilesResult(ContractPropertiesPublicInfo contractPublic) : base(contractPublic)
        {
            // Public-info results get an empty document list but null child and related lists, so
            // readers must handle null.
            ContractDocs = new List<ContractDoc>();
            ChildContracts = null;
            RelatedContracts = null;
        }

        public ContractSearchFilesResult(long ContractId, bool UserCanEditContract, long UserId,
            List<ContractDoc> contractDocs,
            Tuple<List<ChildContract>, List<ContractRelation>> childsAndRelated) 
            : base(ContractId, UserCanEditContract, UserId)
        {
            ContractDocs = contractDocs;
            // Item1 supplies children and Item2 related contracts; a null tuple throws here.
            ChildContracts = childsAndRelated.Item1;
            RelatedContracts = childsAndRelated.Item2;
        }

    }
}
