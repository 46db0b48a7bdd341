using System.Collections.Generic;
using System.Web;
using AlbeRio;
using BelneVio;
using AlveNia;
using AlveNia.Models;
using AlveNia.SystemTables;

namespace DaltaLor.ViewModels
{
    public class Todos : BaseModel
    {
        public Todos(HttpContextBase httpContext)
            : base(httpContext)
        {
        }

        public List<DoneTodoDto> GetDoneTodos(bool onlyActiveItems)
        {
            var mgr = new TodosManager();
            return mgr.GetDoneTodos(InfoPipe, onlyActiveItems);
        }

        /// <summary>
        /// Returns the requested page of rows paired with the total count.
        /// </summary>
        public KeyValuePair<List<AlertsTableRowModel>, int> GetTodos(AlertPagingModel model)
        {
            var mgr = new TodosManager();
            return mgr.GetTodos(InfoPipe, model);
        }

        public List<ContractTodo> GetSameContractActivityTodos(long itemId)
        {
            var mgr = new TodosManager();
            return mgr.GetSameContractActivityTodos(InfoPipe, itemId);
        }

    }
}
