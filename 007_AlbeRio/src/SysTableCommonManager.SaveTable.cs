/*
 * Saves a batch of edited system-table entries for a system administrator. After guards on the
 * pipe, the admin flag and the entry list, it loads the requested table into systemTableData when
 * needed, drops entries both added and deleted, and stamps languages and the organisation
 * identifier on the rest. A switch on SystemTableType merges each entry into the cached collection
 * by key, runs that table's checks and writes the whole collection through one DataHandler.
 * Foreign-key failures become domain exceptions, often after restoring a snapshot, and successful
 * saves refresh the dependent caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using BelneVio;
using BelneVio.Diagnostics;
using AlveNia;
using AlveNia.Models;
using JalbeLioBackend.Utility;
using AlbeRio.Service;
using System.Text.RegularExpressions;
using System.Web;

namespace AlbeRio
{
    public sealed partial class SysTableCommonManager
    {
        /// <summary>
        /// Save system table entries. SystemTableType must be declared and not null
        /// </summary>
        ///<param name="EntriesToSave">important: is a pseudo full list of entries to be saved.
        ///New entries carry ID=-1</param>
        public int SaveTable(TopContractsBLBase.InfoPipe InfoPipe, List<SysTableEntryBaseOfBase> EntriesToSave, SysTables? sysTableType = null)
        {//This method needs to stay in BL, the EntriesToSave need to be created there

            // The pipe is stored on the instance before it is checked, because the Users case
            // later reads this.InfoPipe rather than the parameter. The guards below rely on
            // LogWarningAndThrowException throwing: each following line dereferences InfoPipe or
            // InfoPipe.User with no further null check.
            this.InfoPipe = InfoPipe;
            // A null pipe is reported as a channel-identification failure, with "Saving table" as
            // the extra text passed to the helper.
            if (InfoPipe == null)
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveTable", "InfoPipe is null", typeof(ExceptionSecurityAdminIdentifyChannel), "Saving table");
            // A pipe without a user is a separate exception type from a missing pipe, so callers
            // can tell the two apart.
            if (InfoPipe.User == null)
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveTable", "InfoPipe UserID is null", typeof(ExceptionSecurityAdminIdentifyUser), "Saving table");

            // Only system administrators may save any table. This check runs before the requested
            // table is loaded.
            if(!InfoPipe.User.SysAdmin)
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveTable", "No Sys Admin", typeof(ExceptionSecurityAdminSaveUserNotSysAdmin), "System table: " + SystemTableType.ToString());

            // The list is edited in place further down by RemoveAll, so the caller's list loses
            // its phantom entries too; only a null list is rejected, and an empty list goes on to
            // merge nothing.
            if (EntriesToSave == null)
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveTable", "EntriesToSave are missing", typeof(ExceptionDataAdminSaveData));

            // Without an explicit type, the previously loaded table decides which case runs below.
            if (!sysTableType.HasValue && systemTableData == null)
                Utils.LogWarningAndThrowException("SysTableCommonManager - SaveTable", "System table type unknown", typeof(ExceptionDataAdminSaveData));

            // An explicit type is only a request to load; the switch below still reads
            // SystemTableType, so the load is what aligns the two for this call.
            if (sysTableType.HasValue)
            {
                // The table is reloaded when a different type is requested or when nothing is
                // cached for the requested type. Otherwise the cached systemTableData is merged
                // into.
                if ((SystemTableType == sysTableType && systemTableData == null) || (SystemTableType != sysTableType))
                {
                    // Units of the organisation are loaded through their own method rather than
                    // GetSystemTable, which is why the Organization case later casts
                    // systemTableData to Organization.
                    if (sysTableType == SysTables.Organization)
                        GetOrganization(InfoPipe, true);
                    else
                        GetSystemTable((SysTables)sysTableType, InfoPipe, true, true);
                }
            }
            
            // The log is written after any load, so it names the table that the switch is about to
            // save rather than the requested type alone.
            Logger.WriteGeneralInformation("SysTableCommonManager - SaveTable", "User {0}(#{1}) has requested to save system table {2}. ",
                                           InfoPipe.User.FullName, InfoPipe.User.ID, SystemTableType);


            // Entries that were added and removed in the same session are dropped, so they never
            // reach the database.
            if (EntriesToSave.Any(ent => ent.New && ent.Deleted))//delete newly added but not saved
                EntriesToSave.RemoveAll(ent => ent.New && ent.Deleted);

            // Languages and the organisation identifier are added before merging, so the cached
            // list receives complete entries.
            addLanguagesToNewRecords(EntriesToSave);
            addOrganizationIdentifierToRecords(EntriesToSave);

            // One handler, built with the organisation identifier from the application prefs,
            // serves every case; each case calls a Save or SaveFields overload that matches its
            // collection type.
            DataHandler handler = new DataHandler(InfoPipe.AppPrefs.OrganizationIdentifier);
            // Holds the result of the latest FindIndex; -1 means the entry's key was not found in
            // the cached list and the entry is appended.
            int index = -1;
            // Carries the handler's row count back to the caller. In the Users case it is also
            // reused for the licence counts before the handler result overwrites it.
            int count = 0;

            // Created once for every table type; only the ContractTypes, Statuses, Fields and
            // SavedSearches cases read dashboard buttons from it.
            DashboardButtonService dashboardButtonService = new DashboardButtonService();
            // Each case casts systemTableData and each entry to its concrete type, so entries that
            // do not match the loaded table fail with an InvalidCastException before anything is
            // written.
            switch (SystemTableType)
            {
                // Applications take no snapshot before merging, so a failed save leaves the merged
                // edits in the cached list, unlike most other cases.
                case SysTables.Applications:
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        // Every entry in the batch is expected to be an application; the cast
                        // throws on any other entry type.
                        AlveNia.Application entry = (AlveNia.Application)ent;
                        // The list reference is re-read on each pass, so entries appended earlier
                        // in this loop can be matched by later entries with the same key.
                        List<AlveNia.Application> list = ((AlveNia.Applications)systemTableData).Entries;
                        // Applications are matched on ApplicationID, not ID, and with no null
                        // check. For example, an entry with ApplicationID 4 replaces the cached
                        // row with ApplicationID 4; an unmatched one is appended.
                        if ((index = list.FindIndex(ee => ee.ApplicationID == entry.ApplicationID)) >= 0)
                            ((AlveNia.Applications)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.Applications)systemTableData).Entries.Add(entry);
                    }
                    // Only the handler call is guarded; the merge above has already changed the
                    // cached list when an exception arrives here.
                    try
                    {
                        // Saving applications refreshes no cache and updates no ticks; the
                        // handler's count is returned as it is.
                        count = handler.Save((AlveNia.Applications)systemTableData);
                    }
                    catch (Exception ex)
                    {
                        // The exception is matched by type name. DbUpdateException nests the
                        // database error two levels deep, so the constraint name is read from
                        // InnerException.InnerException.
                        if (ex.GetType().ToString() == "System.Data.Entity.Infrastructure.DbUpdateException" && ex.InnerException != null)
                        {
                            // When the database error has no second-level inner exception, the
                            // exception is rethrown without being logged.
                            if (ex.InnerException.InnerException != null)
                            {
                                // A delete blocked by this constraint is turned into a domain
                                // exception and logged as a warning. Any other database error is
                                // rethrown as an error.
                                if (ex.InnerException.InnerException.Message.Contains("FK_ContractApplications_Applications"))
                                {
                                    // The blocked delete is logged at Warning level, since it is
                                    // an expected domain case rather than a database fault.
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Warning);
                                    throw new ExceptionDataAdminSaveDeleteApplicationsWithData();
                                }
                                else
                                {
                                    // Any other database error is logged at Error level with the
                                    // full error text from Logger.GetErrorsText.
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                                    // "throw ex" restarts the stack trace at this line.
                                    throw ex;
                                }
                            }
                            else
                                throw ex;
                        }
                        else
                        {
                            // Exceptions of any other type, such as those raised inside the
                            // handler before the database is reached, are logged as errors and
                            // rethrown.
                            Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                            throw ex;
                        }
                    }
                    // Leaving through break, the method reaches the final return with count
                    // holding the handler's result.
                    break;
                // Contract types are keyed by ID; the snapshot, the merge and the dashboard-button
                // check all run before the write.
                case SysTables.ContractTypes:
                    // This is a shallow copy of the cached list taken before merging. The catch
                    // block puts it back, so a failed save leaves the cache without the unsaved
                    // edits.
                    List<AlveNia.SystemTables.ContractType> deletedContractTypes = ((AlveNia.SystemTables.ContractTypes)systemTableData).Entries.ToList();
                    // Entries are merged in the order given, so when the batch holds two entries
                    // with the same ID the later one wins.
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        // All entries in a ContractTypes save must be contract types; a stray
                        // entry type throws the cast exception here.
                        AlveNia.SystemTables.ContractType entry = (AlveNia.SystemTables.ContractType)ent;
                        List<AlveNia.SystemTables.ContractType> list = ((AlveNia.SystemTables.ContractTypes)systemTableData).Entries;
                        // The entry replaces the cached row only when its ID is set and found. New
                        // rows (ID null) are always appended to the cached list that the handler
                        // saves.
                        if ((index = list.FindIndex(ee => ee.ID == entry.ID)) >= 0 && entry.ID != null)
                            ((AlveNia.SystemTables.ContractTypes)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.SystemTables.ContractTypes)systemTableData).Entries.Add(entry);
                    }
                    // Create-item dashboard buttons are loaded so that a contract type a button
                    // points to cannot be deleted.
                    List<AlveNia.Models.DashboardButtonModels.CreateItemButtonViewModel> updated = dashboardButtonService.GetDashboardButtonModels().Where(btn => btn.ElementType == ElementType.CreateItem).Cast<AlveNia.Models.DashboardButtonModels.CreateItemButtonViewModel>().ToList();
                    // The button check runs after merging, so a throw here leaves the merged edits
                    // in the cached list; the snapshot is restored only in the catch below.
                    if ((updated != null) && (EntriesToSave != null))
                    {
                        // Only entries that are both deleted and already stored are checked. New
                        // deleted ones were removed earlier.
                        foreach (SysTableEntryBaseOfBase ent in EntriesToSave.Where(ent => ent.Deleted && !ent.New))
                        {
                            AlveNia.SystemTables.ContractType entry = (AlveNia.SystemTables.ContractType)ent;
                            // A button is matched through its action's ContractTypeID; a single
                            // matching button is enough to stop the whole save.
                            if (updated.Any(btn => btn.Action.ContractTypeID == entry.ID))
                            {
                                // Thrown before the handler is called, so none of the batch is
                                // written when any deleted contract type still has a button.
                                throw new ExceptionDataAdminSaveDeleteContractTypeWithDashboardButton();
                            }
                        }
                    }
                    try
                    {
                        // The handler writes the merged cached list as a whole, including rows
                        // that were not part of EntriesToSave.
                        count = handler.Save((AlveNia.SystemTables.ContractTypes)systemTableData);
                        // The cache is rebuilt first, so the structure-tick checks below read the
                        // updated field-group mapping.
                        ApplicationCachedData.reInitCacheData();
                        // New item types change the contract structure only when some field group
                        // is mapped to all item types. Any deletion always changes it.
                        if ((EntriesToSave.Any(ent => ent.New)) && ApplicationCachedData.FieldGroupsMappedToAllItemTypes.Count() > 0)
                        {
                            // Both conditions are tested independently, so a batch with new and
                            // deleted entries can update the structure ticks twice.
                            ApplicationCachedData.UpdateContractStructureCacheTicks();
                        }
                        if (EntriesToSave.Any(ent => ent.Deleted))
                        {
                            // A deleted entry updates the structure ticks even if the handler
                            // reports zero rows.
                            ApplicationCachedData.UpdateContractStructureCacheTicks();
                        }
                        // Display ticks and item-type caches are refreshed only when the handler
                        // reports saved rows.
                        if (count > 0)
                        {
                            // Display ticks are updated before the category and item-type services
                            // are rebuilt for the current culture.
                            ApplicationCachedData.UpdateContractDisplayCacheTicks();
                            // The category and item-type services are created fresh and refreshed
                            // only for the culture that CultureService reports as current.
                            AlbeRio.Service.CategoryService categoryService = new AlbeRio.Service.CategoryService();
                            ItemTypeService itemTypeService = new ItemTypeService();
                            CultureService cultureService = new CultureService();
                            categoryService.RefreshCache(cultureService.CurrentCultureID);
                            itemTypeService.RefreshCache(cultureService.CurrentCultureID);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ((AlveNia.SystemTables.ContractTypes)systemTableData).Entries = deletedContractTypes;
                        // Matching on the type's full name avoids a compile-time reference to the
                        // Entity Framework exception type; a derived type with another name would
                        // fall through to the generic branch.
                        if (ex.GetType().ToString() == "System.Data.Entity.Infrastructure.DbUpdateException" && ex.InnerException != null)
                        {
                            if (ex.InnerException.InnerException != null)
                            {

                                // Both texts must appear, so only a delete blocked by contracts of
                                // that type gets the friendly exception.
                                if (ex.InnerException.InnerException.Message.Contains("DELETE statement conflicted") && ex.InnerException.InnerException.Message.Contains("FK_Contracts_ContractTypes"))
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Warning);
                                    // The friendly exception carries a fixed text naming
                                    // ItemTypes, which is how contract types are referred to in
                                    // this message.
                                    throw new ExceptionDataAdminSaveDelSysEntryLinkedContract("Table being changed: ItemTypes");
                                }
                                else
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                                    throw ex;
                                }
                            }
                            else
                                throw ex;
                        }
                        else
                        {
                            Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                            throw ex;
                        }
                    }
                    break;
                // Currencies follow the contract-type pattern: a snapshot of the cached list, a
                // merge by ID that appends entries with a null ID, and a restore in the catch.
                case SysTables.Currencies:
                    List<AlveNia.SystemTables.Currency> deletedCurrencies = ((AlveNia.SystemTables.Currencies)systemTableData).Entries.ToList();
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        AlveNia.SystemTables.Currency entry = (AlveNia.SystemTables.Currency)ent;
                        List<AlveNia.SystemTables.Currency> list = ((AlveNia.SystemTables.Currencies)systemTableData).Entries;
                        if ((index = list.FindIndex(ee => ee.ID == entry.ID)) >= 0 && entry.ID != null)
                            ((AlveNia.SystemTables.Currencies)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.SystemTables.Currencies)systemTableData).Entries.Add(entry);
                    }
                    try
                    {
                        // No dashboard check applies to currencies, so the handler is called
                        // straight after the merge.
                        count = handler.Save((AlveNia.SystemTables.Currencies)systemTableData);
                        // The application cache is rebuilt after every successful currency save,
                        // even when the handler reports no rows; ticks and the currency service
                        // wait for a positive count.
                        ApplicationCachedData.reInitCacheData();
                        if (count > 0)
                        {
                            // The display ticks and the currency service cache are refreshed only
                            // when the handler reports saved rows.
                            ApplicationCachedData.UpdateContractDisplayCacheTicks();
                            CurrencyService currencyService = new CurrencyService();
                            CultureService cultureService = new CultureService();
                            currencyService.RefreshCache(cultureService.CurrentCultureID);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ((AlveNia.SystemTables.Currencies)systemTableData).Entries = deletedCurrencies;
                        if (ex.GetType().ToString() == "System.Data.Entity.Infrastructure.DbUpdateException" && ex.InnerException != null)
                        {
                            if (ex.InnerException.InnerException != null)
                            {

                                // Only a failure naming this constraint becomes the
                                // currency-with-data exception; other database errors are rethrown
                                // unchanged.
                                if (ex.InnerException.InnerException.Message.Contains("FK_ContractFields_Currencies"))
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Warning);
                                    throw new ExceptionDataAdminSaveDeleteCurrencyWithData();
                                }
                                else
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                                    throw ex;
                                }
                            }
                            else
                                throw ex;
                        }
                        else
                        {
                            Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                            throw ex;
                        }
                    }
                    break;
                // Currency rates use the same snapshot, merge and restore steps as currencies, but
                // nothing is refreshed after the write.
                case SysTables.CurrencyRates:
                    // Taken before merging, this list is what the catch block puts back if the
                    // write fails.
                    List<AlveNia.SystemTables.CurrencyRate> deletedCurrencyRates = ((AlveNia.SystemTables.CurrencyRates)systemTableData).Entries.ToList();
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        AlveNia.SystemTables.CurrencyRate entry = (AlveNia.SystemTables.CurrencyRate)ent;
                        List<AlveNia.SystemTables.CurrencyRate> list = ((AlveNia.SystemTables.CurrencyRates)systemTableData).Entries;
                        if ((index = list.FindIndex(ee => ee.ID == entry.ID)) >= 0 && entry.ID != null)
                            ((AlveNia.SystemTables.CurrencyRates)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.SystemTables.CurrencyRates)systemTableData).Entries.Add(entry);
                    }
                    try
                    {
                        // Rates refresh no cache after saving.
                        count = handler.Save((AlveNia.SystemTables.CurrencyRates)systemTableData);

                    }
                    catch (System.Exception ex)
                    {
                        ((AlveNia.SystemTables.CurrencyRates)systemTableData).Entries = deletedCurrencyRates;
                        if (ex.GetType().ToString() == "System.Data.Entity.Infrastructure.DbUpdateException" && ex.InnerException != null)
                        {
                            if (ex.InnerException.InnerException != null)
                            {

                                // Rate failures are matched on the currency-field constraint and
                                // reported with the currency exception.
                                if (ex.InnerException.InnerException.Message.Contains("FK_ContractFields_Currencies"))
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Warning);
                                    throw new ExceptionDataAdminSaveDeleteCurrencyWithData();
                                }
                                else
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                                    throw ex;
                                }
                            }
                            else
                                throw ex;
                        }
                        else
                        {
                            Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                            throw ex;
                        }
                    }
                    break;
                // Event types follow the same snapshot, merge and restore steps; a successful save
                // rebuilds the application cache and, on a positive count, the event-type service
                // cache.
                case SysTables.EventTypes:
                    List<AlveNia.SystemTables.EventType> deletedEventTypes = ((AlveNia.SystemTables.EventTypes)systemTableData).Entries.ToList();
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        AlveNia.SystemTables.EventType entry = (AlveNia.SystemTables.EventType)ent;
                        List<AlveNia.SystemTables.EventType> list = ((AlveNia.SystemTables.EventTypes)systemTableData).Entries;
                        if ((index = list.FindIndex(ee => ee.ID == entry.ID)) >= 0 && entry.ID != null)
                            ((AlveNia.SystemTables.EventTypes)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.SystemTables.EventTypes)systemTableData).Entries.Add(entry);
                    }
                    try
                    {
                        count = handler.Save((AlveNia.SystemTables.EventTypes)systemTableData);
                        // The application cache is rebuilt after any successful event-type save,
                        // whether or not rows were written.
                        ApplicationCachedData.reInitCacheData();
                        if (count > 0)
                        {
                            EventTypeService eventTypeService = new EventTypeService();
                            CultureService cultureService = new CultureService();
                            eventTypeService.RefreshCache(cultureService.CurrentCultureID);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ((AlveNia.SystemTables.EventTypes)systemTableData).Entries = deletedEventTypes;
                        if (ex.GetType().ToString() == "System.Data.Entity.Infrastructure.DbUpdateException" && ex.InnerException != null)
                        {
                            if (ex.InnerException.InnerException != null)
                            {

                                // A delete blocked by contract activities referring to the event
                                // type is reported with the event-type exception.
                                if (ex.InnerException.InnerException.Message.Contains("FK_ContractActivities_EventTypes"))
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Warning);
                                    throw new ExceptionDataAdminSaveDeleteEventTypeWithContract();
                                }
                                else
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                                    throw ex;
                                }
                            }
                            else
                                throw ex;
                        }
                        else
                        {
                            Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                            throw ex;
                        }
                    }
                    break;
                // Message types skip the application-cache rebuild; only the message-type service
                // is refreshed, and only on a positive count.
                case SysTables.MsgTypes:
                    List<AlveNia.SystemTables.MsgType> deletedMsgTypes = ((AlveNia.SystemTables.MsgTypes)systemTableData).Entries.ToList();
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        AlveNia.SystemTables.MsgType entry = (AlveNia.SystemTables.MsgType)ent;
                        List<AlveNia.SystemTables.MsgType> list = ((AlveNia.SystemTables.MsgTypes)systemTableData).Entries;
                        if ((index = list.FindIndex(ee => ee.ID == entry.ID)) >= 0 && entry.ID != null)
                            ((AlveNia.SystemTables.MsgTypes)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.SystemTables.MsgTypes)systemTableData).Entries.Add(entry);
                    }
                    try
                    {
                        // No pre-save checks apply to message types; the merged list goes straight
                        // to the handler.
                        count = handler.Save((AlveNia.SystemTables.MsgTypes)systemTableData);

                        if (count > 0)
                        {
                            MessageTypeService messageTypeService = new MessageTypeService();
                            CultureService cultureService = new CultureService();
                            messageTypeService.RefreshCache(cultureService.CurrentCultureID);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ((AlveNia.SystemTables.MsgTypes)systemTableData).Entries = deletedMsgTypes;
                        if (ex.GetType().ToString() == "System.Data.Entity.Infrastructure.DbUpdateException" && ex.InnerException != null)
                        {
                            if (ex.InnerException.InnerException != null)
                            {

                                // Only this to-do constraint is mapped to the
                                // message-type-with-data exception; other constraints are
                                // rethrown.
                                if (ex.InnerException.InnerException.Message.Contains("FK_ContractTodos_MsgTypes"))
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Warning);
                                    throw new ExceptionDataAdminSaveDeleteMessageTypeWithData();
                                }
                                else
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                                    throw ex;
                                }
                            }
                            else
                                throw ex;
                        }
                        else
                        {
                            Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                            throw ex;
                        }
                    }
                    break;
                // Statuses combine the snapshot and restore steps with a dashboard-button check on
                // deleted statuses.
                case SysTables.Statuses:
                    List<AlveNia.SystemTables.Status> deletedStatuses = ((AlveNia.SystemTables.Statuses)systemTableData).Entries.ToList();
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        AlveNia.SystemTables.Status entry = (AlveNia.SystemTables.Status)ent;
                        List<AlveNia.SystemTables.Status> list = ((AlveNia.SystemTables.Statuses)systemTableData).Entries;
                        if ((index = list.FindIndex(ee => ee.ID == entry.ID)) >= 0 && entry.ID != null)
                            ((AlveNia.SystemTables.Statuses)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.SystemTables.Statuses)systemTableData).Entries.Add(entry);
                    }
                    // The list of create-item buttons is reloaded for statuses. A status used by a
                    // button cannot be deleted.
                    updated = dashboardButtonService.GetDashboardButtonModels().Where(btn => btn.ElementType == ElementType.CreateItem).Cast<AlveNia.Models.DashboardButtonModels.CreateItemButtonViewModel>().ToList();
                    if ((updated != null) && (EntriesToSave != null))
                    {
                        foreach (SysTableEntryBaseOfBase ent in EntriesToSave.Where(ent => ent.Deleted && !ent.New))
                        {
                            AlveNia.SystemTables.Status entry = (AlveNia.SystemTables.Status)ent;
                            // A create-item button whose action names the status ID blocks the
                            // delete; the throw leaves the merged edits in the cache.
                            if (updated.Any(btn => btn.Action.StatusID == entry.ID))
                            {
                                throw new ExceptionDataAdminSaveDeleteStatusWithDashboardButton();
                            }
                        }
                    }
                    try
                    {
                        // The handler runs only after every deleted status has passed the button
                        // check.
                        count = handler.Save((AlveNia.SystemTables.Statuses)systemTableData);
                        // The cache is rebuilt after any successful status save; the status
                        // service is refreshed only for a positive count.
                        ApplicationCachedData.reInitCacheData();
                        if (count > 0)
                        {
                            StatusService statusService = new StatusService();
                            CultureService cultureService = new CultureService();
                            statusService.RefreshCache(cultureService.CurrentCultureID);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ((AlveNia.SystemTables.Statuses)systemTableData).Entries = deletedStatuses;
                        if (ex.GetType().ToString() == "System.Data.Entity.Infrastructure.DbUpdateException" && ex.InnerException != null)
                        {
                            if (ex.InnerException.InnerException != null)
                            {

                                // Deleting a status still used by contracts is turned into the
                                // statuses-with-data exception.
                                if (ex.InnerException.InnerException.Message.Contains("FK_Contracts_Statuses"))
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Warning);
                                    throw new ExceptionDataAdminSaveDeleteStatusesWithData();
                                }
                                else
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                                    throw ex;
                                }
                            }
                            else
                                throw ex;
                        }
                        else
                        {
                            Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                            throw ex;
                        }
                    }
                    break;
                // Users are validated entry by entry during the merge and then as a whole list,
                // and every check runs before the handler writes anything.
                case SysTables.Users:
                    // Index is reset here, and the Users case returns directly instead of leaving
                    // through break.
                    index = 0;
                    // The loop does not skip deleted entries, so a user being deleted must still
                    // have a unit, an access identifier and a first name. Entries before a failing
                    // one are already merged into the cache when it throws.
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        AlveNia.SystemTables.User entry = (AlveNia.SystemTables.User)ent;
                        // Users must have a unit, an access identifier and a first name. The first
                        // offending entry stops the save.
                        if (entry.UnitID < 0)
                            throw new ExceptionDataAdminSaveUserWithoutUnit();
                        // A null or empty access identifier is rejected; whitespace alone passes
                        // this check.
                        if (string.IsNullOrEmpty(entry.AccessIdentifier))
                            throw new ExceptionDataAdminSaveUserWithoutAccessIdentifier();
                        // The first name check comes after the access identifier, so an entry
                        // missing both reports the identifier.
                        if (string.IsNullOrEmpty(entry.FirstName))
                            throw new ExceptionDataAdminSaveUserWithoutFirstName();
                        // Without the multi-language licence, every saved user is forced to the
                        // organisation's default culture.
                        if (!this.InfoPipe.AppLicense.AllowMultipleLanguages)
                            entry.DefaultCultureIdentifier = this.InfoPipe.AppPrefs.DefaultCulture;
                        // The culture has been forced before the merge, so the cached user already
                        // carries the adjusted culture.
                        List<AlveNia.SystemTables.User> list = ((AlveNia.SystemTables.Users)systemTableData).Entries;
                        // A user with a null ID is appended even if a cached user with a null ID
                        // exists.
                        if ((index = list.FindIndex(ee => ee.ID == entry.ID)) >= 0 && entry.ID != null)
                            ((AlveNia.SystemTables.Users)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.SystemTables.Users)systemTableData).Entries.Add(entry);
                    }

                    // This also throws when the merged list is empty, because zero deleted equals
                    // zero entries. At least one user must remain after the save.
                    if (((AlveNia.SystemTables.Users)systemTableData).Entries.Count(ent => ent.Deleted) == ((AlveNia.SystemTables.Users)systemTableData).Entries.Count())
                        throw new ExceptionDataAdminSaveNoUsersRemaining();

                    // This is checked on the whole merged list, counting only entries that are
                    // not deleted, as the predicate shows.
                    if (!((AlveNia.SystemTables.Users)systemTableData).Entries.Any(ent => ent.SysAdmin && !ent.Deleted))
                        throw new ExceptionDataAdminSaveNoSysAdminRemaining();

                    // The total of non-deleted users may not exceed viewing plus editing seats.
                    // For example, 5 viewing and 3 editing allow at most 8 active users.
                    if ((count = ((AlveNia.SystemTables.Users)systemTableData).Entries.Count(ent => !ent.Deleted)) > InfoPipe.AppLicense.MaxViewingUsers + InfoPipe.AppLicense.MaxEditingUsers)
                        throw new ExceptionDataAdminSaveMaxViewUsers("Max users: " + InfoPipe.AppLicense.MaxViewingUsers + ", requested users: " + count);
                    // Unrestricted users are limited by the editing seats alone. With 3 editing
                    // seats, a fourth active unrestricted user is rejected.
                    if ((count = ((AlveNia.SystemTables.Users)systemTableData).Entries.Count(ent => !ent.Deleted && ent.Unrestricted)) > InfoPipe.AppLicense.MaxEditingUsers)
                        throw new ExceptionDataAdminSaveMaxUnrestrictedUsers(String.Format("Max users allowed by license: unrestricted-{0}; limited-{1}. Requested editing users: {2}", InfoPipe.AppLicense.MaxEditingUsers, InfoPipe.AppLicense.MaxViewingUsers, count));

                    // If there are fewer distinct access identifiers than active users, some
                    // identifier is repeated. The comparison uses default string equality, so it
                    // is case-sensitive.
                    if (((AlveNia.SystemTables.Users)systemTableData).Entries.Where(ent => !ent.Deleted).Select(usr => usr.AccessIdentifier).Distinct().Count() < ((AlveNia.SystemTables.Users)systemTableData).Entries.Where(ent => !ent.Deleted).Count())
                        throw new ExceptionDataAdminSaveAccessIdentifierAlreadyExists();

                    // Roles.Get(true) is called for every active user, and Single throws if the
                    // user's DefaultRoleID matches no role or more than one.
                    foreach (AlveNia.SystemTables.User user in ((AlveNia.SystemTables.Users)systemTableData).Entries.Where(ent => !ent.Deleted))
                    {
                        //validation that usersLimitedRole flag is correct
                        AlveNia.SystemTables.Role userLimitedRole = AlveNia.SystemTables.Roles.Get(true).Entries.Single(r => r.ID == user.DefaultRoleID);
                        // A restricted user may not have a default role that allows editing.
                        if (!user.Unrestricted && userLimitedRole.CanEdit)
                            throw new ExceptionDataAdminSaveRestrictedUserRole();

                        // Only restricted users reach the contract check and the restriction flags
                        // below.
                        if (!user.Unrestricted)
                        {
                            // Only users already stored are checked against existing contracts. A
                            // new user has no contract links yet.
                            if (!user.New)
                            {
                                //VALIDATE ALL Restricted Users do not have Edit Roles
                                //Get all Roles
                                SysTableCommonManager manager = new SysTableCommonManager();

                                // A separate manager loads the roles table, so this instance's
                                // systemTableData, which holds the users, is left alone.
                                List<SysTableEntryBaseOfBase> rolesList = manager.GetSystemTableAsSysAdmin(SysTables.Roles, InfoPipe, true, false);
                                foreach (AlveNia.SystemTables.Role role in rolesList)
                                {
                                    // For each stored restricted user, every editing role is
                                    // tested against that user's contracts; one match rejects the
                                    // save.
                                    if (role.CanEdit)
                                    {
                                        // ID.Value throws if a stored user or role has no ID.
                                        if (AlveNia.Contracts.ExistContractsWithEditableRoles((int)user.ID.Value, (int)role.ID.Value))
                                            throw new ExceptionDataAdminSaveRestrictedUserWithEditableRole("User action: " + user.FullName + ", Role: " + role.EntryTexts[user.DefaultCultureIdentifier].DescShort);
                                    }
                                }
                            }
                            //Change Restrictions
                            user.AddContracts = false;
                            // Restricted users always have their add and delete contract flags
                            // cleared, whatever the entry carried.
                            user.DeleteContracts = false;
                        }
                    }

                    // A deleted user still referenced by a contract field blocks the whole save.
                    // The check happens before anything is written.
                    foreach (AlveNia.SystemTables.User user in ((AlveNia.SystemTables.Users)systemTableData).Entries.Where(ent => ent.Deleted))
                    {
                        // The cast on the nullable ID throws if a deleted user has no ID.
                        if (AlveNia.SystemTables.User.UserLinkedToContractField((long)user.ID))
                            throw new ExceptionDataAdminSaveDeleteUserLinkedWithContractField();
                    }

                    // The tuples hold the current identifier, the new identifier and the user
                    // name, as the parameters sent to the auth service below show.
                    List<Tuple<string, string, string>> updatedUsernames = new List<Tuple<string, string, string>>();
                    // The handler fills updatedUsernames with the identifier changes it saved.
                    // These changes are then sent to the web host below.
                    count = handler.Save((AlveNia.SystemTables.Users)systemTableData, InfoPipe.IsWebHosted, ref updatedUsernames);

                    // The web-hosted account store is updated only after the local save succeeded.
                    // A failure in one of these calls does not undo the local save.
                    if (InfoPipe.IsWebHosted)
                    {
                        // The merged list keeps its New and Deleted flags after the save, and the
                        // web-host steps below select users by these flags.
                        AlveNia.SystemTables.Users users = ((AlveNia.SystemTables.Users)systemTableData);
                        // New users get an auth entry keyed by their access identifier.
                        foreach (AlveNia.SystemTables.User user in users.Entries.Where(usr => usr.New))
                        {
                            // Each new user gets an auth entry keyed only by access identifier.
                            AddUserEntryInAuthDB(user.AccessIdentifier);
                        }

                        foreach (AlveNia.SystemTables.User user in users.Entries.Where(usr => usr.Deleted))
                        {
                            // The deleted user's access identifier, ID, organisation identifier
                            // and trimmed culture are sent as named parameters.
                            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                            parameters.Add(new KeyValuePair<string, string>("deletedUserAccessIdentifier", user.AccessIdentifier));
                            parameters.Add(new KeyValuePair<string, string>("deletedUserID", user.ID.ToString()));
                            parameters.Add(new KeyValuePair<string, string>("OrganizationID", user.OrganizationIdentifier.ToString()));
                            // Trim throws if DefaultCultureIdentifier is null. The same holds for
                            // the other web-host calls below.
                            parameters.Add(new KeyValuePair<string, string>("defaultCultureIdentifier", user.DefaultCultureIdentifier.Trim()));

                            // The log tag says Login - Authenticate although the call removes a
                            // user entry; only the route in the message changes.
                            Logger.WriteGeneralVerbose("Login - Authenticate", "Requesting authentication from URL {0}", "AuthUser/RemoveUserEntryFromAuthDB");

                            // The response is not inspected, so a refusal by the auth service
                            // leaves the local delete in place.
                            CommunicationChannel.GetResponse<JalbeLioBackend.Utility.Models.ResponseModel<Boolean>>("AuthUser/RemoveUserEntryFromAuthDB", user.DefaultCultureIdentifier.Trim(), parameters);
                        }

                        // Only users that existed before and are not being deleted are checked for
                        // password resets.
                        foreach (var user in users.Entries.Where(usr => !usr.New && !usr.Deleted))
                        {
                            // Password resets are sent only for users that already existed and are
                            // not being deleted.
                            if (user.IsResetPassword)
                            {
                                // The reset sends the organisation identifier, the access
                                // identifier as the email, the new password and whether the
                                // password must be changed on first use.
                                List<KeyValuePair<string, string>> resetParameters = new List<KeyValuePair<string, string>>();
                                resetParameters.Add(new KeyValuePair<string, string>("organizationIdentifier", user.OrganizationIdentifier.ToString()));
                                resetParameters.Add(new KeyValuePair<string, string>("email", user.AccessIdentifier));
                                resetParameters.Add(new KeyValuePair<string, string>("newPassword", user.NewPassword));
                                // IsForceUseChange is sent through bool.ToString, so the service
                                // receives "True" or "False".
                                resetParameters.Add(new KeyValuePair<string, string>("isTempPassword", user.IsForceUseChange.ToString()));

                                Logger.WriteGeneralVerbose("Login - Authenticate", "Requesting authentication from URL {0}", "OrganizationUser/ResetOrganizationUserPassword");

                                // As with deletions, the reset response is not checked before
                                // moving on.
                                CommunicationChannel.GetResponse<JalbeLioBackend.Utility.Models.ResponseModel<Boolean>>("OrganizationUser/ResetOrganizationUserPassword", user.DefaultCultureIdentifier.Trim(), resetParameters);
                            }
                        }
                        // The list is filled by the handler call above, so on a save that changed
                        // no identifiers this block does nothing.
                        if (updatedUsernames.Count() > 0)
                        {
                            foreach (Tuple<string, string, string> updatedEntry in updatedUsernames)
                            {
                                List<KeyValuePair<string, string>> parametersToSend = new List<KeyValuePair<string, string>>();
                                // Item1 and Item2 are sent as the current and new email, Item3 as
                                // the user name.
                                parametersToSend.Add(new KeyValuePair<string, string>("currentEmail", updatedEntry.Item1));
                                parametersToSend.Add(new KeyValuePair<string, string>("newEmail", updatedEntry.Item2));
                                parametersToSend.Add(new KeyValuePair<string, string>("userName", updatedEntry.Item3));

                                Logger.WriteGeneralVerbose("Login - Authenticate", "Requesting authentication from URL {0}", "AuthUser/UpdateUserInfoInAuthDB");

                                // The user is found by the new identifier (Item2) among the
                                // non-deleted users. If none matches, userToUpdate is null and the
                                // next line throws.
                                AlveNia.SystemTables.User userToUpdate = users.Entries.Where(usr => !usr.Deleted).FirstOrDefault(x => x.AccessIdentifier == updatedEntry.Item2);
                                // The culture of the user with the new identifier picks the
                                // language passed along with the update call.
                                CommunicationChannel.GetResponse<JalbeLioBackend.Utility.Models.ResponseModel<Boolean>>("AuthUser/UpdateUserInfoInAuthDB", userToUpdate.DefaultCultureIdentifier.Trim(), parametersToSend);
                            }
                        }

                    }

                    // The user cache is refreshed on every successful pass, even when the handler
                    // reports zero rows.
                    UserService usrService = new UserService();
                    usrService.RefreshCache();
                    // The Users case returns here, so it never reaches the final return.
                    return count;
                // Organisation entries are units, merged by ID like the other tables, and saved
                // with no pre-save checks.
                case SysTables.Organization:
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        AlveNia.SystemTables.Unit entry = (AlveNia.SystemTables.Unit)ent;
                        List<AlveNia.SystemTables.Unit> list = ((AlveNia.SystemTables.Organization)systemTableData).Entries;
                        if ((index = list.FindIndex(ee => ee.ID == entry.ID)) >= 0 && entry.ID != null)
                            ((AlveNia.SystemTables.Organization)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.SystemTables.Organization)systemTableData).Entries.Add(entry);
                    }
                    try
                    {
                        // A successful save rebuilds the application cache; display ticks are
                        // updated only for a positive count.
                        count = handler.Save((AlveNia.SystemTables.Organization)systemTableData);
                        ApplicationCachedData.reInitCacheData();
                        if (count > 0)
                        {
                            ApplicationCachedData.UpdateContractDisplayCacheTicks();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The Organization case has no snapshot, so after a failure the cached
                        // units keep the merged edits.
                        if (ex.GetType().ToString() == "System.Data.Entity.Infrastructure.DbUpdateException" && ex.InnerException != null)
                        {
                            if (ex.InnerException.InnerException != null)
                            {

                                // A unit still referenced by users cannot be deleted; that
                                // constraint becomes the organisation-with-data exception.
                                if (ex.InnerException.InnerException.Message.Contains("FK_Users_Organization"))
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Warning);
                                    throw new ExceptionDataAdminSaveDeleteOrganizationWithData();
                                }
                                else
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                                    throw ex;
                                }
                            }
                            else
                                throw ex;
                        }
                        else
                        {
                            Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                            throw ex;
                        }
                    }
                    break;
                // Roles go through a default-role check, then licence-driven rewriting of rights,
                // before the write.
                case SysTables.Roles:
                    // Taken before merging and before the rights below are rewritten, so a failed
                    // save restores the roles as they were cached.
                    List<AlveNia.SystemTables.Role> deletedRoles = ((AlveNia.SystemTables.Roles)systemTableData).Entries.ToList();
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        AlveNia.SystemTables.Role entry = (AlveNia.SystemTables.Role)ent;
                        List<AlveNia.SystemTables.Role> list = ((AlveNia.SystemTables.Roles)systemTableData).Entries;
                        if ((index = list.FindIndex(ee => ee.ID == entry.ID)) >= 0 && entry.ID != null)
                            ((AlveNia.SystemTables.Roles)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.SystemTables.Roles)systemTableData).Entries.Add(entry);
                    }
                    // Roles still used as some user's default role cannot be deleted. This is
                    // checked before the database sees the change.
                    foreach (AlveNia.SystemTables.Role deletedRole in ((AlveNia.SystemTables.Roles)systemTableData).Entries.Where(ent => ent.Deleted && ent.ID.HasValue))
                    {
                        // A single user whose default role is the deleted one blocks the whole
                        // batch.
                        if (AlveNia.SystemTables.User.AnyUserExistsWithDefaultRoleID(deletedRole.ID.Value))
                        {
                            // This block is logged at Information level, while database-side role
                            // failures are logged as warnings.
                            Logger.WriteGeneralInformation("SysTableCommonManager - SaveTable()", "An attempt to delete a role used as default role ID was blocked by the system");
                            throw new ExceptionDataAdminSaveDeleteRolesWithData();
                        }
                    }
                    // ensuring that the role's permissions sets are inline with license
                    foreach (AlveNia.SystemTables.Role role in ((AlveNia.SystemTables.Roles)systemTableData).Entries.Where(ent => !ent.Deleted))
                    {
                        // Without the base licence module, every active role is given all add,
                        // edit and delete rights.
                        if (!InfoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.Base_License))
                        {
                            // The rights are rewritten on the cached role objects, so they are
                            // what the handler saves whatever the caller sent.
                            role.AddActivities = true;
                            role.AddDocs = true;
                            role.AddTodos = true;
                            role.DeleteActivities = true;
                            role.DeleteDocs = true;
                            role.DeleteTodos = true;
                            role.EditActivities = true;
                            role.EditApps = true;
                            role.EditAuth = true;
                            role.EditDocs = true;
                            role.EditProperties = true;
                            role.EditTodos = true;
                        }

                        // A limited role loses all add, edit and delete rights. This runs after
                        // the licence block, so limited wins over it.
                        if (role.LimitedRole == true)
                        {
                            // A limited role thus ends with all twelve rights false even without
                            // the base licence.
                            role.AddActivities = false;
                            role.AddDocs = false;
                            role.AddTodos = false;
                            role.DeleteActivities = false;
                            role.DeleteDocs = false;
                            role.DeleteTodos = false;
                            role.EditActivities = false;
                            role.EditApps = false;
                            role.EditAuth = false;
                            role.EditDocs = false;
                            role.EditProperties = false;
                            role.EditTodos = false;
                        }
                        // ensuring that the view properties is never switched off
                        if (role.ViewProperties == false)
                        {
                            // Every active role is saved with ViewProperties set, so a caller
                            // cannot turn it off.
                            role.ViewProperties = true;
                        }
                    }

                    try
                    {
                        // Only a positive count refreshes the role service cache.
                        count = handler.Save((AlveNia.SystemTables.Roles)systemTableData);
                        if (count > 0)
                        {
                            RoleService roleService = new RoleService();
                            CultureService cultureService = new CultureService();
                            roleService.RefreshCache(cultureService.CurrentCultureID);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ((AlveNia.SystemTables.Roles)systemTableData).Entries = deletedRoles;
                        if (ex.GetType().ToString() == "System.Data.Entity.Infrastructure.DbUpdateException" && ex.InnerException != null)
                        {
                            if (ex.InnerException.InnerException != null)
                            {

                                // Only this constraint name is turned into the roles-with-data
                                // exception.
                                if (ex.InnerException.InnerException.Message.Contains("FK_TEST_Roles"))
                                {
                                    // A failure naming this constraint becomes the same
                                    // roles-with-data exception as the default-role check above.
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Warning);
                                    throw new ExceptionDataAdminSaveDeleteRolesWithData();
                                }
                                else
                                {
                                    Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                                    throw ex;
                                }
                            }
                            else
                                throw ex;
                        }
                        else
                        {
                            Logger.Write(LogCategory.Database, "SysTableCommonManager - SaveTable()", String.Format("Operation failed in attempt to save - {0}", Logger.GetErrorsText(ex)), TraceEventType.Error);
                            throw ex;
                        }
                    }
                    break;
                // Field groups are validated and cleaned entry by entry, their formulas are
                // rewritten into the stored form, and SaveFields writes them with a mapping of
                // temporary field IDs.
                case SysTables.Fields:
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        // Every entry must be a field group; the cast throws on any other type.
                        AlveNia.SystemTables.FieldGroup entry = (AlveNia.SystemTables.FieldGroup)ent;

                        // Each group must be visible to at least one contract type, or to all of
                        // them.
                        if (entry.ContractTypeIDsVisible.Count() <= 0 && !entry.VisibleToAllContractTypes)
                        {
                            // Thrown before the group is merged, so groups earlier in the batch
                            // are already in the cache.
                            throw new ExceptionDataAdminSaveGroupWithContractTypeMapping();
                        }


                        // cleanup phantoms: deleted new records
                        if (entry.GroupFields.Entries.Any(ent1 => ent1.New && ent1.Deleted))
                        {
                            // Phantom fields are removed from the group itself, which is the
                            // object then merged into the cache.
                            entry.GroupFields.Entries.RemoveAll(ent1 => ent1.New && ent1.Deleted);
                        }

                        //languages
                        addLanguagesToNewRecords(entry.GroupFields.Entries.Cast<SysTableEntryBaseOfBase>().ToList());

                        // Languages are added before this loop, so only field list items and
                        // formulas are checked here.
                        foreach (AlveNia.SystemTables.Field field in entry.GroupFields.Entries)
                        {
                            //delete any new but deleted items
                            if (field.FieldListItems != null && field.FieldListItems.Entries != null && field.FieldListItems.Entries.Count > 0)
                            {
                                // Phantom list items inside each field are removed the same way as
                                // phantom rows.
                                if (field.FieldListItems.Entries.Any(t => t.New && t.Deleted))
                                {
                                    // Only lists that exist and hold entries are cleaned; a null
                                    // list is skipped.
                                    field.FieldListItems.Entries.RemoveAll(t => t.New && t.Deleted);
                                }
                            }
                            // Fields of these two types must carry a formula.
                            if (field.FieldType == 22 || field.FieldType == 20)
                            {
                                if (String.IsNullOrEmpty(field.Formula))
                                {
                                    // A formula of whitespace passes this check; only null or
                                    // empty formulas are rejected.
                                    throw new ExceptionDataAdminSaveCalculateFieldWithoutFormula();
                                }

                            }

                        }


                        // The group is merged after all its fields pass, so a failing field keeps
                        // this group out of the cache.
                        List<AlveNia.SystemTables.FieldGroup> list = ((AlveNia.SystemTables.FieldGroups)systemTableData).Entries;
                        // New groups need a null ID to be appended. An existing ID replaces the
                        // cached group.
                        if ((index = list.FindIndex(ee => ee.ID == entry.ID)) >= 0 && entry.ID != null)
                            ((AlveNia.SystemTables.FieldGroups)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.SystemTables.FieldGroups)systemTableData).Entries.Add(entry);
                    }
                    // Add-record dashboard buttons keep their field group from being deleted.
                    List<AlveNia.Models.DashboardButtonModels.AddRecordButtonViewModel> updatedDBBtns = dashboardButtonService.GetDashboardButtonModels().Where(btn => btn.ElementType == ElementType.AddRecord).Cast<AlveNia.Models.DashboardButtonModels.AddRecordButtonViewModel>().ToList();
                    // Only groups being deleted that were already stored are checked against
                    // add-record buttons.
                    if ((updatedDBBtns != null) && (EntriesToSave != null))
                    {
                        foreach (SysTableEntryBaseOfBase ent in EntriesToSave.Where(ent => ent.Deleted && !ent.New))
                        {
                            AlveNia.SystemTables.FieldGroup entry = (AlveNia.SystemTables.FieldGroup)ent;
                            // One add-record button whose action names the group is enough to
                            // reject the whole batch.
                            if (updatedDBBtns.Any(btn => btn.Action.FieldGroupID == entry.ID))
                            {
                                throw new ExceptionDataAdminSaveDeleteFieldGroupWithDashboardButton();
                            }
                        }
                    }

                    // ensuring in the absence of AC UAM that all flags are readonly
                    if (!InfoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.Base_License))
                    {
                        // These access settings are applied to every active group in the merged
                        // list, not only to those in the batch.
                        foreach (AlveNia.SystemTables.FieldGroup group in ((AlveNia.SystemTables.FieldGroups)systemTableData).Entries.Where(ent => !ent.Deleted))
                        {
                            // Groups are made visible to listed roles only, rather than to all
                            // roles.
                            group.VisibleToAllRoles = false;
                            // Single throws unless exactly one role in InfoPipe.Roles is
                            // non-limited.
                            group.RoleIDsEditable = new List<long>() { InfoPipe.Roles.Single(r => r.LimitedRole == false).ID.Value };
                            // The visible roles are the first and last roles in InfoPipe.Roles;
                            // with a single role the list holds its ID twice.
                            group.RoleIDsVisible = new List<long>() { InfoPipe.Roles.First().ID.Value, InfoPipe.Roles.Last().ID.Value };
                        }
                    }
                    // The rewrite covers every active group in the cache, so stored formulas are
                    // passed through the same cleanup on each save.
                    foreach (AlveNia.SystemTables.FieldGroup group in ((AlveNia.SystemTables.FieldGroups)systemTableData).Entries.Where(ent => !ent.Deleted))
                    {
                        // Groups with a null or empty field list are skipped.
                        if (group.GroupFields.Entries != null && group.GroupFields.Entries.Count > 0)
                        {
                            // This turns the readable form made by TransformCalcFieldFormula back
                            // into the id form, e.g. "{g.12.Name}" becomes "{{{Field.12}}}".
                            foreach (AlveNia.SystemTables.Field field in group.GroupFields.Entries.Where(fld => fld.FieldType == 20 || fld.FieldType == 22))
                            {
                                // Tags are stripped before entities are decoded. This way an
                                // encoded "&lt;" in the formula survives as a literal '<' and is
                                // not taken for a tag.
                                Regex stripHTML = new Regex("<.*?>", RegexOptions.Compiled);
                                // Regex.Replace throws on a null input. The check above only
                                // guarantees a formula for entries in EntriesToSave, not for every
                                // group already in systemTableData.
                                field.Formula = stripHTML.Replace(field.Formula, string.Empty);
                                // Decoding runs after the tag strip, so entities such as "&amp;"
                                // become plain characters only once tags are gone.
                                field.Formula = HttpUtility.HtmlDecode(field.Formula);
                                // The same list collects the '{' positions, is copied to an array
                                // and cleared, then collects the '}' positions.
                                List<int> indexes = new List<int>();
                                // The i-th '{' is paired with the i-th '}', so a token is only cut
                                // out correctly when braces are not nested. The loops below
                                // collect both positions in order.
                                for (int i = 0; i < field.Formula.Length; i++)
                                {
                                    if (field.Formula[i] == '{')
                                    {
                                        indexes.Add(i);
                                    }
                                }
                                int[] startIndexes = indexes.ToArray();
                                indexes.Clear();
                                for (int i = 0; i < field.Formula.Length; i++)
                                {
                                    if (field.Formula[i] == '}')
                                    {
                                        indexes.Add(i);
                                    }
                                }
                                int[] endIndexes = indexes.ToArray();
                                // Kept unchanged as the source of the offsets while updatedFormula
                                // is rewritten.
                                string existingFormula = field.Formula;
                                // The rewrite runs only when there is at least one brace of each
                                // kind and both counts match. Otherwise the formula is kept as it
                                // stands after the HTML cleanup.
                                if (startIndexes.Length > 0 && endIndexes.Length > 0 && startIndexes.Length == endIndexes.Length)
                                {
                                    string updatedFormula = field.Formula;
                                    for (int i = 0; i < startIndexes.Length; i++)
                                    {
                                        // Offsets come from existingFormula, which is never
                                        // changed, because updatedFormula changes length as tokens
                                        // are replaced.
                                        string currentText = existingFormula.Substring(startIndexes[i], endIndexes[i] - startIndexes[i] + 1);
                                        // A token is split on dots; for "{p.12.5.Name}" the parts
                                        // are "{p", "12", "5" and "Name}".
                                        string[] parts = currentText.Split('.');
                                        // A token without a dot is left untouched.
                                        if (parts.Length > 1)
                                        {
                                            // The second part is the field ID and always starts
                                            // the new token, e.g. "12".
                                            string newText = parts[1];
                                            string codesPart = String.Empty;
                                            // Only a four-part token can carry a group ID.
                                            // "{g.12.Name}" has three parts and keeps "12";
                                            // "{p.12.5.Name}" has four, and its parsed 5 makes
                                            // "12.5".
                                            if (parts.Length == 4)
                                            {
                                                long parsedGroupID = 0;
                                                // A parts[2] that does not parse stays 0, so the
                                                // group suffix is added only for a positive number
                                                // and only when there are exactly four parts.
                                                long.TryParse(parts[2], out parsedGroupID);
                                                if (parsedGroupID > 0)
                                                {
                                                    newText = newText + @"." + parts[2];
                                                }
                                            }
                                            // Only the first of these letters found in the prefix
                                            // counts, tested in the order g, t, p, c. A prefix
                                            // with none of them leaves codesPart empty.
                                            if (parts[0].Contains('g'))
                                            {
                                                // Prefix g maps back to the field form, so
                                                // "{g.12.Name}" gives "{{{Field.12}}}".
                                                codesPart = "{{{Field.";
                                            }
                                            else if (parts[0].Contains('t'))
                                            {
                                                // Prefix t maps back to the group form, e.g.
                                                // "{{Group{Field.12}}}".
                                                codesPart = "{{Group{Field.";
                                            }
                                            else if (parts[0].Contains('p'))
                                            {
                                                // Prefix p maps back to the parent form;
                                                // "{p.12.5.Name}" gives
                                                // "{Parent{Group{Field.12.5}}}".
                                                codesPart = "{Parent{Group{Field.";
                                            }
                                            else if (parts[0].Contains('c'))
                                            {
                                                // Prefix c maps back to the children form, e.g.
                                                // "{Children{Group{Field.12}}}".
                                                codesPart = "{Children{Group{Field.";
                                            }
                                            // String.Replace swaps every occurrence of the token,
                                            // so repeated identical tokens are all rewritten in
                                            // one pass.
                                            updatedFormula = updatedFormula.Replace(currentText, codesPart + newText + @"}}}");
                                        }
                                    }
                                    // Written back only on the matched-braces path; otherwise the
                                    // formula keeps its stripped and decoded text.
                                    field.Formula = updatedFormula;
                                }
                            }
                        }
                    }

                    // Filled by SaveFields with the IDs it assigns, so the formula correction
                    // below can swap temporary IDs for stored ones.
                    Dictionary<int, long> calculatedFieldIndices = new Dictionary<int, long>();
                    // calculatedFieldIndices is filled by SaveFields, so the formula correction on
                    // the next call has to run after the save.
                    count = handler.SaveFields((AlveNia.SystemTables.FieldGroups)(systemTableData), InfoPipe.AppLicense.AllowChangeAuditing, (int)InfoPipe.User.ID, cascadeDelete, ref calculatedFieldIndices);

                    // The dividers are removed after the formula correction, and both run whether
                    // or not rows were saved.
                    AlveNia.SystemTables.Field.CorrectCalculatedFieldsFormula(calculatedFieldIndices);
                    // correct entityFieldsDividor
                    AlveNia.SystemTables.Field.RemoveEntityFieldsDividerIfAny();

                    // The application cache, and the search, category, item-type and field-group
                    // caches depend on fields, so all are refreshed after any saved change.
                    if (count > 0)
                    {
                        // The application cache is rebuilt only on a positive count, unlike tables
                        // that rebuild it after any save.
                        ApplicationCachedData.reInitCacheData();
                        // The advanced-search cache is refreshed without a culture, while the
                        // three services below use the current culture ID.
                        AlbeRio.AdvancedSearchService advanceSearchservice = new AlbeRio.AdvancedSearchService();
                        advanceSearchservice.RefreshCache();
                        AlbeRio.Service.CategoryService categoryService = new AlbeRio.Service.CategoryService();
                        ItemTypeService itemTypeService = new ItemTypeService();
                        FieldGroupsOfItemsService fieldGroupsOfItemsService = new FieldGroupsOfItemsService();
                        CultureService cultureService = new CultureService();
                        categoryService.RefreshCache(cultureService.CurrentCultureID);
                        itemTypeService.RefreshCache(cultureService.CurrentCultureID);
                        fieldGroupsOfItemsService.RefreshCache(cultureService.CurrentCultureID);
                    }
                    // Fields return here, so the final return is never reached for them.
                    return count;
                // Templates are merged into the cached template list and written with the user ID
                // and the pipe's culture.
                case SysTables.MSOfficeInfo:
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        // Every entry must be a template; the cast throws on any other entry type.
                        AlveNia.MSOfficeTemplate entry = (AlveNia.MSOfficeTemplate)ent;
                        List<AlveNia.MSOfficeTemplate> list = ((AlveNia.MSOfficeTemplates)systemTableData).Entries;
                        // Templates match on ID alone, with no null check, unlike most tables.
                        if ((index = list.FindIndex(ee => ee.ID == entry.ID)) >= 0)
                            ((AlveNia.MSOfficeTemplates)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.MSOfficeTemplates)systemTableData).Entries.Add(entry);
                    }
                    // Templates save with the user and culture and return at once, with no cache
                    // refresh.
                    return handler.Save((AlveNia.MSOfficeTemplates)systemTableData, (long)InfoPipe.User.ID, InfoPipe.CultureIdentifier);

                // Saved searches are merged by ID and checked against dashboard elements before
                // the handler writes them with the user ID.
                case SysTables.SavedSearches:
                    foreach (SysTableEntryBaseOfBase ent in EntriesToSave)
                    {
                        // Entries must be saved-search objects; the cast throws on any other type.
                        AlveNia.DasboardTables.SaveSearch entry = (AlveNia.DasboardTables.SaveSearch)ent;
                        List<AlveNia.DasboardTables.SaveSearch> list = ((AlveNia.DasboardTables.SaveSearchs)systemTableData).Entries;
                        if ((index = list.FindIndex(ee => ee.ID == entry.ID)) >= 0 && entry.ID != null)
                            ((AlveNia.DasboardTables.SaveSearchs)systemTableData).Entries[index] = entry;
                        else
                            ((AlveNia.DasboardTables.SaveSearchs)systemTableData).Entries.Add(entry);
                    }
                    // Any dashboard element tied to a saved search blocks that search's deletion.
                    List<AlveNia.Models.DashboardButtonModels.DashboardButtonViewModel> updatedDashboardBtns = dashboardButtonService.GetDashboardButtonModels().Where(btn => btn.SaveSearchID != null).ToList();
                    // Only saved searches that were already stored and are now deleted are
                    // checked.
                    if ((updatedDashboardBtns != null) && (EntriesToSave != null))
                    {
                        foreach (SysTableEntryBaseOfBase ent in EntriesToSave.Where(ent => ent.Deleted && !ent.New))
                        {
                            AlveNia.DasboardTables.SaveSearch entry = (AlveNia.DasboardTables.SaveSearch)ent;
                            // Any element whose SaveSearchID equals the search's ID blocks the
                            // delete, whatever its element type.
                            if (updatedDashboardBtns.Any(btn => btn.SaveSearchID == entry.ID))
                            {
                                throw new ExceptionDataAdminSaveDeleteSavedSearchWithDashboardElement();
                            }
                        }
                    }
                    // Only a positive count refreshes the advanced-search cache.
                    count = handler.Save((AlveNia.DasboardTables.SaveSearchs)systemTableData, (int)InfoPipe.User.ID);
                    // The search cache is refreshed for a positive count only; a save that wrote
                    // nothing leaves it as it is.
                    if (count > 0)
                    {
                        AlbeRio.AdvancedSearchService advanceSearchservice = new AlbeRio.AdvancedSearchService();
                        advanceSearchservice.RefreshCache();
                    }
                    // The handler's count is returned directly, skipping the final return.
                    return count;
            }
            // Types not listed in the switch save nothing and return 0.
            return count;
        }


    }

}
