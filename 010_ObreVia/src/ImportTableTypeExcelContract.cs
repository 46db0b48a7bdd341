/*
 * Imports contracts from the first worksheet of a table-layout Excel workbook stored in the
 * temporary storage folder. ImportTableTypeContractExcel finds a marker cell and treats each
 * non-blank title cell below it as the first row of one item, so each item owns a block of rows.
 * After a license-count check, it creates each contract with title, type and status, reloads it,
 * and fills events, alerts, users, documents and field groups from the block before saving. Names
 * are matched against lookup collections this class reads but does not fill, mostly after trimming
 * and lowercasing, and new child records get decreasing negative temporary IDs. A failing item has
 * its created contract deleted and gets a failure result, and the remaining items are still
 * processed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Diagnostics;
using System.Web.Mail;
using System.Net.Mail;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

using DralaLix;

using BelneVio;

using AlbeRio;
using TopContractsBLBase;

using AlveNia.Models.ItemTypeModels;

using LandaTra;

using TopContractsStorage;

using ValriBex;

using BelneVio.Diagnostics;

using ClosedXML.Excel;


namespace ObreVia
{
    /// <summary>
    /// The public entry point is ImportTableTypeContractExcel, and every other member is a helper
    /// it calls for each item's row range. The helpers change the Contract passed to them rather
    /// than returning values, so the order in which they are called matters.
    /// </summary>
    public class ImportTableTypeExcelContract : CachedDataWrapper
    {
        #region events
        
        /// <summary>
        /// Adds one ContractActivity for each event row of the item range, reading downward from
        /// row 1 and stopping at the first row whose event-section cells are all empty, so event
        /// rows must sit together at the top of the item. Each row must name exactly one known
        /// event type and must carry a readable date. The activities get IDs -1, -2, … with
        /// ActivityID equal to ID, which lets the alert and field steps later in the same import
        /// refer to these unsaved activities.
        /// </summary>
        private void ImportTableTypeExcelContractEvents(ExcelTableTypeTemplateWrapper templateWrapper, IXLRange wsItemRange, Contract objContract)
        {
            // A template without both event-section bounds has no events to import; the caller
            // only tests the start column, so this check also covers a missing end column.
            if (!templateWrapper.EventsSectionStartColumn.HasValue || !templateWrapper.EventsSectionEndColumn.HasValue)
            {
                return;
            }

            // Once the template has an events section, the type column is required for every
            // contract, so this fails the whole item before any row is read.
            if (!templateWrapper.EventTypeColumn.HasValue)
            {
                throw new ExceptionDataAdminImportEventTypeColumnMissing(string.Format("Contract named {0} in range {1}", objContract.ContractProperties.Name, wsItemRange.RangeAddress.ToString()));
            }

            int tempIndex = 0;

            // Row indexes are 1-based and relative to the item range, so j = 1 is the item's title
            // row.
            for (int j = 1; j <= wsItemRange.Rows().Count(); j++)
            {
                // A row counts as an event row if any cell between the section's start and end
                // columns has non-empty text, even when the type cell itself is blank; that case
                // is rejected just below.
                if (wsItemRange.Row(j).Cells(templateWrapper.EventsSectionStartColumn.Value, templateWrapper.EventsSectionEndColumn.Value).Any(x => x.GetString() != string.Empty))
                {
                    IXLCell eventTypeCell = wsItemRange.Row(j).Cell(templateWrapper.EventTypeColumn.Value);
                    string eventTypeName = eventTypeCell.GetString();

                    // A row with other event data but no type name is an error, not a skipped row,
                    // and the message carries the cell address.
                    if (string.IsNullOrWhiteSpace(eventTypeName))
                    {
                        throw new ExceptionDataAdminImportEventTypeNameNoMatch(string.Format("Event-Type name is missing from cell {0}", eventTypeCell.Address.ToString()));
                    }

                    // Trimmed, lowercase comparison on both sides, so " Renewal " in the sheet
                    // matches a type whose short description is "renewal". The query is lazy and
                    // runs again for each Count and First below.
                    var eventTypeModels = eventTypesModels.Where(x => x.ShortDescription.ToLower().Trim() == eventTypeName.ToLower().Trim());

                    bool throwException = false;

                    if (eventTypeModels == null)
                    {
                        throwException = true;
                    }

                    // When no event type matches, the no-match exception is raised with both the
                    // name and the cell address.
                    if (eventTypeModels.Count() == 0)
                    {
                        throwException = true;
                    }

                    if (throwException)
                    {
                        throw new ExceptionDataAdminImportEventTypeNameNoMatch(string.Format("Event-Type named {0} from cell {1} is not found in the system", eventTypeName, eventTypeCell.Address.ToString()));
                    }

                    // A name shared by several event types cannot be resolved to a single ID, so
                    // the import stops instead of picking one.
                    if (eventTypeModels.Count() > 1)
                    {
                        throw new ExceptionDataAdminImportEventTypeMultipleMatches(eventTypeName);
                    }

                    var objEvent = new ContractActivity();

                    objEvent.EventTypeID = (int)eventTypeModels.First().ID;

                    //Activity-Name - from excel
                    if (templateWrapper.EventNameColumn.HasValue)
                    {
                        // Name and description are optional: each is copied only when the template
                        // has the column and the cell holds non-blank text. Otherwise the new
                        // activity keeps whatever value it was constructed with.
                        string eventNameCellValue = wsItemRange.Row(j).Cell(templateWrapper.EventNameColumn.Value).GetString();

                        if (!string.IsNullOrWhiteSpace(eventNameCellValue))
                        {
                            objEvent.ActivityName = eventNameCellValue;
                        }
                    }

                    //Activity-Description - from excel
                    if (templateWrapper.EventDescriptionColumn.HasValue)
                    {
                        string eventDescriptionCellValue = wsItemRange.Row(j).Cell(templateWrapper.EventDescriptionColumn.Value).GetString();

                        if (!string.IsNullOrWhiteSpace(eventDescriptionCellValue))
                        {
                            objEvent.ActivityDescription = eventDescriptionCellValue;
                        }
                    }


                    //Activity-Date - from excel
                    if (templateWrapper.EventDateColumn.HasValue)
                    {
                        // The date is mandatory for every event row. GetValue<DateTime> converts
                        // the cell, and any conversion error is rethrown with the cell address and
                        // the original message.
                        IXLCell eventDateCell = wsItemRange.Row(j).Cell(templateWrapper.EventDateColumn.Value);

                        try
                        {
                            objEvent.ActivityStart = eventDateCell.GetValue<DateTime>();
                        }
                        catch (Exception ef)
                        {
                            throw new ExceptionDataAdminImportEventNoDate(string.Format("Date column caused an error in cell {0}. Error message: {1}.", eventDateCell.Address.ToString(), ef.Message));
                        }

                    }
                    else
                    {
                        // The template has an events section but no date column, so no event row
                        // can be valid.
                        throw new ExceptionDataAdminImportEventNoDate("Date column has to be included with events");
                    }


                    // Marks the activity as a new, not-deleted child of the contract.
                    objEvent.New = true;
                    objEvent.Deleted = false;

                    // Pre-decrement, so the first event gets -1, the second -2, and so on, staying
                    // apart from saved IDs, which are positive.
                    objEvent.ID = --tempIndex;

                    // ActivityID copies the temporary ID because alerts created later in this
                    // import link to activities through ActivityID.
                    objEvent.ActivityID = objEvent.ID.Value;

                    // Relies on ContractActivities being non-null; the caller loads the contract
                    // with all sections before calling.
                    objContract.ContractActivities.Add(objEvent);
                }
                else
                {
                    // The first fully empty event row ends the section, and any event rows further
                    // down in the same item are ignored.
                    return;
                }
            }
        }

        #endregion

        #region alerts

        /// <summary>
        /// Builds ContractTodo alerts from the alert section of the item range. A row with a title
        /// starts a new alert, which needs a message type and a date. Following rows with a blank
        /// title only add recipients to the most recent alert. For example, rows ("Renewal", user
        /// A), ("", user B), ("Review", user C) give two alerts: the first with A and B, the second
        /// with C. A title equal to an imported activity's name links the alert to that activity,
        /// so events have to be imported first.
        /// </summary>
        private void ImportTableTypeExcelContractAlerts(ExcelTableTypeTemplateWrapper templateWrapper, IXLRange wsItemRange, Contract objContract)
        {
            // No alert section in the template means nothing to do.
            if (!templateWrapper.AlertsSectionStartColumn.HasValue || !templateWrapper.AlertsSectionEndColumn.HasValue)
            {
                return;
            }

            // All four of these columns are checked before any row is read; only the description
            // column is optional.
            if (!templateWrapper.AlertEventColumn.HasValue)
            {
                throw new ExceptionDataAdminImportAlertSectionColumnsMissing("Alert-Event-or-title Column is missing from template");
            }

            if (!templateWrapper.AlertRecipientsColumn.HasValue)
            {
                throw new ExceptionDataAdminImportAlertSectionColumnsMissing("Alert recipients Column is missing from template");
            }

            if (!templateWrapper.MessageTypeColumn.HasValue)
            {
                throw new ExceptionDataAdminImportAlertSectionColumnsMissing("Message Type Column is missing from template");
            }

            if (!templateWrapper.AlertDateColumn.HasValue)
            {
                throw new ExceptionDataAdminImportAlertSectionColumnsMissing("Alert date Column is missing from template");
            }

            // Counter for temporary alert IDs. Recipient IDs are numbered separately for each
            // alert in addContractAlertRecipient.
            int tempIndex = 0;

            // Taken once before the loop, after the events step has already added any imported
            // activities.
            bool hasActivities = false;

            // Holds the last title seen in this call, so a continuation row is accepted only after
            // a titled row in the same item.
            string currentAlertEventName = string.Empty;
            string alertRecipientNameCell = string.Empty;

            if (objContract.ContractActivities.Count > 0)
            {
                hasActivities = true;
            }

            // Kept outside the loop so it always refers to the alert that the current row's
            // recipient belongs to.
            ContractTodo contractTodo = null;

            for (int j = 1; j <= wsItemRange.Rows().Count(); j++)
            {
                // Same stop rule as the other sections: the first row with an empty alert span
                // ends the alerts.
                if (wsItemRange.Row(j).Cells(templateWrapper.AlertsSectionStartColumn.Value, templateWrapper.AlertsSectionEndColumn.Value).Any(x => x.GetString() != string.Empty))
                {
                    //if AlertTitle empty but AlertDate or MsgType or AlertDesc exists -> ERROR
                    if (string.IsNullOrWhiteSpace(wsItemRange.Row(j).Cell(templateWrapper.AlertEventColumn.Value).GetString()))
                    {
                        // A blank-title row may carry only a recipient. A date, message type or
                        // description on it would describe a new alert that has no title, so it is
                        // rejected with the absolute address of the title cell.
                        if (!string.IsNullOrWhiteSpace(wsItemRange.Row(j).Cell(templateWrapper.AlertDateColumn.Value).GetString()) ||
                            !string.IsNullOrWhiteSpace(wsItemRange.Row(j).Cell(templateWrapper.MessageTypeColumn.Value).GetString()) ||
                            (templateWrapper.AlertDescriptionColumn.HasValue && !string.IsNullOrWhiteSpace(wsItemRange.Row(j).Cell(templateWrapper.AlertDescriptionColumn.Value).GetString())))
                        {
                            throw new ExceptionDataAdminImportAlertTitleMissing("Cell: " + wsItemRange.Row(j).Cell(templateWrapper.AlertEventColumn.Value).Address.ToStringFixed());
                        }
                    }

                    //alertEvent contains the Recipients of this alert
                    string alertEventNameCellValue = wsItemRange.Row(j).Cell(templateWrapper.AlertEventColumn.Value).GetString();

                    // A continuation row before any titled row has no alert to attach its
                    // recipient to.
                    if (string.IsNullOrWhiteSpace(alertEventNameCellValue) && string.IsNullOrWhiteSpace(currentAlertEventName))
                    {
                        throw new ExceptionDataAdminImportAlertEventNameNotDefinedInExcel(objContract.ContractProperties.Name);
                    }

                    //recipients names of this specific alertEvent
                    alertRecipientNameCell = wsItemRange.Row(j).Cell(templateWrapper.AlertRecipientsColumn.Value).GetString();

                    // Every alert row, new or continuation, must name a recipient.
                    if (string.IsNullOrWhiteSpace(alertRecipientNameCell))
                    {
                        throw new ExceptionDataAdminImportAlertRecipientsNotDefinedInExcel(objContract.ContractProperties.Name);
                    }

                    //if the alert is new
                    if (!string.IsNullOrWhiteSpace(alertEventNameCellValue))
                    {
                        // Only a titled row defines a new alert, so the message type, date and
                        // description are read only here.
                        string massegeTypeNameCellValue = wsItemRange.Row(j).Cell(templateWrapper.MessageTypeColumn.Value).GetString();

                        if (string.IsNullOrWhiteSpace(massegeTypeNameCellValue))
                        {
                            throw new ExceptionDataAdminImportMessageTypeNameNoMatch(objContract.ContractProperties.Name);
                        }

                        // messageTypeNames maps IDs to names; the name is matched trimmed and
                        // case-insensitively, and the first match wins.
                        var messageTypeID = messageTypeNames.FirstOrDefault(x => x.Value.ToLower().Trim() == massegeTypeNameCellValue.ToLower().Trim());

                        // FirstOrDefault on KeyValuePair yields default(0, null) when nothing
                        // matches, so equality with default detects a miss.
                        if (messageTypeID.Equals(default(KeyValuePair<long, string>)))
                        {
                            throw new ExceptionDataAdminImportMessageTypeNameNoMatch(massegeTypeNameCellValue);
                        }

                        DateTime alertDateTime;

                        try
                        {
                            // The date must convert to DateTime. Any failure is rethrown with the
                            // cell's absolute address, and the original error text is dropped.
                            alertDateTime = wsItemRange.Row(j).Cell(templateWrapper.AlertDateColumn.Value).GetValue<DateTime>();
                        }
                        catch
                        {
                            throw new ExceptionDataAdminImportAlertDateNotDefined("Alert Date cell cannot be read for cell " + wsItemRange.Row(j).Cell(templateWrapper.AlertDateColumn.Value).Address.ToStringFixed());
                        }

                        if (objContract.ContractTodos == null)
                        {
                            objContract.ContractTodos = new List<ContractTodo>();
                        }

                        //contractTodo
                        contractTodo = new ContractTodo();

                        contractTodo.New = true;
                        contractTodo.Deleted = false;
                        // First alert -1, second -2, counted independently of the event IDs.
                        contractTodo.ID = --tempIndex;
                        contractTodo.MsgTypeID = messageTypeID.Key;

                        contractTodo.TodoDate = alertDateTime;

                        // Looks for an activity whose name equals the title, trimmed and
                        // case-insensitive; activities with no name are skipped and the first
                        // match wins.
                        ContractActivity activity = hasActivities ? objContract.ContractActivities.Where(x => x.ActivityName != null && x.ActivityName.ToLower().Trim() == alertEventNameCellValue.ToLower().Trim()).FirstOrDefault() : null;

                        // With no matching activity, the alert stays unlinked and keeps the title
                        // text from the cell. With a match, it stores the activity's ActivityID (a
                        // negative temporary ID when the activity came from this import) and takes
                        // the activity's own name as the title, so the letter case follows the
                        // events section.
                        if (activity == null)
                        {
                            contractTodo.AlertTitle = alertEventNameCellValue;
                        }
                        else
                        {
                            contractTodo.ActivityID = (int)activity.ActivityID;
                            contractTodo.AlertTitle = activity.ActivityName;
                        }

                        if (templateWrapper.AlertDescriptionColumn.HasValue)
                        {
                            string eventDescriptionCellValue = wsItemRange.Row(j).Cell(templateWrapper.AlertDescriptionColumn.Value).GetString();

                            if (!string.IsNullOrWhiteSpace(eventDescriptionCellValue))
                            {
                                contractTodo.AlertDescription = eventDescriptionCellValue;
                            }
                        }

                        objContract.ContractTodos.Add(contractTodo);

                        // Remembered so that the next blank-title rows are accepted as
                        // continuation rows.
                        currentAlertEventName = alertEventNameCellValue;
                    }
                    else
                    {
                        contractTodo = objContract.ContractTodos.Last();
                    }


                    // Both new and continuation rows add exactly one recipient, and an unknown
                    // name aborts the item.
                    addContractAlertRecipient(contractTodo, alertRecipientNameCell);
                }
                else
                {
                    // End of the alert block; lower rows of the item are not scanned.
                    return;
                }
            }
        }

        /// <summary>
        /// Resolves a recipient full name against userFullNames (user ID to full name) and appends
        /// a new ContractTodoRecipient to the alert. A null alert is ignored without error, and a
        /// name with no registered user throws. The temporary ID is one below the smallest ID
        /// already on the alert, starting at -1.
        /// </summary>
        private void addContractAlertRecipient(ContractTodo alert, string todoRecipientName)
        {
            if (alert != null)
            {
                int holder = -1;

                if (alert.ContractTodoRecipients != null)
                {
                    if (alert.ContractTodoRecipients.Count() > 0)
                    {
                        // For example, existing recipient IDs -1 and -2 give -3. Every existing
                        // recipient must have an ID, because .Value is read for each one.
                        holder = alert.ContractTodoRecipients.Min(x => x.ID.Value) - 1;
                    }
                }

                ContractTodoRecipient rcpnt = new ContractTodoRecipient();

                // All matching users are collected, but only the first is used, so two users with
                // the same full name resolve to whichever comes first.
                var todoRecipientKvps = userFullNames.Where(x => x.Value.ToLower().Trim() == todoRecipientName.ToLower().Trim()).ToList();

                if (todoRecipientKvps != null && todoRecipientKvps.Count() > 0)
                {
                    rcpnt.New = true;
                    rcpnt.Deleted = false;
                    rcpnt.ID = holder;

                    // The recipient is stored by user ID, the key of the matched pair.
                    rcpnt.recepientID = todoRecipientKvps.First().Key;

                    // The list is created only once a valid recipient is found, so a failed lookup
                    // leaves the alert unchanged.
                    if (alert.ContractTodoRecipients == null)
                    {
                        alert.ContractTodoRecipients = new List<ContractTodoRecipient>();
                    }

                    alert.ContractTodoRecipients.Add(rcpnt);
                }
                else
                {
                    throw new ExceptionDataAdminImportAlertUserNotRegistered(todoRecipientName);
                }
            }
        }

        #endregion

        #region users

        /// <summary>
        /// Adds contract users from the user section, one per row, stopping at the first row whose
        /// full-name cell is blank. The name must match a user, and the role must match a role
        /// model by short description, both trimmed and case-insensitive. A user already on the
        /// contract, either from loading or from an earlier row, is skipped, so when a user is
        /// listed twice only the first role counts.
        /// </summary>
        private void ImportTableTypeExcelContractUsers(ExcelTableTypeTemplateWrapper templateWrapper, IXLRange wsItemRange, Contract objContract)
        {
            // No user section in the template means nothing to do.
            if (!templateWrapper.UsersSectionStartColumn.HasValue || !templateWrapper.UsersSectionEndColumn.HasValue)
            {
                return;
            }

            // Both the name and the role column are required once the section exists.
            if (!templateWrapper.UserFullnameColumn.HasValue)
            {
                throw new ExceptionDataAdminImportUsersSectionColumnsMissing("UserFullnameColumn (-401) is missing for " + objContract.ContractProperties.Name);
            }

            if (!templateWrapper.UserRoleColumn.HasValue)
            {
                throw new ExceptionDataAdminImportUsersSectionColumnsMissing("UserRoleColumn (-402) is missing for " + objContract.ContractProperties.Name);
            }

            int tempIndex = 0;

            for (int j = 1; j <= wsItemRange.Rows().Count(); j++)
            {
                // Unlike the other sections, the stop test looks only at the name cell, so a row
                // with a role but no name also ends the section.
                string userNameCellValue = wsItemRange.Row(j).Cell(templateWrapper.UserFullnameColumn.Value).GetString();

                if (string.IsNullOrWhiteSpace(userNameCellValue))
                {
                    return;
                }

                // A default pair (key 0, null value) means no user has that full name.
                KeyValuePair<long, string> userObj = userFullNames.FirstOrDefault(x => x.Value.ToLower().Trim() == userNameCellValue.ToLower().Trim());

                if (userObj.Equals(default(KeyValuePair<long, string>)))
                {
                    throw new ExceptionDataAdminImportUserNotFound(userNameCellValue + " for " + objContract.ContractProperties.Name);
                }


                string userRoleCellValue = wsItemRange.Row(j).Cell(templateWrapper.UserRoleColumn.Value).GetString();

                // A named user with a blank role is rejected; the message carries the empty role
                // text followed by the contract name.
                if (string.IsNullOrWhiteSpace(userRoleCellValue))
                {
                    throw new ExceptionDataAdminImportRoleNotFound(userRoleCellValue + " for " + objContract.ContractProperties.Name);
                }

                // Roles without a short description are skipped so the lowercase comparison never
                // runs on null.
                var roleModel = roleModels.FirstOrDefault(x => x.ShortDescription != null && x.ShortDescription.ToLower().Trim() == userRoleCellValue.ToLower().Trim());

                if (roleModel == null)
                {
                    throw new ExceptionDataAdminImportUserRoleNotExist(userRoleCellValue + " for " + objContract.ContractProperties.Name);
                }

                // Checks UserId against users already on the contract, including ones added by
                // earlier rows in this loop.
                if (!objContract.ContractUsers.Any(cu => cu.UserId == userObj.Key))
                {
                    var objUser = new ContractUser();

                    objUser.UserId = userObj.Key;
                    objUser.RoleID = roleModel.ID;

                    objUser.New = true;
                    objUser.Deleted = false;

                    // Only users actually added consume a temporary ID, so skipped duplicates
                    // leave no gaps.
                    objUser.ID = --tempIndex;

                    objContract.ContractUsers.Add(objUser);
                }
            }
        }

        #endregion

        #region documents

        /// <summary>
        /// Adds contract documents from the document section, one per row, stopping at the first
        /// empty section row or at the first row with no document name. Description and file are
        /// optional. A file cell holds a name relative to the storage temp folder; it must resolve
        /// inside that folder and exist there, and the full path is stored as FileName.
        /// </summary>
        private void ImportTableTypeExcelContractDocuments(ExcelTableTypeTemplateWrapper templateWrapper, IXLRange wsItemRange, Contract objContract)
        {
            if (!templateWrapper.DocumentsSectionStartColumn.HasValue || !templateWrapper.DocumentsSectionEndColumn.HasValue)
            {
                return;
            }

            // Temporary document IDs run -1, -2, …, as in the other sections.
            int tempIndex = 0;

            for (int j = 1; j <= wsItemRange.Rows().Count(); j++)
            {
                if (wsItemRange.Row(j).Cells(templateWrapper.DocumentsSectionStartColumn.Value, templateWrapper.DocumentsSectionEndColumn.Value).Any(x => x.GetString() != string.Empty))
                {
                    string docName = null;
                    string docDescription = null;
                    string docFile = null;


                    // Each of these columns is optional in the template, so the matching value
                    // stays null when the column is absent.
                    if (templateWrapper.DocumentsNameColumn.HasValue)
                    {
                        docName = wsItemRange.Row(j).Cell(templateWrapper.DocumentsNameColumn.Value).GetString();
                    }

                    if (templateWrapper.DocumentsDecriptionColumn.HasValue)
                    {
                        docDescription = wsItemRange.Row(j).Cell(templateWrapper.DocumentsDecriptionColumn.Value).GetString();
                    }

                    if (templateWrapper.DocumentsFileColumn.HasValue)
                    {
                        docFile = wsItemRange.Row(j).Cell(templateWrapper.DocumentsFileColumn.Value).GetString();
                    }


                    // A row with document data but no name ends the section silently rather than
                    // raising an error.
                    if (string.IsNullOrWhiteSpace(docName))
                    {
                        return;
                    }

                    ContractDoc objDoc = new ContractDoc();
                    objDoc.DocName = docName;
                    objDoc.DocDescription = docDescription;

                    //fileLocationAndName
                    if (!string.IsNullOrWhiteSpace(docFile))
                    {
                        // A new StorageManager is created for each row that names a file, only to
                        // get the temp folder path.
                        StorageManager storageMgr = new StorageManager();

                        string path = storageMgr.TempFilePath;

                        // IsInsideFolder rejects a name such as "..\x.pdf" that would resolve
                        // above the temp folder. If docFile is an absolute path, Path.Combine
                        // returns it unchanged, and it passes only when it lies inside the folder.
                        if (IsInsideFolder(path, System.IO.Path.Combine(path, docFile)) && System.IO.File.Exists(System.IO.Path.Combine(path, docFile)))
                        {
                            objDoc.FileName = System.IO.Path.Combine(path, docFile);
                        }
                        else
                        {
                            // A file outside the temp folder and a missing file both raise the
                            // same not-found exception.
                            throw new ExceptionDataAdminImportDocFileNotFound(docFile + " for " + objContract.ContractProperties.Name);
                        }
                    }


                    objDoc.New = true;
                    objDoc.Deleted = false;

                    objDoc.ID = --tempIndex;

                    // Relies on ContractDocs being non-null, which the caller's full load of the
                    // contract provides.
                    objContract.ContractDocs.Add(objDoc);
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true when filePath, once normalised to a full path, lies under baseFolder,
        /// compared ordinally and ignoring case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string filePath)
        {
            // A null or empty base folder means the current working directory.
            string baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);

            // The trailing separator stops a sibling folder with a longer name from passing: base
            // "C:\temp" becomes "C:\temp\", so "C:\temp2\a.pdf" does not match.
            if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += System.IO.Path.DirectorySeparatorChar;
            }

            // GetFullPath also resolves "." and ".." segments, so the prefix test compares real
            // locations.
            string fileFull = System.IO.Path.GetFullPath(filePath);

            return fileFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        /// <summary>
        /// Writes one sheet cell into one contract field, choosing the conversion from the field's
        /// runtime type; a blank cell leaves the field untouched. The type tests are independent
        /// ifs, and every error message carries the field ID, catalog field ID, template column,
        /// linked entity ID and absolute cell address. The event and document branches look up
        /// names in the contract's activities and documents, so those sections must already be
        /// imported.
        /// </summary>
        private void setFieldValueByCell(Contract objContract, KeyValuePair<DralaLix.FieldIDs, DralaLix.ContractField> field, IXLCell cell, KeyValuePair<ExcelTemplateField, int> fldTemplate, long defaultCurrencyID)
        {
            string fieldValue = cell.GetString();

            if (!string.IsNullOrWhiteSpace(fieldValue))
            {
                // Text fields take the cell's formatted string as is.
                if (field.Value is TextField)
                {
                    TextField txtFld = field.Value as TextField;

                    txtFld.FieldValue = fieldValue;
                }
                else if (field.Value is CatalogField)
                {
                    // Catalog fields need a linked catalog ID in the template (.Value throws when
                    // it is missing) and a cached catalog item type whose ContractTypeID equals
                    // that ID.
                    long CatalogID = fldTemplate.Key.LinkedEntityID.Value;

                    var itemTypeModel = catalogItemTypeModels.FirstOrDefault(x => x.ContractTypeID == CatalogID);

                    if (itemTypeModel == null)
                    {
                        throw new ExceptionDataAdminImportCatalogNotFound(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                    }

                    // When the template column is the catalog's selector field, the cell text
                    // identifies a catalog record, and the first record returned by
                    // GetSelectorFieldList supplies the stored value.
                    if (fldTemplate.Key.CatalogFieldID == itemTypeModel.SelectorFieldID)
                    {
                        CatalogField catFld = field.Value as CatalogField;

                        List<KeyValuePair<long, CatalogValueForCache>> listCatalogValue = catalogService.GetSelectorFieldList((int)fldTemplate.Key.LinkedEntityID.Value, fieldValue, true);

                        if (listCatalogValue != null && listCatalogValue.Count() > 0)
                        {
                            var catalogValue = listCatalogValue.First();
                            long valueID = catalogValue.Key;

                            // For a text catalog field, the selected record's ID is stored as a
                            // string.
                            if (catFld.CatalogFieldType == FieldTypes.Text)
                            {
                                catFld.FieldValue = valueID.ToString();
                            }
                            // For a single-choice list catalog field, the cell text is looked up
                            // in the list values of the catalog field, and the first item's ID is
                            // stored as a string. A null result and an empty result raise
                            // different exceptions.
                            if (catFld.CatalogFieldType == FieldTypes.ListSingle)
                            {
                                var listFieldValue = listTypeFieldsService.GetFieldValueList(field.Key.CatalogFieldID, fieldValue, true);
                                if (listFieldValue == null)
                                {
                                    throw new ExceptionDataAdminImportCatalogListNotFound(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                                }

                                if (listFieldValue != null && listFieldValue.Count > 0)
                                {
                                    var item = listFieldValue.First();
                                    long itemID = item.Key;

                                    catFld.FieldValue = itemID.ToString();
                                }
                                else
                                {
                                    throw new ExceptionDataAdminImportCatalogListValueNotFound(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                                }
                            }
                        }
                        else
                        {
                            // No catalog record matches the selector text.
                            throw new ExceptionDataAdminImportCatalogRecordNotFound(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                        }

                    }
                    else //list fields
                    {
                        // A column that is not the selector stores the text directly for text
                        // fields or the ID of the list item for single-choice lists; other catalog
                        // field types are left unchanged.
                        CatalogField catFld = field.Value as CatalogField;
                        if (!string.IsNullOrEmpty(fieldValue))
                        {
                            if (catFld.CatalogFieldType == FieldTypes.Text)
                            {
                                catFld.FieldValue = fieldValue;
                            }
                            else if (catFld.CatalogFieldType == FieldTypes.ListSingle)
                            {
                                var listFieldValue = listTypeFieldsService.GetFieldValueList(field.Key.CatalogFieldID, fieldValue, true);
                                if (listFieldValue == null)
                                {
                                    throw new ExceptionDataAdminImportCatalogListNotFound(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                                }

                                if (listFieldValue != null && listFieldValue.Count > 0)
                                {
                                    var item = listFieldValue.First();
                                    long itemID = item.Key;

                                    catFld.FieldValue = itemID.ToString();
                                }
                                else
                                {
                                    throw new ExceptionDataAdminImportCatalogListValueNotFound(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                                }
                            }
                        }
                    }
                }

                // Date fields need a cell ClosedXML can convert to DateTime; anything else raises
                // the invalid-date exception.
                if (field.Value is DateField)
                {
                    DateField dtFld = field.Value as DateField;

                    try
                    {
                        dtFld.FieldValue = cell.GetValue<DateTime>();
                    }
                    catch
                    {
                        throw new ExceptionDataAdminImportInvalidDateInFieldCell(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                    }
                }

                // Currency fields take a float amount from the cell and a currency taken from the
                // cell's number format.
                if (field.Value is CurrencyField)
                {
                    CurrencyField curFld = field.Value as CurrencyField;

                    try
                    {
                        curFld.FieldValue = cell.GetValue<float>();
                    }
                    catch
                    {
                        throw new ExceptionDataAdminImportInvalidNumberInFieldCell(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                    }

                    //Currency handling
                    if (cell.Style != null && cell.Style.NumberFormat != null)
                    {
                        // Uses the last space-separated token of the number format. For a format
                        // "#,##0.00 EUR" the token is "EUR"; a format without spaces yields the
                        // whole format string.
                        string currencyNameFromExcel = cell.Style.NumberFormat.Format.Split(' ').Last();
                        // Rebuilt for every currency cell. Each currency's short description is
                        // normalised by getValidCurrency, and Add throws if two currency models
                        // share an ID.
                        Dictionary<long, string> currencyModelValidDictionary = new Dictionary<long, string>();

                        foreach (var cur in currencyModels)
                        {
                            currencyModelValidDictionary.Add(cur.ID, ExcelTemplateWrapperBase.getValidCurrency(cur.ShortDescription));
                        }

                        // The first currency whose normalised name equals the token wins; with no
                        // match the field falls back to the application's default currency.
                        if (currencyModelValidDictionary.Any((x => x.Value == currencyNameFromExcel)))
                        {
                            curFld.FieldCurrencyID = currencyModelValidDictionary.First(x => x.Value == currencyNameFromExcel).Key;
                        }
                        else
                        {
                            curFld.FieldCurrencyID = defaultCurrencyID;
                        }
                    }
                }

                // User fields store the ID of the first user whose full name matches, trimmed and
                // case-insensitive.
                if (field.Value is UserField)
                {
                    UserField usrFld = field.Value as UserField;

                    var userData = userFullNames.FirstOrDefault(x => x.Value.Trim().ToLower() == fieldValue.ToLower().Trim());

                    if (userData.Equals(default(KeyValuePair<long, string>)))
                    {
                        throw new ExceptionDataAdminImportUserNotFound(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                    }

                    usrFld.FieldValue = userData.Key;
                }

                // Numeric fields need a cell convertible to float.
                if (field.Value is NumericField)
                {
                    NumericField numFld = field.Value as NumericField;

                    try
                    {
                        numFld.FieldValue = cell.GetValue<float>();
                    }
                    catch
                    {
                        throw new ExceptionDataAdminImportInvalidNumberInFieldCell(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                    }
                }

                // Boolean cells must equal the resource TrueValue or FalseValue text exactly; the
                // match is case-sensitive and untrimmed, and any other text throws.
                if (field.Value is BooleanField)
                {
                    BooleanField boolFld = field.Value as BooleanField;

                    if (fieldValue == ValriBex.RscFieldNames.TrueValue)
                    {
                        boolFld.FieldValue = true;

                    }
                    else if (fieldValue == ValriBex.RscFieldNames.FalseValue)
                    {
                        boolFld.FieldValue = false;

                    }
                    else
                    {
                        throw new ExceptionDataAdminImportInvalidBoolInFieldCell(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                    }
                }

                // Event fields require the contract's activity list to exist and an activity whose
                // name equals the cell text exactly, case-sensitive and without trimming, unlike
                // the alert title match.
                if (field.Value is DralaLix.EventField)
                {
                    if (objContract.ContractActivities == null)
                    {
                        throw new ExceptionDataAdminImportLinkedEventWithNoEvents(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                    }

                    DralaLix.EventField evFld = field.Value as DralaLix.EventField;

                    if (objContract.ContractActivities.Any(x => x.ActivityName == fieldValue))
                    {
                        evFld.FieldValue = objContract.ContractActivities.Where(x => x.ActivityName == fieldValue).First().ActivityID;
                        evFld.FieldValue = null;
                    }
                    else
                    {
                        throw new ExceptionDataAdminImportLinkedEventNotFound(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                    }
                }

                // Document fields require the contract's document list to exist and a document
                // whose name equals the cell text exactly.
                if (field.Value is DralaLix.DocumentField)
                {
                    if (objContract.ContractDocs == null)
                    {
                        throw new ExceptionDataAdminImportLinkedDocWithDocs(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                    }

                    DralaLix.DocumentField docFld = field.Value as DralaLix.DocumentField;

                    if (objContract.ContractDocs.Any(x => x.DocName == fieldValue))
                    {
                        docFld.FieldValue = objContract.ContractDocs.Where(x => x.DocName == fieldValue).FirstOrDefault().ID;
                        docFld.FieldValue = null;
                    }
                    else
                    {
                        throw new ExceptionDataAdminImportLinkedDocNotFound(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                    }
                }

                // Matches only the exact ListField type, so a class derived from ListField does
                // not enter this branch.
                if (field.Value.GetType() == typeof(ListField))
                {
                    ListField listFld = field.Value as ListField;

                    // Looks up the cell text among the field's list values by FieldID and stores
                    // the first item's ID as a number; no match throws.
                    var listFieldValue = listTypeFieldsService.GetFieldValueList(field.Key.FieldID, fieldValue, true);

                    if (listFieldValue != null && listFieldValue.Count > 0)
                    {
                        var item = listFieldValue.First();
                        long itemID = item.Key;

                        listFld.FieldValue = itemID;
                    }
                    else
                    {
                        throw new ExceptionDataAdminImportListFieldBadValue(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} Linked Catalog-ID={3} cell={4}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fldTemplate.Key.LinkedEntityID, cell.Address.ToStringFixed()));
                    }
                }
            }
        }

        /// <summary>
        /// Fills one field group of the contract from the item range; groups without a template
        /// section are skipped. For a single-record group only row 1 of the item is read. For a
        /// multi-record group, every row with any non-blank cell in the group's columns gets a new
        /// record, and rows in between may be blank. A template field is matched to a contract
        /// field by FieldID, and also by CatalogFieldID when that is positive.
        /// </summary>
        private void ImportTableTypeExcelContractFieldsGroup(ExcelTableTypeTemplateWrapper templateWrapper, IXLRange wsItemRange, Contract objContract, long groupID, long defaultCurrencyID)
        {
            if (templateWrapper.GroupSections == null)
            {
                return;
            }

            if (!templateWrapper.GroupSections.Any(gs => gs.Key == groupID))
            {
                return;
            }

            // groupSection.Value holds the group's start and end columns and its template fields
            // with their sheet column numbers.
            var groupSection = templateWrapper.GroupSections.First(x => x.Key == groupID);

            // First throws if the group ID is not among the cached field group models.
            AlveNia.Models.ContractFieldGroupModels.FieldGroupViewModel fieldGroupModel = fieldGroupsModels.First(x => x.EntryId == groupID);

            if (fieldGroupModel.SingleRecord)
            {
                // An empty group span in the title row means the item supplies no values for this
                // group.
                if (!wsItemRange.Row(1).Cells(groupSection.Value.StartColumn, groupSection.Value.EndColumn).Any(x => x.GetString() != string.Empty))
                {
                    return;
                }

                // The caller passes keys taken from SingleRecordGroups, so this lookup finds the
                // group.
                RecordSingular singleRecordGroup = objContract.SingleRecordGroups[groupID];

                foreach (KeyValuePair<ExcelTemplateField, int> fldTemplate in groupSection.Value.FieldColumns)
                {
                    // Item ranges start at column A, so the template's sheet column number also
                    // indexes the range's column.
                    IXLCell fieldCell = wsItemRange.Cell(1, fldTemplate.Value);

                    if (!string.IsNullOrWhiteSpace(fieldCell.GetString()))
                    {
                        KeyValuePair<DralaLix.FieldIDs, DralaLix.ContractField> singleRecordField;
                        // CatalogFieldID is compared as a nullable: a null value makes "> 0" false
                        // and falls back to matching by FieldID only.
                        if (fldTemplate.Key.CatalogFieldID > 0 && fldTemplate.Key.CatalogFieldID != null)
                        {
                            singleRecordField = singleRecordGroup.Fields.Where(x => x.Key.FieldID == fldTemplate.Key.FieldID && x.Key.CatalogFieldID == fldTemplate.Key.CatalogFieldID).FirstOrDefault();
                        }
                        else
                        {
                            singleRecordField = singleRecordGroup.Fields.Where(x => x.Key.FieldID == fldTemplate.Key.FieldID).FirstOrDefault();
                        }

                        // A default pair means the group has no matching field; the import fails
                        // rather than dropping the value.
                        if (singleRecordField.Equals(default(KeyValuePair<DralaLix.FieldIDs, DralaLix.ContractField>)))
                        {
                            throw new ExceptionDataAdminImportFieldNotFoundInGroup(string.Format("FieldID={0} CatalogFieldID={1} Group-ID={2} cell={3}", fldTemplate.Key.FieldID, fldTemplate.Key.CatalogFieldID, fldTemplate.Value, fieldCell.Address.ToStringFixed()));
                        }

                        // The field object belongs to the group's record on the contract, so
                        // setting its value changes the contract directly.
                        setFieldValueByCell(objContract, singleRecordField, fieldCell, fldTemplate, defaultCurrencyID);
                    }
                }
            }
            else //this is a multi-record group
            {
                //get proper rows from wsItemRange (get Rows based on cell values)
                List<int> relevantRowNumbers = new List<int>();

                foreach (IXLRangeRow row in wsItemRange.Rows())
                {
                    // The trim here skips rows whose group cells hold only spaces.
                    if (row.Cells(groupSection.Value.StartColumn, groupSection.Value.EndColumn).Any(x => x.GetString().Trim() != ""))
                    {
                        // Converts the sheet row number to a 1-based range row: with the item
                        // starting at sheet row 10, sheet row 12 becomes 3.
                        relevantRowNumbers.Add(row.RowNumber() - wsItemRange.FirstRow().RowNumber() + 1);
                    }
                }

                //loop per row
                MultipleRecordsGroup multiRecordG = objContract.MultipleRecordGroups[groupID];

                foreach (int rowNumber in relevantRowNumbers)
                {
                    if (!wsItemRange.Row(rowNumber).Cells(groupSection.Value.StartColumn, groupSection.Value.EndColumn).Any(x => x.GetString() != string.Empty))
                    {
                        break;
                    }

                    // Each relevant row gets a new record from the group, and its fields are
                    // filled below.
                    RecordPlural multiRecordField = multiRecordG.CreateNewRecord();

                    //loop on template columns

                    foreach (KeyValuePair<ExcelTemplateField, int> fldTemplate in groupSection.Value.FieldColumns)
                    {
                        // Same column mapping as the single-record path, but on the row being
                        // imported.
                        IXLCell fieldCell = wsItemRange.Cell(rowNumber, fldTemplate.Value);

                        if (!string.IsNullOrWhiteSpace(fieldCell.GetString()))
                        {
                            KeyValuePair<DralaLix.FieldIDs, DralaLix.ContractField> singleRecordField;
                            if (fldTemplate.Key.CatalogFieldID > 0 && fldTemplate.Key.CatalogFieldID != null)
                            {
                                singleRecordField = multiRecordField.Fields.Where(x => x.Key.FieldID == fldTemplate.Key.FieldID && x.Key.CatalogFieldID == fldTemplate.Key.CatalogFieldID).FirstOrDefault();
                            }
                            else
                            {
                                singleRecordField = multiRecordField.Fields.Where(x => x.Key.FieldID == fldTemplate.Key.FieldID).FirstOrDefault();
                            }

                            setFieldValueByCell(objContract, singleRecordField, fieldCell, fldTemplate, defaultCurrencyID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the whole import and returns one result per item, in sheet order. Items are split
        /// by the title column, the license limit is checked once for all items, and then each item
        /// is created, filled and saved on its own. A failure in one item deletes that item's
        /// contract and records the error, and the loop goes on with the next item.
        /// </summary>
        public List<ContractImportResultModel> ImportTableTypeContractExcel(InfoPipe infoPipe, string excelFileName)
        {
            Logger.WriteGeneralInformation("ObreVia-ImportTableTypeExcelContract-ImportTableTypeContractExcel", "User {0} started items import from a table-type excel file with culture {1}", new object[] { infoPipe.User.FullName, infoPipe.User.DefaultCultureIdentifier });

            List<ContractImportResultModel> results = new List<ContractImportResultModel>();

            StorageManager storageMgr = new StorageManager();

            // The given file name is resolved under the storage temp folder.
            excelFileName = System.IO.Path.Combine(storageMgr.TempFilePath, excelFileName);

            XLWorkbook wbImportDoc = new XLWorkbook(excelFileName);

            // Only the first worksheet is read.
            IXLWorksheet wsImport = wbImportDoc.Worksheets.FirstOrDefault();

            List<IXLRange> relatedItemsWS = new List<IXLRange>();

            string stringToSearchInHiddenColumns = "CHANGE THIS";

            //template wrapper
            ExcelTableTypeTemplateWrapper templateWrapper = new ExcelTableTypeTemplateWrapper(wsImport, stringToSearchInHiddenColumns, infoPipe);

            //Dynamic placeholder for items separation
            IXLCells markedCellsForReal = wsImport.Cells("A1:" + wsImport.LastColumnUsed().RangeAddress.FirstAddress.ColumnLetter + wsImport.LastRowUsed().RowNumber().ToString());

            // Looks for a cell whose text is exactly "-100" in the rectangle from A1 to the last
            // used column and row; without it the layout cannot be placed.
            IXLCell markedCell = markedCellsForReal.FirstOrDefault(x => x.GetString() == "-100");

            if (markedCell == null)
            {
                throw new ExceptionDataAdminImportStartCellMissing();
            }

            // Item titles are searched from five rows below the marker row (the variable is a row
            // number despite its name) down to the last used row.
            int startRow = markedCell.Address.RowNumber;
            var firstColumnOfItem = startRow + 5;
            // The last cell of the rectangle gives both the last row and the last column used by
            // every item range.
            var lastRow = markedCellsForReal.Last().Address.RowNumber;
            var lastColumnOfTemplate = markedCellsForReal.Last().Address.ColumnNumber;

            if (!templateWrapper.ItemTitleColumn.HasValue)
            {
                throw new ExceptionDataAdminImportContractWithoutName();
            }

            // The row under the marker must have a cell in the title column, otherwise no item can
            // be named.
            if (wsImport.Row(markedCell.Address.RowNumber + 1).Cells().FirstOrDefault(x => x.Address.ColumnNumber == templateWrapper.ItemTitleColumn.Value) == null)
            {
                throw new ExceptionDataAdminImportContractWithoutName();
            }

            var columnNumber = wsImport.Row(markedCell.Address.RowNumber + 1).Cells().FirstOrDefault(x => x.Address.ColumnNumber == templateWrapper.ItemTitleColumn.Value).Address.ColumnNumber;

            // The non-blank cells in the title column, in row order; each one starts one item.
            IXLCells cellsInColumnU = wsImport.Range(firstColumnOfItem, columnNumber, lastRow, columnNumber).Cells(cell => !string.IsNullOrWhiteSpace(cell.GetString()));

            //Building the IXLRange
            for (int cellIndex = 0; cellIndex <= cellsInColumnU.Count() - 1; cellIndex++)
            {
                // Picks the title cell that starts the current item.
                IXLCell tempCell = cellsInColumnU.ElementAt(cellIndex);

                int lastRowOneLower = 0;

                // Each item ends one row above the next title, and the last item ends at the last
                // used row. Titles at rows 10, 13 and 14 with last row 20 give items 10–12, 13–13
                // and 14–20.
                if (cellIndex == (cellsInColumnU.Count() - 1))
                {
                    lastRowOneLower = lastRow;
                }
                else
                {
                    lastRowOneLower = cellsInColumnU.ElementAt(cellIndex + 1).Address.RowNumber - 1;
                }

                // Every item range spans from column A to the last used column, so column numbers
                // inside a range equal sheet column numbers.
                relatedItemsWS.Add(wsImport.Range(tempCell.Address.RowNumber, 1, lastRowOneLower, lastColumnOfTemplate));
            }

            BelneVio.Diagnostics.Logger.WriteGeneralVerbose("ObreVia-ImportTableTypeExcelContract-ImportTableTypeContractExcel", "Reading {0} items from the file", new object[] { relatedItemsWS.Count() });

            ContractManager mgr = new ContractManager();
            // Existing contracts plus the items in this file must stay below the license maximum:
            // 95 existing plus 5 new against a maximum of 100 gives 100, which throws before
            // anything is created.
            int contractCountTotal = mgr.GetContractsCountTotal();

            contractCountTotal += relatedItemsWS.Count();

            if (contractCountTotal >= infoPipe.AppLicense.MaxContracts)
            {
                throw new ExceptionSecurityAdminImportExceedsLicenseMaxItems(infoPipe.AppLicense.MaxContracts.ToString());
            }

            // Each item is handled on its own, so a bad item does not stop the others.
            foreach (var wsItemRange in relatedItemsWS)
            {
                string contractName = string.Empty;
                long newContractId = 0;

                // Kept outside the try so the catch can delete a contract that was already
                // created.
                Contracts contractService = new Contracts();

                try
                {
                    //Title, item-type and Status validations

                    //title
                    string contractTypeName = null;
                    string statusName = null;

                    if (!templateWrapper.ItemTitleColumn.HasValue)
                    {
                        throw new ExceptionDataAdminImportContractWithoutType("ItemTitleColumn is missing.");
                    }

                    // Row 1 of each range is its title row, so the contract name comes from there.
                    contractName = wsItemRange.Row(1).Cell(templateWrapper.ItemTitleColumn.Value).GetString();

                    if (string.IsNullOrWhiteSpace(contractName))
                    {
                        throw new ExceptionDataAdminImportContractWithoutName();
                    }

                    if (!templateWrapper.ItemTypeColumn.HasValue)
                    {
                        throw new ExceptionDataAdminImportContractWithoutType("ItemTypeColumn is missing for " + contractName);
                    }

                    // Type and status are also read from the title row.
                    contractTypeName = wsItemRange.Row(1).Cells().FirstOrDefault(x => x.Address.ColumnNumber == templateWrapper.ItemTypeColumn.Value).GetString();

                    if (string.IsNullOrWhiteSpace(contractTypeName))
                    {
                        throw new ExceptionDataAdminImportContractWithoutType();
                    }

                    // Only item types with a parent (ParentContractTypeID set) can match, and the
                    // name match is trimmed and case-insensitive.
                    var itemTypeModels = itemTypeAndCategoryModels.FirstOrDefault(x => x.DescShort.ToLower().Trim() == contractTypeName.ToLower().Trim() && x.ParentContractTypeID != null);

                    if (itemTypeModels == null)
                    {
                        throw new ExceptionDataAdminImportContractTypeNameNoMatch(contractTypeName);
                    }

                    // A name shared by several item types is rejected rather than resolved to one
                    // of them.
                    if (itemTypeAndCategoryModels.Where(x => x.DescShort.ToLower().Trim() == contractTypeName.ToLower().Trim() && x.ParentContractTypeID != null).Count() > 1)
                    {
                        throw new ExceptionDataAdminImportContractTypeMultipleMatches(contractTypeName);
                    }

                    var typeID = itemTypeModels.ContractTypeID;

                    //status
                    if (!templateWrapper.StatusColumn.HasValue)
                    {
                        throw new ExceptionDataAdminImportContractWithoutType("ItemTypeColumn is missing for " + contractName);
                    }

                    statusName = wsItemRange.Row(1).Cell(templateWrapper.StatusColumn.Value).GetString();

                    if (string.IsNullOrWhiteSpace(statusName))
                    {
                        throw new ExceptionDataAdminImportContractWithoutStatus();
                    }

                    // Status names are matched trimmed and case-insensitively, and the first match
                    // is used.
                    var statusID = statusModels.FirstOrDefault(x => x.ShortDescription.ToLower().Trim() == statusName.ToLower().Trim());

                    if (statusID == null)
                    {
                        throw new ExceptionDataAdminImportStatusNameNoMatch(statusName);
                    }



                    //Create item and save item (basic values: Title, item-type and Status)
                    //These I know I get via the function call, the others - from the item objects

                    var resultCreating = contractService.CreateContract(infoPipe, contractName, typeID, statusID.ID, null);
                    // Stored before any further step so the catch block knows a contract exists
                    // and must be removed.
                    newContractId = resultCreating.ResultID;

                    Logger.WriteGeneralVerbose("ObreVia-ImportTableTypeExcelContract-ImportTableTypeContractExcel", "Created new named {0} of type {1} and status {2} with ID {3}", new object[] { contractName, contractTypeName, statusName, newContractId });

                    Contract contractObject = contractService.GetContract(infoPipe.User.AccessIdentifier, newContractId, ContractSections.All);

                    #region Events

                    // Order matters: events come before alerts, which link to activities by name,
                    // and before groups, whose event fields look up activities; documents come
                    // before groups for document fields.
                    if (templateWrapper.EventsSectionStartColumn.HasValue)
                    {
                        ImportTableTypeExcelContractEvents(templateWrapper, wsItemRange, contractObject);
                    }

                    #endregion

                    #region Alerts

                    if (templateWrapper.AlertsSectionStartColumn.HasValue)
                    {
                        ImportTableTypeExcelContractAlerts(templateWrapper, wsItemRange, contractObject);
                    }

                    #endregion

                    #region Users

                    if (templateWrapper.UsersSectionStartColumn.HasValue)
                    {
                        ImportTableTypeExcelContractUsers(templateWrapper, wsItemRange, contractObject);
                    }

                    #endregion

                    #region Documents

                    if (templateWrapper.DocumentsSectionStartColumn.HasValue)
                    {
                        ImportTableTypeExcelContractDocuments(templateWrapper, wsItemRange, contractObject);
                    }

                    #endregion

                    #region Groups

                    //all fields are related to groups only!!!

                    if (templateWrapper.GroupSections != null)
                    {
                        // Each single-record and multi-record group of the loaded contract gets a
                        // pass, and groups missing from the template are skipped inside;
                        // DefaultCurrencyId must have a value.
                        if ((contractObject.SingleRecordGroups != null && contractObject.SingleRecordGroups.Count() > 0) || (contractObject.MultipleRecordGroups != null && contractObject.MultipleRecordGroups.Count() > 0))
                        {
                            if (contractObject.SingleRecordGroups != null)
                            {
                                foreach (var singleRecordGroup in contractObject.SingleRecordGroups)
                                {
                                    ImportTableTypeExcelContractFieldsGroup(templateWrapper, wsItemRange, contractObject, singleRecordGroup.Key, infoPipe.AppPrefs.DefaultCurrencyId.Value);
                                }
                            }

                            if (contractObject.MultipleRecordGroups != null)
                            {
                                foreach (var multiRecordGroup in contractObject.MultipleRecordGroups)
                                {
                                    ImportTableTypeExcelContractFieldsGroup(templateWrapper, wsItemRange, contractObject, multiRecordGroup.Key, infoPipe.AppPrefs.DefaultCurrencyId.Value);
                                }
                            }
                        }
                    }

                    #endregion

                    // The gallery collection is replaced with an empty list before saving.
                    contractObject.ContractGalleries = new List<ContractGallery>();

                    // The organization comes from the application preferences, not from the sheet.
                    contractObject.ContractProperties.OrganizationIdentifier = infoPipe.AppPrefs.OrganizationIdentifier;

                    // The contract itself already exists from CreateContract, so it is flagged as
                    // not new; its child records keep their New flags.
                    contractObject.New = false;
                    contractObject.Deleted = false;

                    Contracts contracts = new Contracts();
                    contracts.SaveContract(infoPipe.User.AccessIdentifier, contractObject);

                    // One success entry per saved item, carrying its name and new ID.
                    results.Add(new ContractImportResultModel() { IsSuccess = true, Message = RscMain.ItemImportedSuccessfully, Name = contractName, NewContractID = newContractId });
                }
                catch (Exception exc)
                {
                    // Compensating delete for a contract created before the failure. Errors from
                    // the delete are swallowed so the original error is the one reported.
                    if (newContractId > 0)
                    {
                        try
                        {
                            contractService.DeleteContract(infoPipe, newContractId);
                        }
                        catch
                        {
                            //no special handling for this case
                        }
                    }

                    string errMsg = null;

                    // Extended exceptions report their cause and advice. Their Message is appended
                    // only when it is not the default .NET text "Exception of type '…' was
                    // thrown.".
                    if (exc is ExceptionExtended)
                    {
                        errMsg = (exc as ExceptionExtended).ErrCause + "; " + (exc as ExceptionExtended).ErrAdvice;

                        if (!exc.Message.Contains("Exception of type") && !exc.Message.Contains("was thrown"))
                        {
                            errMsg += " (" + exc.Message + ")";
                        }
                    }
                    else
                    {
                        errMsg = exc.Message;
                    }

                    // The failure entry keeps the attempted contract ID, or 0 when the failure
                    // happened before creation.
                    results.Add(new ContractImportResultModel() { IsSuccess = false, Message = errMsg, Name = contractName, NewContractID = newContractId });
                }
            }

            // Holds exactly one entry, success or failure, for each item range found in the sheet.
            return results;
        }
    }
}
