namespace DaltaLor.ViewModels
{
    using System.Collections.Generic;
    using System.Web;
    using AlveNia;
    using DaltaLor.Infrastructure;
    using TopContractsBLBase;

    /// <summary>
    /// Base of the page models: the InfoPipe that MyHttpModule keeps in the session.
    /// </summary>
    public class BaseModel
    {
        public InfoPipe InfoPipe { get; set; }

        public BaseModel(HttpContextBase httpContext)
        {
            InfoPipe = (InfoPipe)httpContext.Session[Global.InfoPipeKeyName];
        }
    }

    /// <summary>
    /// Page model of the pages and dialogs that create or change contracts: the contract types and
    /// statuses they offer, of one category (root entity type) when one is given.
    /// </summary>
    public class BaseModelWithContracts : BaseModel
    {
        public long? CategoryID { get; private set; }

        public BaseModelWithContracts(HttpContextBase httpContext)
            : base(httpContext)
        {
        }

        public BaseModelWithContracts(HttpContextBase httpContext, long categoryID)
            : base(httpContext)
        {
            CategoryID = categoryID;
        }

        public List<SysTableEntryDisplayBase> ContractTypes
        {
            get { return CategoryID == null ? CommonDataSvc.GetContractTypes(InfoPipe) : CommonDataSvc.GetContractTypes(InfoPipe, CategoryID.Value); }
        }

        public List<SysTableEntryDisplayBase> Statuses
        {
            get { return CategoryID == null ? CommonDataSvc.GetStatuses(InfoPipe) : CommonDataSvc.GetStatuses(InfoPipe, CategoryID.Value); }
        }
    }
}
