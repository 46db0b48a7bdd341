using System;
using System.Collections.Generic;
using TopContractsBLBase;
using BelneVio;
using BelneVio.Diagnostics;
using AlveNia;
using AlveNia.Models;
using AlveNia.SystemTables;

namespace AlbeRio
{
    /// <summary>
    /// Stateless wrapper over AlveNia.DoneTodos. Every method except UndismissDoneTodo wraps
    /// whatever it catches in ExceptionUnknownTodosRead, so callers get the real cause only as the
    /// inner exception.
    /// </summary>
    public class TodosManager
    {
        #region Constructor

        public TodosManager()
        { }

        #endregion

        #region Public methods

        /// <summary>
        /// This function returns todos of different types joined. Supports paging and sorting.
        /// </summary>
        /// <param name="infoPipe">infoPipe</param>
        /// <param name="model">The filter, containg paging, sorting and only active items filter</param>
        /// <returns>returns the list of all existing active todos order by date and  the total row count.</returns>
        public KeyValuePair<List<AlertsTableRowModel>, int> GetTodos(InfoPipe infoPipe, AlertPagingModel model)
        {
            // The null and license checks sit inside this try. Their specific exceptions are
            // therefore caught below, logged, and rethrown wrapped in ExceptionUnknownTodosRead
            // rather than reaching the caller as thrown.
            try
            {
                // throw exception if infopipe is null
                if (infoPipe == null)
                {
                    throw new ExceptionSecurityContractIdentifyChannel();
                }

                // throw exception if module is not licensed
                if (!infoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.eSummaryCatalog))
                {
                    throw new ExceptionDataContractReadLicenseExpired();
                }

                // construct & initialize the alert model.
                AlveNia.DoneTodos doneTodos;
                List<AlertsTableRowModel> items = new List<AlertsTableRowModel>();

                // tell the log to send data.
                BelneVio.Diagnostics.Logger.WriteGeneralInformation("TodosManager - GetDoneTodos()", "Querying Alerts of user {0} where onlyActiveItems is {1}", infoPipe.User.FullName, model.onlyActiveItems);

                // The paging, sorting and active filter all travel inside model. The user ID is
                // cast to long and the culture passed as its string form.
                doneTodos = new AlveNia.DoneTodos((long)infoPipe.User.ID, infoPipe.CultureIdentifier.ToString(), model);

                // convert done todos into appropriate datacontract.
                Logger.WriteGeneralVerbose("TodosManager - GetDoneTodos()", "Done Todos list {0}", doneTodos == null ? "is empty." : "has " + doneTodos);


                // Each entry gets its view and edit flags from its own ContractID. That is two
                // permission checks per row, so the cost grows with page size.
                foreach (var entry in doneTodos.AlertsTableRowModelList)
                {
                    entry.UserPermittedToView = Utils.UserCanViewContract(entry.ContractID, infoPipe);
                    entry.UserPermittedToEdit = Utils.UserCanEditContract(entry.ContractID, infoPipe);

                    items.Add(entry);
                }

                // The count is DoneTodos.TotalRecords, not items.Count. With paging it can be
                // larger than the returned list.
                return new KeyValuePair<List<AlertsTableRowModel>, int>(items, doneTodos.TotalRecords);
            }
            catch (Exception ex)
            {
                // infoPipe is tested again here because the null check above throws into this same
                // catch.
                Logger.WriteExceptionCritical("TodosManager - GetDoneTodos()",
                    ex,
                    "failed quertying active alerts: {0}",
                    infoPipe == null ? "infopipe is null" : "User - " + infoPipe.User.FullName);
                throw new ExceptionUnknownTodosRead(ex);
            }

        }

