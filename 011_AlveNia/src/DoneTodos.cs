using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using BelneVio;
using CyleFen;

namespace AlveNia
{
    /// <summary>
    /// List of "Done Todos"
    /// </summary>
    public class DoneTodos
    {

        /// <summary>
        /// Default constructor
        /// </summary>
        public DoneTodos()
        {
            // Only DoneTodosList is set here. AlertsTableRowModelList stays null and TotalRecords
            // stays 0 until a caller fills them.
            DoneTodosList = new List<DoneTodo>();
        }

        /// <summary>
        /// Creates list of DoneTodo objects and initializes it with the list of DoneTodo objects for a user
        /// </summary>
        /// <param name="userId">"For whom these done todos will be generated"</param>
        /// <param name="cultureId">Client's culture or 2 digits language code</param>
        /// <param name="onlyActiveItems">Should be active items only or all the items</param>
        /// <param name="contextOrConnectionString">TopContractsV01Entities context or a string with connection string/test environment name</param>
        public DoneTodos(long userId, string cultureId, bool onlyActiveItems, object contextOrConnectionString = null)
        {
            // The list is created before the query, so a user with no matching rows gets an empty
            // list rather than null.
            DoneTodosList = new List<DoneTodo>();

            // Every DoneTodo is built inside this using block, so anything its constructor reads
            // from the entity runs while the context is still open.
            using (var context = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)))
            {
                // When onlyActiveItems is true, only rows with Dismissed == false pass. When it is
                // false, the ternary reduces to true and both dismissed and undismissed rows of
                // the user are returned. The query is deferred until ToList below.
                var dtds = context.DoneTodos.Where(p => p.UserID == userId && (onlyActiveItems ? p.Dismissed == false : true));

                // ToList runs the query once and buffers the rows, so the DoneTodo constructors
                // below work on loaded entities rather than on an open reader.
                foreach (var dtd in dtds.ToList())
                {
                    DoneTodosList.Add(new DoneTodo(dtd, cultureId));
                }
            }
        }

        /// <summary>
        /// Builds one page of alert-table rows instead of DoneTodo objects. This path leaves
        /// DoneTodosList null and fills AlertsTableRowModelList and TotalRecords.
        /// </summary>
        public DoneTodos(long userId, string cultureId, AlertPagingModel model, object contextOrConnectionString = null)
        {
            AlertsTableRowModelList = new List<AlveNia.Models.AlertsTableRowModel>();
            TotalRecords = 0;
            using (var context = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)))
            {
                // res.Key holds only the rows of the requested page. res.Value is the count of all
                // rows that matched the filters and search before Skip/Take, which a pager needs
                // to work out the number of pages.
                var res = GetDoneTodosByPagingSorting(userId, cultureId, model, context);
                AlertsTableRowModelList.AddRange(res.Key);
                TotalRecords = res.Value;

            }
        }

        /// <summary>
        /// Array of DoneTodo objects
        /// </summary>
        public List<DoneTodo> DoneTodosList
        {
            get;
            set;
        }

        /// <summary>
        /// Array of Alert Table objects
        /// </summary>
        public List<AlveNia.Models.AlertsTableRowModel> AlertsTableRowModelList { get; set; }

        /// <summary>
        /// Set only by the paging constructor. It is the filtered total, not the size of
        /// AlertsTableRowModelList.
        /// </summary>
        public int TotalRecords { get; set; }

        /// <summary>
        /// Dismiss a particular done todo
        /// </summary>
        /// <param name="itemid">Item id</param>
        /// <param name="contextOrConnectionString">TopContractsV01Entities context or a string with connection string/test environment name</param>
        public void DoneTodoDissmiss(long itemid, object contextOrConnectionString = null)
        {
            // SingleOrDefault returns null when no row has this id, which leads to the exception
            // below. It throws if more than one row shares the id. Only the Dismissed flag is
            // written; any existing dismissal description is left as it was.
            using (var context = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)))
            {
                var dtd = context.DoneTodos.SingleOrDefault(p => p.DoneTodoID == itemid);

                if (dtd == null)
                    throw new Exception("Item does not exists");

                dtd.Dismissed = true;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Dismiss a particular done todo with description
        /// </summary>
        /// <param name="itemid">Item id</param>
        /// <param name="contextOrConnectionString">TopContractsV01Entities context or a string with connection string/test environment name</param>
        public void DoneTodoDissmiss(long itemid, string dismissalDescription, object contextOrConnectionString = null)
        {
            using (var context = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)))
            {
                var dtd = context.DoneTodos.SingleOrDefault(p => p.DoneTodoID == itemid);

                if (dtd == null)
                    throw new Exception("Item does not exists");

                // The description and the flag are changed on the same tracked entity and written
                // together by one SaveChanges.
                dtd.DismissDescription = dismissalDescription;
                dtd.Dismissed = true;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Update done todo with action taken description
        /// </summary>
        /// <param name="itemid">Item id</param>
        /// <param name="actionsTakenDescription">Actions Taken Description</param>
        /// <param name="contextOrConnectionString">TopContractsV01Entities context or a string with connection string/test environment name</param>
        public void UpdateDoneTodoDissmiss(long itemid, string actionsTakenDescription, object contextOrConnectionString = null)
        {
            using (var context = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)))
            {
                var dtd = context.DoneTodos.SingleOrDefault(p => p.DoneTodoID == itemid);

                if (dtd == null)
                    throw new Exception("Item does not exists");

                // Only ActionsTakenDescription is written. The Dismissed flag is not touched here,
                // so the row keeps whatever dismissal state it had.
                dtd.ActionsTakenDescription = actionsTakenDescription;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Gets number of done todos, that are not dismissed
        /// </summary>
        /// <param name="userId">Todo recipient id</param>
        /// <param name="contextOrConnectionString">TopContractsV01Entities context or a string with connection string/test environment name</param>
        /// <returns>Number of undismissed done todos</returns>
        public static int GetNumNotDismissedDoneTodos(int userId, object contextOrConnectionString = null)
        {
            using (var context = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)))
            {
                // The count runs in the database; nothing is loaded. Rows of the user with
                // Dismissed == false are counted, so a user with none gets 0.
                return context.DoneTodos.Count(p => p.UserID == userId && p.Dismissed == false);
            }
        }

        public static List<DoneTodo> DoneTodosOfOthers(long userId, string cultureId, bool onlyActiveItems, object contextOrConnectionString = null)
        {
            List<DoneTodo> DoneTodosList = new List<DoneTodo>();
            using (var context = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)))
            {
                // Selects rows received by users other than userId whose linked ContractTodo has
                // userId as UpdateUserID. The onlyActiveItems ternary works as in the list
                // constructor.
                var dtds = context.DoneTodos.Where(p => p.UserID != userId && (onlyActiveItems ? p.Dismissed == false : true) && p.ContractTodo.UpdateUserID == userId);

                foreach (var dtd in dtds.ToList())
                {
                    DoneTodosList.Add(new DoneTodo(dtd, cultureId));
                }
            }
            // A new list is returned on every call and is empty when nothing matches.
            return DoneTodosList;
        }

        public void DissmissTodoForAllRecipients(long itemid, object contextOrConnectionString = null)
        {
            using (var context = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)))
            {
                // An unknown itemid makes this method return without any change or error, unlike
                // DoneTodoDissmiss, which throws.
                if (context.DoneTodos.Any(p => p.DoneTodoID == itemid))
                {
                    var ToDoID = context.DoneTodos.SingleOrDefault(p => p.DoneTodoID == itemid).OriginalTodoID;

                    var relatedDoneTodos = context.DoneTodos.Where(p => p.OriginalTodoID == ToDoID).ToList();


                    foreach (var dtd in relatedDoneTodos)
                    {
                        if (dtd == null)
                            throw new Exception("Item does not exists");

                        dtd.Dismissed = true;
                    }

                    // One SaveChanges writes all the changed flags together after the loop has set
                    // them.
                    context.SaveChanges();
                }
            }
        }

        public void DissmissTodosForSameEvent(List<long> ToDoIDs, object contextOrConnectionString = null)
        {
            // A passed TopContractsV01Entities instance is used as is, so its pending changes are
            // saved with these deletions. Any other value goes to Utilities.getTestEnvName to
            // build a new context.
            var context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            
                foreach (var ToDoID in ToDoIDs)
                {
                    var todo = context.ContractTodos.SingleOrDefault(ctd => ctd.TodoID == ToDoID);

                    // ToList loads the recipients first, so Remove does not change the query that
                    // is being read.
                    var recipients = context.ContractTodoRecipients.Where(rec => rec.TodoID == ToDoID).ToList();
                    foreach (var rec in recipients)
                    {
                        context.ContractTodoRecipients.Remove(rec);
                    }
                    context.ContractTodos.Remove(todo);

                }

                // Nothing is written until every id in the list has been processed. One
                // SaveChanges then commits all removals together.
                context.SaveChanges();
            
        }
        public long RecreateTodoForFuture(long UserID, long ToDoID, DateTime FutureToDoDate, Guid OrganizationIdentifier, object contextOrConnectionString = null)
        {
            CyleFen.ContractTodo todo = new CyleFen.ContractTodo();
            var context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            var doneTodo = context.DoneTodos.SingleOrDefault(u => u.DoneTodoID == ToDoID);
            if (doneTodo != null)
            {
                // The existence check and the fetch below are two separate queries on the same
                // OriginalTodoID.
                if (context.ContractTodos.Any(ctd => ctd.TodoID == doneTodo.OriginalTodoID))
                {
                    var prevTodo = context.ContractTodos.SingleOrDefault(ctd => ctd.TodoID == doneTodo.OriginalTodoID);
                    todo.ContractID = prevTodo.ContractID;
                    todo.ActivityID = prevTodo.ActivityID;
                    todo.MsgTypeID = prevTodo.MsgTypeID;
                    todo.Done = false;
                    todo.TodoDate = FutureToDoDate;
                    todo.UpdateUserID = UserID;
                    todo.UpdatingDate = DateTime.Now;
                    todo.OrganizationIdentifier = OrganizationIdentifier;
                    context.ContractTodos.Add(todo);
                    var recs = context.ContractTodoRecipients.Where(rec => rec.TodoID == doneTodo.OriginalTodoID).ToList();
                    foreach (var rec in recs)
                    {
                        CyleFen.ContractTodoRecipient recTodo = new CyleFen.ContractTodoRecipient();
                        recTodo.TodoID = rec.TodoID;
                        recTodo.UserID = rec.UserID;
                        recTodo.UpdateUserID = UserID;
                        recTodo.UpdatingDate = DateTime.Now;
                        todo.ContractTodoRecipients.Add(recTodo);
                    }

                    context.SaveChanges();
                }

            }
            return todo.TodoID;
        }

        /// <summary>
        /// The lookup uses FirstOrDefault on DoneTodoID. When nothing matches, a DoneTodo from the
        /// parameterless constructor is returned, so callers never get null.
        /// </summary>
        public static DoneTodo GetDoneTodo(long DoneToDoID, string cultureId, object contextOrConnectionString = null)
        {
            var context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            DoneTodo DT = new DoneTodo();
            var dtd = context.DoneTodos.FirstOrDefault(p => p.DoneTodoID == DoneToDoID);
            if (dtd != null)
            {
                return new DoneTodo(dtd, cultureId);
            }
            return new DoneTodo();
        }

        /// <summary>
        /// Matches through the ContractTodo navigation property rather than a foreign key column.
        /// If several rows match, FirstOrDefault returns one of them with no ordering set.
        /// </summary>
        public static DoneTodo GetDoneTodo(long ContractTodoID, long RecipientUserID, string cultureId, object contextOrConnectionString = null)
        {
            var context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            DoneTodo DT = new DoneTodo();
            var dtd = context.DoneTodos.FirstOrDefault(dtd1 => dtd1.UserID == RecipientUserID && dtd1.ContractTodo.TodoID == ContractTodoID);
            if (dtd != null)
            {
                return new DoneTodo(dtd, cultureId);
            }
            return new DoneTodo();
        }

        /// <summary>
        /// Clears both the Dismissed flag and DismissDescription on the first match. The result is
        /// the SaveChanges return value, the number of state entries written; it is 0 when no match
        /// exists.
        /// </summary>
        public static long UndismissDoneTodo(long ContractTodoID, long RecipientUserID, object contextOrConnectionString = null)
        {
            var context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            var dtd = context.DoneTodos.FirstOrDefault(dtd1 => dtd1.UserID == RecipientUserID && dtd1.ContractTodo.TodoID == ContractTodoID);
            if (dtd != null)
            {
                dtd.Dismissed = false;
                dtd.DismissDescription = null;
                long saveres = context.SaveChanges();
                return saveres;
            }
            return 0;
        }
        /// <summary>
        /// With no sort keys, rows are filtered and searched, counted, ordered by DoneDate newest
        /// first, then paged with Skip/Take in the database. Any sort key sends the whole request
        /// to SortingAlertData.
        /// </summary>
        private static KeyValuePair<List<AlveNia.Models.AlertsTableRowModel>, int> GetDoneTodosByPagingSorting(long userId, string cultureId, AlertPagingModel model, TopContractsV01Entities context)
        {
            IQueryable<CyleFen.DoneTodo> dtds = null;
            var totalRecords = 0;
            var AlertsTableRowModelList = new List<AlveNia.Models.AlertsTableRowModel>();

            // A null or empty sort list takes the default DoneDate ordering below.
            if (model.sort != null && model.sort.Count() > 0)
            {
                return SortingAlertData(context, userId, cultureId, model);
            }
            else
            {
                if (model.includeCreatedForOthers)
                {
                    // The filter has three ORed branches. The first takes the user's own rows. The
                    // second takes rows of others whose ContractTodo was last updated by the user,
                    // limited to OtherRecipientUserID when it is above 0. The third, when
                    // SystemAlerts is set, takes rows whose User is a robot, and onlyActiveItems
                    // does not apply to it. Example: userId 5, OtherRecipientUserID 9,
                    // onlyActiveItems true: an undismissed row of user 9 updated by 5 passes, a
                    // dismissed one does not, and rows of user 7 are excluded.
                    dtds = context.DoneTodos.Where(p => (p.UserID == userId && (model.onlyActiveItems ? p.Dismissed == false : true) || ((model.OtherRecipientUserID > 0 ? p.UserID == model.OtherRecipientUserID : p.UserID != userId) && (model.onlyActiveItems ? p.Dismissed == false : true) && p.ContractTodo.UpdateUserID == userId) || (model.SystemAlerts ? p.User.IsRobot == true : false)));
                    // A search text made only of whitespace counts as no search.
                    if (!String.IsNullOrWhiteSpace(model.SearchText))
                    {
                        // The count uses the same predicate as the page query, so TotalRecords
                        // matches the searched set. Both sides are lower-cased, which makes the
                        // match case-insensitive across title, alert description, actions taken
                        // and dismiss description.
                        totalRecords = dtds.Where(x => x.ContractTodo.AlertTitle.ToLower().Contains(model.SearchText.ToLower()) || x.ContractTodo.AlertDescription.ToLower().Contains(model.SearchText.ToLower()) || x.ActionsTakenDescription.ToLower().Contains(model.SearchText.ToLower()) || x.DismissDescription.ToLower().Contains(model.SearchText.ToLower())).Count();
                        // Rows are ordered before Skip so that pages are stable.
                        dtds = dtds.Where(x => x.ContractTodo.AlertTitle.ToLower().Contains(model.SearchText.ToLower()) || x.ContractTodo.AlertDescription.ToLower().Contains(model.SearchText.ToLower()) || x.ActionsTakenDescription.ToLower().Contains(model.SearchText.ToLower()) || x.DismissDescription.ToLower().Contains(model.SearchText.ToLower())).OrderByDescending(c => c.DoneDate).Skip(model.skip).Take(model.pageSize);
                    }
                    else
                    {
                        // Counted before Skip/Take, so the total covers every page.
                        totalRecords = dtds.Count();
                        dtds = dtds.OrderByDescending(c => c.DoneDate).Skip(model.skip).Take(model.pageSize);
                    }
                }
                else
                {
                    // Without includeCreatedForOthers only the user's own rows are taken, plus
                    // robot-owned rows when SystemAlerts is set.
                    dtds = context.DoneTodos.Where(p => (p.UserID == userId && (model.onlyActiveItems ? p.Dismissed == false : true)) || (model.SystemAlerts ? p.User.IsRobot == true : false));
                    if (!String.IsNullOrWhiteSpace(model.SearchText))
                    {
                        totalRecords = dtds.Where(x => x.ContractTodo.AlertTitle.ToLower().Contains(model.SearchText.ToLower()) || x.ContractTodo.AlertDescription.ToLower().Contains(model.SearchText.ToLower()) || x.ActionsTakenDescription.ToLower().Contains(model.SearchText.ToLower()) || x.DismissDescription.ToLower().Contains(model.SearchText.ToLower())).Count();
                        dtds = dtds.Where(x => x.ContractTodo.AlertTitle.ToLower().Contains(model.SearchText.ToLower()) || x.ContractTodo.AlertDescription.ToLower().Contains(model.SearchText.ToLower()) || x.ActionsTakenDescription.ToLower().Contains(model.SearchText.ToLower()) || x.DismissDescription.ToLower().Contains(model.SearchText.ToLower())).OrderByDescending(c => c.DoneDate).Skip(model.skip).Take(model.pageSize);
                    }
                    else
                    {
                        totalRecords = dtds.Count();
                        dtds = dtds.OrderByDescending(c => c.DoneDate).Skip(model.skip).Take(model.pageSize);
                    }
                }
                // ToList runs the paged query, so only one page of entities is loaded. Each one is
                // passed through the DoneTodo constructor and then flattened into a table row.
                foreach (var dtd in dtds.ToList())
                {
                    var doneTodo = new DoneTodo(dtd, cultureId);

                    // The creator and recipient full names come from the DoneTodo object rather
                    // than from the entity.
                    var tableRow = new AlveNia.Models.AlertsTableRowModel()
                    {
                        ContractID = doneTodo.ContractID,
                        ParentContractTypeID = doneTodo.ParentContractTypeID,
                        ContractName = doneTodo.ContractName,
                        UserID = doneTodo.UserID,
                        Dismissed = doneTodo.Dismissed,
                        DoneTodoID = doneTodo.DoneTodoID,
                        AlertCreatedOn = doneTodo.AlertCreatedOn,
                        AlertTitle = doneTodo.AlertTitle,
                        EventName = doneTodo.EventName,
                        EventDate = doneTodo.EventDate,
                        AlertDescription = doneTodo.AlertDescription,
                        ActionsTakenDescription = doneTodo.ActionsTakenDescription,
                        DismissDescription = doneTodo.DismissDescription,
                        TodoCreatorFullName = doneTodo.TodoCreator.FullName,
                        TodoRecipientFullName = doneTodo.TodoRecipient.FullName,
                    };
                    AlertsTableRowModelList.Add(tableRow);
                }

                // Key holds the page rows and Value the filtered total, as the paging constructor
                // unpacks them.
                return new KeyValuePair<List<AlveNia.Models.AlertsTableRowModel>, int>(AlertsTableRowModelList, totalRecords);

            }
        }

        /// <summary>
        /// Works in two modes. If any sort key names a column computed by DoneTodo (CreatedBy,
        /// Alertinfo, Recipientsampstatus or AlertItem), every filtered row is converted to a table
        /// row, sorted in memory and then paged. Otherwise the ordering is applied to the
        /// IQueryable and Skip/Take run in the database.
        /// </summary>
        private static KeyValuePair<List<AlveNia.Models.AlertsTableRowModel>, int> SortingAlertData(TopContractsV01Entities context, long userId, string cultureId, AlertPagingModel model)
        {
            IOrderedEnumerable<AlveNia.Models.AlertsTableRowModel> result = null;
            IQueryable<CyleFen.DoneTodo> dtds = null;
            var AlertsTableRowModelList = new List<AlveNia.Models.AlertsTableRowModel>();
            var totalRecords = 0;
            // Set to true once rows have been loaded into AlertsTableRowModelList. It selects
            // in-memory ordering in the loop and in-memory paging at the end.
            var callIn2ndPath = false;
            if (model.includeCreatedForOthers)
            {
                dtds = context.DoneTodos.Where(p => (p.UserID == userId && (model.onlyActiveItems ? p.Dismissed == false : true) || ((model.OtherRecipientUserID > 0 ? p.UserID == model.OtherRecipientUserID : p.UserID != userId) && (model.onlyActiveItems ? p.Dismissed == false : true) && p.ContractTodo.UpdateUserID == userId) || (model.SystemAlerts ? p.User.IsRobot == true : false)));
                // This count is replaced below when a search text is present, so TotalRecords
                // always reflects the searched set.
                totalRecords = dtds.Count();
                if (!String.IsNullOrWhiteSpace(model.SearchText))
                {
                    totalRecords = dtds.Where(x => x.ContractTodo.AlertTitle.ToLower().Contains(model.SearchText.ToLower()) || x.ContractTodo.AlertDescription.ToLower().Contains(model.SearchText.ToLower()) || x.ActionsTakenDescription.ToLower().Contains(model.SearchText.ToLower()) || x.DismissDescription.ToLower().Contains(model.SearchText.ToLower())).Count();
                    dtds = dtds.Where(x => x.ContractTodo.AlertTitle.ToLower().Contains(model.SearchText.ToLower()) || x.ContractTodo.AlertDescription.ToLower().Contains(model.SearchText.ToLower()) || x.ActionsTakenDescription.ToLower().Contains(model.SearchText.ToLower()) || x.DismissDescription.ToLower().Contains(model.SearchText.ToLower()));
                }
            }
            else
            {
                // The filter matches the non-others branch of GetDoneTodosByPagingSorting, so both
                // modes select the same rows for the same model.
                dtds = context.DoneTodos.Where(p => (p.UserID == userId && (model.onlyActiveItems ? p.Dismissed == false : true) || (model.SystemAlerts ? p.User.IsRobot == true : false)));
                totalRecords = dtds.Count();
                if (!String.IsNullOrWhiteSpace(model.SearchText))
                {
                    totalRecords = dtds.Where(x => x.ContractTodo.AlertTitle.ToLower().Contains(model.SearchText.ToLower()) || x.ContractTodo.AlertDescription.ToLower().Contains(model.SearchText.ToLower()) || x.ActionsTakenDescription.ToLower().Contains(model.SearchText.ToLower()) || x.DismissDescription.ToLower().Contains(model.SearchText.ToLower())).Count();
                    dtds = dtds.Where(x => x.ContractTodo.AlertTitle.ToLower().Contains(model.SearchText.ToLower()) || x.ContractTodo.AlertDescription.ToLower().Contains(model.SearchText.ToLower()) || x.ActionsTakenDescription.ToLower().Contains(model.SearchText.ToLower()) || x.DismissDescription.ToLower().Contains(model.SearchText.ToLower()));
                }

            }

            // Each sortable column is accepted under either of two field names. Alertdate is not
            // in this list, so a sort on Alertdate alone stays on the database path.
            if (model.sort.Any(srt => srt.field == "CreatedBy" || srt.field == "נוצרעלידי" || srt.field == "Alertinfo" || srt.field == "מידעהתראה" || srt.field == "Recipientsampstatus" || srt.field == "נמעניםוסטטוס" || srt.field == "AlertItem" || srt.field == "פריטהתראה"))
            {
                
                // No Skip/Take is applied here, so the whole filtered and searched set is loaded
                // and converted before sorting.
                foreach (var dtd in dtds.ToList())
                {
                    var doneTodo = new DoneTodo(dtd, cultureId);

                    var tableRow = new AlveNia.Models.AlertsTableRowModel()
                    {
                        ContractID = doneTodo.ContractID,
                        ParentContractTypeID = doneTodo.ParentContractTypeID,
                        ContractName = doneTodo.ContractName,
                        UserID = doneTodo.UserID,
                        Dismissed = doneTodo.Dismissed,
                        DoneTodoID = doneTodo.DoneTodoID,
                        AlertCreatedOn = doneTodo.AlertCreatedOn,
                        AlertTitle = doneTodo.AlertTitle,
                        EventName = doneTodo.EventName,
                        EventDate = doneTodo.EventDate,
                        AlertDescription = doneTodo.AlertDescription,
                        ActionsTakenDescription = doneTodo.ActionsTakenDescription,
                        DismissDescription = doneTodo.DismissDescription,
                        TodoCreatorFullName = doneTodo.TodoCreator.FullName,
                        TodoRecipientFullName = doneTodo.TodoRecipient.FullName,
                    };
                    AlertsTableRowModelList.Add(tableRow);
                }
                callIn2ndPath = true;
            }

            int i = 0;
            foreach (var srt in model.sort)
            {
                // Alert date maps to AlertCreatedOn on the in-memory rows and to DoneDate on the
                // database path.
                if (srt.field == "Alertdate" || srt.field == "תאריךהתראה")
                {
                    if (callIn2ndPath)
                    {
                        if (i == 0)
                        {
                            // Only the exact string "asc" sorts ascending. Any other value,
                            // including null or "ASC", sorts descending.
                            if (srt.dir == "asc")
                                result = AlertsTableRowModelList.OrderBy(lst => lst.AlertCreatedOn);
                            else
                                result = AlertsTableRowModelList.OrderByDescending(lst => lst.AlertCreatedOn);
                        }
                        else
                        {
                            if (srt.dir == "asc")
                                result = result.ThenBy(lst => lst.AlertCreatedOn);
                            else
                                result = result.ThenByDescending(lst => lst.AlertCreatedOn);
                        }
                        i++;
                    }
                    else
                    {
                        // On the database path the ordering stays on the IQueryable, and Skip/Take
                        // below are applied after it.
                        if (srt.dir == "asc")
                            dtds = dtds.OrderBy(x => x.DoneDate);
                        else
                            dtds = dtds.OrderByDescending(x => x.DoneDate);
                    }
                }
                else if (srt.field == "Alertinfo" || srt.field == "מידעהתראה")
                {
                    if (callIn2ndPath)
                    {
                        if (i == 0)
                        {
                            // The key falls back from AlertTitle to EventName, then to EventDate
                            // as text, then to "". Example: a null title, an empty EventName and a
                            // set EventDate give the date string as the key.
                            if (srt.dir == "asc")
                                result = AlertsTableRowModelList.OrderBy(lst => !String.IsNullOrEmpty(lst.AlertTitle) ? lst.AlertTitle : (!String.IsNullOrEmpty(lst.EventName) ? lst.EventName : (lst.EventDate != null ? lst.EventDate.Value.ToString() :"")));
                            else
                                result = AlertsTableRowModelList.OrderByDescending(lst => !String.IsNullOrEmpty(lst.AlertTitle) ? lst.AlertTitle : (!String.IsNullOrEmpty(lst.EventName) ? lst.EventName : (lst.EventDate != null ? lst.EventDate.Value.ToString() : "")));
                        }
                        else
                        {
                            if (srt.dir == "asc")
                                result = result.ThenBy(lst => !String.IsNullOrEmpty(lst.AlertTitle) ? lst.AlertTitle : (!String.IsNullOrEmpty(lst.EventName) ? lst.EventName : (lst.EventDate != null ? lst.EventDate.Value.ToString() : "")));
                            else
                                result = result.ThenByDescending(lst => !String.IsNullOrEmpty(lst.AlertTitle) ? lst.AlertTitle : (!String.IsNullOrEmpty(lst.EventName) ? lst.EventName : (lst.EventDate != null ? lst.EventDate.Value.ToString() : "")));
                        }
                        i++;
                    }
                    else
                    {
                        if (srt.dir == "asc")
                            dtds = dtds.OrderBy(x => !String.IsNullOrEmpty(x.ContractTodo.AlertTitle) ? x.ContractTodo.AlertTitle : x.ContractTodo.AlertDescription);
                        else
                            dtds = dtds.OrderByDescending(x => !String.IsNullOrEmpty(x.ContractTodo.AlertTitle) ? x.ContractTodo.AlertTitle : x.ContractTodo.AlertDescription);
                    }
                }
                else if (srt.field == "CreatedBy" || srt.field == "נוצרעלידי")
                {
                    if (callIn2ndPath)
                    {
                        if (i == 0)
                        {
                            if (srt.dir == "asc")
                                result = AlertsTableRowModelList.OrderBy(lst => lst.TodoCreatorFullName);
                            else
                                result = AlertsTableRowModelList.OrderByDescending(lst => lst.TodoCreatorFullName);
                        }
                        else
                        {
                            if (srt.dir == "asc")
                                result = result.ThenBy(lst => lst.TodoCreatorFullName);
                            else
                                result = result.ThenByDescending(lst => lst.TodoCreatorFullName);
                        }
                        i++;
                    }
                    else
                    {
                        if (srt.dir == "asc")
                            dtds = dtds.OrderBy(x => x.ContractTodo.User.FirstName + " " + x.ContractTodo.User.MiddleName + " " + x.ContractTodo.User.LastName);
                        else
                            dtds = dtds.OrderByDescending(x => x.ContractTodo.User.FirstName + " " + x.ContractTodo.User.MiddleName + " " + x.ContractTodo.User.LastName);
                    }
                }
                else if (srt.field == "Recipientsampstatus" || srt.field == "נמעניםוסטטוס")
                {
                    if (callIn2ndPath)
                    {
                        if (i == 0)
                        {
                            if (srt.dir == "asc")
                                result = AlertsTableRowModelList.OrderBy(lst => lst.TodoRecipientFullName);
                            else
                                result = AlertsTableRowModelList.OrderByDescending(lst => lst.TodoRecipientFullName);
                        }
                        else
                        {
                            if (srt.dir == "asc")
                                result = result.ThenBy(lst => lst.TodoRecipientFullName);
                            else
                                result = result.ThenByDescending(lst => lst.TodoRecipientFullName);
                        }
                        i++;
                    }
                    else
                    {
                        if (srt.dir == "asc")
                            dtds = dtds.OrderBy(x => x.ContractTodo.User.FirstName + " " + x.ContractTodo.User.MiddleName + " " + x.ContractTodo.User.LastName);
                        else
                            dtds = dtds.OrderByDescending(x => x.ContractTodo.User.FirstName + " " + x.ContractTodo.User.MiddleName + " " + x.ContractTodo.User.LastName);
                    }
                }
                else if (srt.field == "AlertItem" || srt.field == "פריטהתראה")
                {
                    if (callIn2ndPath)
                    {
                        if (i == 0)
                        {
                            // Sorts by the numeric ContractID of the row.
                            if (srt.dir == "asc")
                                result = AlertsTableRowModelList.OrderBy(lst => lst.ContractID);
                            else
                                result = AlertsTableRowModelList.OrderByDescending(lst => lst.ContractID);
                        }
                        else
                        {
                            if (srt.dir == "asc")
                                result = result.ThenBy(lst => lst.ContractID);
                            else
                                result = result.ThenByDescending(lst => lst.ContractID);
                        }
                        i++;
                    }
                    else
                    {
                        if (srt.dir == "asc")
                            dtds = dtds.OrderBy(x => x.ContractTodo.ContractID);
                        else
                            dtds = dtds.OrderByDescending(x => x.ContractTodo.ContractID);
                    }
                }
            }

            // In-memory paging happens after the full ordering. Example: skip 20 and pageSize 10
            // return rows 21 to 30 of the sorted list.
            if (callIn2ndPath)
            {
                return new KeyValuePair<List<AlveNia.Models.AlertsTableRowModel>, int>((result.ToList().Skip(model.skip).Take(model.pageSize)).ToList(), totalRecords);
            }
            else
            {
                var alertRows = new List<AlveNia.Models.AlertsTableRowModel>();
                // Skip and Take are composed into the query, so only the requested page is loaded
                // before conversion.
                foreach (var dtd in dtds.Skip(model.skip).Take(model.pageSize).ToList())
                {
                    var doneTodo = new DoneTodo(dtd, cultureId);

                    var tableRow = new AlveNia.Models.AlertsTableRowModel()
                    {
                        ContractID = doneTodo.ContractID,
                        ParentContractTypeID = doneTodo.ParentContractTypeID,
                        ContractName = doneTodo.ContractName,
                        UserID = doneTodo.UserID,
                        Dismissed = doneTodo.Dismissed,
                        DoneTodoID = doneTodo.DoneTodoID,
                        AlertCreatedOn = doneTodo.AlertCreatedOn,
                        AlertTitle = doneTodo.AlertTitle,
                        EventName = doneTodo.EventName,
                        EventDate = doneTodo.EventDate,
                        AlertDescription = doneTodo.AlertDescription,
                        ActionsTakenDescription = doneTodo.ActionsTakenDescription,
                        DismissDescription = doneTodo.DismissDescription,
                        TodoCreatorFullName = doneTodo.TodoCreator.FullName,
                        TodoRecipientFullName = doneTodo.TodoRecipient.FullName,
                    };
                    alertRows.Add(tableRow);
                }
                // The returned total is the filtered count from above, not the number of rows on
                // this page.
                return new KeyValuePair<List<AlveNia.Models.AlertsTableRowModel>, int>(alertRows, totalRecords);



            }

        }


    }
}
