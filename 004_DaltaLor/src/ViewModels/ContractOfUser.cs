namespace DaltaLor.ViewModels
{
    using System.Collections.Generic;
    using System.Web;
    using AlbeRio;
    using BelneVio;
    using ObreVia;

    /// <summary>
    /// The contracts a user opens in the session (ContractController keeps it there), each held by
    /// its manager with the user's role and permissions in it.
    /// </summary>
    public class ContractOfUser : BaseModel
    {
        public Dictionary<long, ContractManager> Managers = new Dictionary<long, ContractManager>();
        public bool StartEdit;
        public string CompletionMessage;

        public ContractOfUser(HttpContextBase httpContext)
            : base(httpContext)
        {
        }

        public void InitContract(long contractID)
        {
            Managers[contractID] = new Contracts().InitContract(contractID, InfoPipe, new ContractSectionPaging().SetDontPage());
        }

        public long? GetCategoryOfContract(long contractID)
        {
            return ContractManager.GetCategoryOfContract(contractID);
        }

        /// <summary>
        /// Saves through the contracts service, so the action extensions run on it.
        /// </summary>
        public ActionResultsWithID SaveContract(AlveNia.Contract contract)
        {
            return new Contracts().SaveContract(InfoPipe, contract, null);
        }
    }

    /// <summary>
    /// One contract's result of a batch operation.
    /// </summary>
    public class BatchOperationResultModel
    {
        public long ContractID { get; set; }
        public string Name { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// What a batch copy does with the copied contract's name (0: keeps it).
    /// </summary>
    public enum ContractNameActionType
    {
        AfterAdd = 1,
        Replace = 2
    }
}