        /// <summary>
        /// This function returns todos of different types joined and represents info as list. 
        /// </summary>
        /// <param name="infoPipe">infoPipe</param>
        /// <param name="onlyActiveItems">true, if the function shall only return active entries, false otherwise.</param>
        /// <returns>returns the list of all existing active todos order by date.</returns>
        public List<DoneTodoDto> GetDoneTodos(InfoPipe infoPipe,bool onlyActiveItems)
        {
            try
            {
                // throw exception if infopipe is null
                if (infoPipe == null)
                {
                    throw new ExceptionSecurityContractIdentifyChannel();
                }

                // throw exception if module is not licensed
                if (!infoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.eSummaryCatalog))
                {
                    throw new ExceptionDataContractReadLicenseExpired();
                }

                // construct & initialize the alert model.
                AlveNia.DoneTodos doneTodos;
                List<DoneTodoDto> items = new List<DoneTodoDto>();

                // tell the log to send data.
                BelneVio.Diagnostics.Logger.WriteGeneralInformation("TodosManager - GetDoneTodos()",
                    "Querying Alerts of user {0} where onlyActiveItems is {1}", 
                    infoPipe.User.FullName,
                    onlyActiveItems);

                doneTodos = new AlveNia.DoneTodos((long)infoPipe.User.ID, infoPipe.CultureIdentifier.ToString(), onlyActiveItems);
                // convert done todos into appropriate datacontract.
                Logger.WriteGeneralVerbose("TodosManager - GetDoneTodos()", "Done Todos list {0}", doneTodos == null ? "is empty." : "has " + doneTodos);

                // Each DoneTodo is copied into a DoneTodoDto first. The permission flags are set
                // on the DTO, using the DTO's ContractID.
                foreach (AlveNia.DoneTodo  entry in doneTodos.DoneTodosList)
                {
                        DoneTodoDto entryDto = new DoneTodoDto(entry);
                    entryDto.UserPermittedToView = Utils.UserCanViewContract(entryDto.ContractID, infoPipe);
                    entryDto.UserPermittedToEdit = Utils.UserCanEditContract(entryDto.ContractID, infoPipe);
                    items.Add(entryDto);
                }
                return items;
            }
            catch (Exception ex)
            {
                Logger.WriteExceptionCritical("TodosManager - GetDoneTodos()",
                    ex,
                    "failed quertying active alerts: {0}",
                    infoPipe == null ? "infopipe is null" : "User - " + infoPipe.User.FullName);
                throw new ExceptionUnknownTodosRead(ex);
            }

        }

        /// <summary>
        /// This function returns todos of different types joined and represents info as list for other recipient. 
        /// </summary>
        /// <param name="infoPipe">infoPipe</param>
        /// <param name="onlyActiveItems">true, if the function shall only return active entries, false otherwise.</param>
        /// <returns>returns the list of all existing active todos order by date.</returns>
        public List<DoneTodoDto> GetDoneTodosOfOtherRecipients(InfoPipe infoPipe, bool onlyActiveItems)
        {
            try
            {
                // throw exception if infopipe is null
                if (infoPipe == null)
                {
                    throw new ExceptionSecurityContractIdentifyChannel();
                }

                // throw exception if module is not licensed
                if (!infoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.eSummaryCatalog))
                {
                    throw new ExceptionDataContractReadLicenseExpired();
                }

                // construct & initialize the alert model.
                List<DoneTodoDto> items = new List<DoneTodoDto>();

                // Unlike the two methods above, this path writes no log entries, neither on
                // success nor in the catch.
                List<AlveNia.DoneTodo> doneTodos = AlveNia.DoneTodos.DoneTodosOfOthers((long)infoPipe.User.ID,
                    infoPipe.CultureIdentifier.ToString(), onlyActiveItems);

                // convert done todos into appropriate datacontract.
                foreach (AlveNia.DoneTodo entry in doneTodos)
                {
                    DoneTodoDto entryDto = new DoneTodoDto(entry);
                    entryDto.UserPermittedToView = Utils.UserCanViewContract(entryDto.ContractID, infoPipe);
                    entryDto.UserPermittedToEdit = Utils.UserCanEditContract(entryDto.ContractID, infoPipe);
                    items.Add(entryDto);
                }
                return items;
            }
            catch (Exception ex)
            {
                throw new ExceptionUnknownTodosRead(ex);
            }

        }

        /// <summary>
        /// This function dissmiss done todo.
        /// </summary>
        /// <param name="itemid">itemid</param>
        public void DoneTodoDissmiss(long itemid)
        {
            try
            {
                // The dismiss and update methods take no InfoPipe, so they do no identity or
                // license check. Any caller that can reach them acts on the given ID.
                DoneTodos doneTodos = new DoneTodos();
                doneTodos.DoneTodoDissmiss(itemid);
            }
            catch (Exception e)
            {
                throw new ExceptionUnknownTodosRead(e);
            }
        }

        /// <summary>
        /// Same as the single-argument overload, but passes a dismissal description through to
        /// DoneTodos.
        /// </summary>
        public void DoneTodoDissmiss(long itemid, string dismissalDescription)
        {
            try
            {
                DoneTodos doneTodos = new DoneTodos();
                doneTodos.DoneTodoDissmiss(itemid, dismissalDescription);
            }
            catch (Exception e)
            {
                throw new ExceptionUnknownTodosRead(e);
            }
        }

        /// <summary>
        /// Passes the single item ID to DoneTodos.DissmissTodoForAllRecipients.
        /// </summary>
        public void DissmissTodoForAllRecipients(long itemid)
        {
            try
            {
                DoneTodos doneTodos = new DoneTodos();
                doneTodos.DissmissTodoForAllRecipients(itemid);
            }
            catch (Exception e)
            {
                throw new ExceptionUnknownTodosRead(e);
            }
        }

        public void UpdateDoneTodoDissmiss(long itemid, string actionsTakenDescription)
        {
            try
            {
                DoneTodos doneTodos = new DoneTodos();
                doneTodos.UpdateDoneTodoDissmiss(itemid, actionsTakenDescription);
            }
            catch (Exception e)
            {
            	throw new ExceptionUnknownTodosRead(e);
            }
        }

        /// <summary>
        /// The whole ID list goes to DoneTodos in one call. Per-item handling, empty lists and
        /// duplicates are left to DoneTodos.
        /// </summary>
        public void DissmissTodosForSameEvent(List<long> ToDoIDs)
        {
            try
            {
                DoneTodos doneTodos = new DoneTodos();
                doneTodos.DissmissTodosForSameEvent(ToDoIDs);
            }
            catch (Exception e)
            {
                throw new ExceptionUnknownTodosRead(e);
            }
        }

        /// <summary>
        /// Returns the long produced by DoneTodos.RecreateTodoForFuture. The current user and
        /// organization come from infopipe, not from the caller.
        /// </summary>
        public long RecreateTodoForFuture(InfoPipe infopipe, long itemId, DateTime FutureToDoDate)
        {
            try
            {
                // throw exception if infopipe is null
                if (infopipe == null)
                {
                    throw new ExceptionSecurityContractIdentifyChannel();
                }

                // throw exception if module is not licensed
                if (!infopipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.eSummaryCatalog))
                {
                    throw new ExceptionDataContractReadLicenseExpired();
                }

                DoneTodos doneTodos = new DoneTodos();
                return doneTodos.RecreateTodoForFuture((long)infopipe.User.ID, itemId, FutureToDoDate, infopipe.User.OrganizationIdentifier);
            }
            catch (Exception e)
            {
                throw new ExceptionUnknownTodosRead(e);
            }
        }

        public List<ContractTodo> GetSameContractActivityTodos(InfoPipe infoPipe,
            long itemId)
        {

            try
            {
                // throw exception if infopipe is null
                if (infoPipe == null)
                {
                    throw new ExceptionSecurityContractIdentifyChannel();
                }

                // throw exception if module is not licensed
                if (!infoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.eSummaryCatalog))
                {
                    throw new ExceptionDataContractReadLicenseExpired();
                }

                List<ContractTodo> contractTodos = new List<ContractTodo>();
                DoneTodo doneTodo = DoneTodos.GetDoneTodo(itemId, infoPipe.CultureIdentifier);
                if (doneTodo != null)
                {
                    if (doneTodo.ActivityID.HasValue)
                    {
                        contractTodos.AddRange(
                            ContractTodo.GetSameContractActivityToDos(doneTodo.ActivityID.Value, 
                            doneTodo.ContractID,
                            (long)infoPipe.User.ID));
                    }
                }
 
                return contractTodos;
            }
            catch (Exception e)
            {
                throw new ExceptionUnknownTodosRead(e);
            }
        }

        /// <summary>
        /// Static and without license or identity checks. A null currentCulture fails on .Name
        /// inside the try and surfaces as ExceptionUnknownTodosRead.
        /// </summary>
        public static DoneTodo GetDoneTodo(System.Globalization.CultureInfo currentCulture,
            long doneTodoID)
        {
            try
            {
                return DoneTodos.GetDoneTodo(doneTodoID,
                    currentCulture.Name);
            }
            catch (Exception ex)
            {
                throw new ExceptionUnknownTodosRead(ex);
            }
        }

        public static DoneTodo GetDoneTodo(System.Globalization.CultureInfo currentCulture, 
            long ContractTodoID, 
            long RecipientUserID)
        {
            try
            {
                return DoneTodos.GetDoneTodo(ContractTodoID, RecipientUserID, currentCulture.Name);
            }
            catch (Exception ex)
            {
                throw new ExceptionUnknownTodosRead(ex);
            }
        }

        /// <summary>
        /// No try/catch here, so failures from DoneTodos reach the caller unwrapped.
        /// </summary>
        public static long UndismissDoneTodo(long ContractTodoID, long RecipientUserID)
        {
            long res = DoneTodos.UndismissDoneTodo(ContractTodoID, RecipientUserID);
            return res;
        }

        #endregion


    }
}
