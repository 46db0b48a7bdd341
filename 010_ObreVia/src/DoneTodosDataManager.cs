using System.Collections.Generic;
using System.Linq;

namespace ObreVia
{
    public class DoneTodosDataManager
    {
        public AlbeRio.TodosManager todosTableManager;
        /// <summary>
        /// Null means no filtering. Once a ByIntID method sets it, nothing resets it, so later
        /// reads on the same instance stay filtered.
        /// </summary>
        private int? intIdForFilter = null;

        public DoneTodosDataManager()
        {
            todosTableManager = new AlbeRio.TodosManager();
        }

        internal List<AlveNia.SystemTables.DoneTodoDto> GetDoneTodoRecordByIntID(int ID, TopContractsBLBase.InfoPipe infoPipe, bool onlyActiveItems = false)
        {
            // Sets the shared filter before delegating, so the plain read below applies it.
            intIdForFilter = ID;
            return GetDoneTodoTable(infoPipe, onlyActiveItems);
        }

        internal List<AlveNia.SystemTables.DoneTodoDto> GetDoneTodoTable(TopContractsBLBase.InfoPipe infoPipe, bool onlyActiveItems = false)
        {
            List<AlveNia.SystemTables.DoneTodoDto> returnTodoList = new List<AlveNia.SystemTables.DoneTodoDto>();
            try
            {
                List<AlveNia.SystemTables.DoneTodoDto> doneTodoList = todosTableManager.GetDoneTodos(infoPipe, onlyActiveItems);
                // With intIdForFilter 5 only records whose DoneTodoID is 5 are copied, and with
                // null every record is copied.
                returnTodoList.AddRange(doneTodoList.Where(itm => intIdForFilter != null ? itm.DoneTodoID == intIdForFilter : true));
                return returnTodoList;
            }
            catch
            {
                // Any exception from the fetch or the filter is swallowed, and the caller gets
                // null instead of a list.
                return null;
            }
        }

        internal List<AlveNia.SystemTables.DoneTodoDto> GetOtherRecipientsDoneTodoRecordByIntID(int ID, TopContractsBLBase.InfoPipe infoPipe, bool onlyActiveItems = false)
        {
            intIdForFilter = ID;
            return GetOtherRecipientsDoneTodoTable(infoPipe, onlyActiveItems);
        }

        internal List<AlveNia.SystemTables.DoneTodoDto> GetOtherRecipientsDoneTodoTable(TopContractsBLBase.InfoPipe infoPipe, bool onlyActiveItems = false)
        {
            List<AlveNia.SystemTables.DoneTodoDto> returnTodoList = new List<AlveNia.SystemTables.DoneTodoDto>();
            try
            {
                List<AlveNia.SystemTables.DoneTodoDto> doneTodoList = todosTableManager.GetDoneTodosOfOtherRecipients(infoPipe, onlyActiveItems);
                returnTodoList.AddRange(doneTodoList.Where(itm => intIdForFilter != null ? itm.DoneTodoID == intIdForFilter : true));
                return returnTodoList;
            }
            catch
            {
                return null;
            }
        }

        public void DismissDoneTodo(long todoID)
        {
            todosTableManager.DoneTodoDissmiss(todoID);
        }

        public void DismissTodoForAllRecipients(long todoID)
        {
            todosTableManager.DissmissTodoForAllRecipients(todoID);
        }

        public void DismissTodoWithSameEventAlerts(List<long> ContractTodoIDs)
        {
            todosTableManager.DissmissTodosForSameEvent(ContractTodoIDs);
        }

        public long RecreateTodoForFuture(TopContractsBLBase.InfoPipe infopipe, long todoID, System.DateTime futureDate)
        {
            return todosTableManager.RecreateTodoForFuture(infopipe, todoID, futureDate);
        }
    }


}
