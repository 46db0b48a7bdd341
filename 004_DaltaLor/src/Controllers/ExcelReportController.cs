/*
 * Turns contract selections into ClosedXML Excel workbooks and delivers them as saved files, mail
 * attachments or downloads, and also handles catalog export and import and returns report-template
 * lists. The quick reports and the template-based report follow the same path. They decompress and
 * parse a comma-separated ID list, read the session's InfoPipe and the request's application root,
 * and look up a TaskModel by taskID. They then hand the work to TaskService on a new thread and
 * return the file name at once. That thread writes progress, success and errors into the shared
 * TaskModel, and either mails the file and finishes the task or leaves the file name on the task.
 * The template-generation, catalog and download actions run synchronously. DownloadExcelFile reads
 * the saved file into memory and deletes it before returning it.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using AlbeRio;
using AlbeRio.Service;
using TopContractsBLBase;
using BelneVio;
using ObreVia;
using BelneVio.Diagnostics;
using AlveNia;
using AlveNia.Repository;
using LandaTra;
using ValriBex;
using TopContractsStorage;

namespace DaltaLor.Controllers
{
    /// <summary>
    /// MVC controller whose actions answer with JSON, partial views or file content; none of them
    /// keeps state between requests other than what lives in the session and in TaskService.
    /// </summary>
    public class ExcelReportController : Controller
    {
        /// <summary>
        /// Built once per controller instance and used by GetMSOfficeTemplates; the other actions
        /// create a local UtilityService under the same name, which hides this field inside them.
        /// </summary>
        private readonly UtilityService _utilityService;

        public ExcelReportController()
        {
            this._utilityService = new UtilityService();
        }

        #region Private properties

        /// <summary>
        /// Reads the InfoPipe stored under the "InfoPipe" session key; if the key is absent the
        /// cast yields null and the first member access throws, which the actions' catch blocks
        /// turn into an ErrorDTO.
        /// </summary>
        private InfoPipe _InfoPipe
        {
            get { return (InfoPipe)HttpContext.Session["InfoPipe"]; }
        }


        #endregion

        #region Reports A4 no zoom

        /// <summary>
        /// Starts a page-type quick report for every listed contract on a background thread and
        /// returns the fixed file name straight away, before the workbook exists; the TaskModel for
        /// taskID carries the outcome.
        /// </summary>
        [HttpPost]
        public ActionResult QuickPagedAllAvailableData(string contractIDs, Guid taskID)
        {
            #region Preparation
            try {
                // The ID list arrives URL-encoded and compressed, so it is decoded first and only
                // then decompressed; the order matters because DecompressString expects the raw
                // compressed text.
                contractIDs = HttpUtility.UrlDecode(contractIDs);
                UtilityService _utilityService = new UtilityService();
                contractIDs = _utilityService.DecompressString(contractIDs);

                Logger.WriteGeneralInformation("ExcelReportController-QuickPagedAllAvailableData",
                    "Processing request from user {0} for creating Excel page-type quick-report based on items [{1}] with taskID={2}", _InfoPipe.User.FullName, contractIDs, taskID);

                // Parses the list, for example "5,9,12" into 5, 9 and 12; an empty string or an
                // empty entry such as "1,,2" makes Convert.ToInt64 throw, and the outer catch
                // returns an ErrorDTO.
                string[] _arrTmpIds = contractIDs.Split(',');
                List<long> listContractID = _arrTmpIds.Select(x => Convert.ToInt64(x)).ToList();
                DataExportManager _dataExportManager = new DataExportManager();

                // The name is fixed rather than unique, so concurrent requests of this report type
                // share one path under GetFilePath.
                string fileName = "QuickPagedAllAvailableData";

                string fullFilePath = _dataExportManager.GetFilePath(fileName, "xlsx");
                var importExport = new ExcelTemplatedReporter();
                XLWorkbook workSheet = null;
                var appRoot = string.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));
                // Copied into a local so the thread closure uses the InfoPipe captured at request
                // time instead of reading the session property later.
                var infoPipe = _InfoPipe;

                #endregion
                
                TaskService _taskService = new TaskService();
                // The same TaskModel instance is mutated by the thread below, so it is fetched
                // before the thread starts.
                TaskModel task = _taskService.Get(taskID);
                CultureRepository cultureDao = new CultureRepository();
                // The culture is resolved on the request thread, since the new thread starts
                // without the request's culture and would otherwise format dates and numbers
                // differently.
                System.Globalization.CultureInfo reportCulture = System.Globalization.CultureInfo.CreateSpecificCulture(cultureDao.CurrentCultureID);

                // TaskService receives the thread together with taskID; the action does not wait
                // for it, so anything thrown inside the delegate never reaches the outer catch.
                _taskService.StartThread(taskID, new Thread(delegate () {
                    Thread.CurrentThread.CurrentCulture = reportCulture;
                    Thread.CurrentThread.CurrentUICulture = reportCulture;

                    #region Task configuration

                    // One step per contract, so "5,9,12" gives TotalStep 3.
                    task.TotalStep = listContractID.Count;

                    #endregion

                    try
                    {
                        // Generation and saving share one try: any failure leaves IsSuccess unset
                        // and stores the message on the task, and delivery below still runs.
                        workSheet = importExport.QuickReportFromPageTypeTemplate(listContractID, infoPipe, appRoot, false);
                        workSheet.SaveAs(fullFilePath);
                        task.IsSuccess = true;

                    }
                    catch (Exception ex)
                    {
                        // Only the message text is kept on the task; the exception itself is not
                        // logged in this method.
                        task.AddError(ex.Message);
                    }

                    // Wraps delivery so that a mail or file failure is logged and recorded on the
                    // task instead of ending the thread with an unhandled exception.
                    try
                    {
                    // When the task asks for mail, the result goes to the requester and the task
                    // is finished here; otherwise the file stays on disk for a later download.
                    if (task.IsSentMail)
                    {
                        //physical file
                        var message = new MailMessage();
                        // MailAddress throws when eMail1 is null, empty or malformed, which lands
                        // in the delivery catch below.
                        message.To.Add(new MailAddress(infoPipe.User.eMail1));

                        // Create the message:
                        if (task.IsSuccess)
                        {
                            //success 
                            message.Subject = "Report generated successfully";
                            message.Body = "Please check the attachmentd file";
                            // The attachment opens the saved file, so it must exist at this point,
                            // which holds only after the successful SaveAs above.
                            var attachment = new Attachment(fullFilePath);

                            message.Attachments.Add(attachment);
                            // Sent synchronously so the message is fully sent before the file it
                            // attaches is released and deleted.
                            EmailSender.SendSynchronized(message);

                            // Disposing the message releases the attachment's stream on the file,
                            // which has to happen before the delete below.
                            message.Dispose();
                            //dispose workbook after generate
                            workSheet.Dispose();
                            // Waits five seconds after disposing the message and workbook before
                            // deleting the file.
                            Thread.Sleep(5000);
                            //delete report after done
                            System.IO.File.Delete(fullFilePath);

                        }
                        else
                        {
                            // On failure the body is the accumulated task error text and no file
                            // is attached.
                            message.Subject = "Error occurs when generating error";
                            message.Body = task.Error;
                            EmailSender.Send(message);
                        }

                        // Reached on both the success and the failure mail path, but not when
                        // delivery throws.
                        _taskService.FinishTask(taskID);
                    }
                    else
                    {
                        // Without mail the task is not finished here; it keeps the file name so
                        // the caller can fetch it.
                        task.FileName = fileName;
                    }
                    }
                    catch (Exception mailEx)
                    {
                        // Logged as critical because the report was made but could not be
                        // delivered.
                        Logger.WriteExceptionCritical("ExcelReportController-QuickPagedAllAvailableData", mailEx, "Thread failed delivering the Excel report - terminating");
                        task.AddError(mailEx.Message);
                    }
                }));

                // Returns only the file name; callers read the task to learn whether the file was
                // actually produced.
                return Json(fileName, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex) {
                // ExceptionExtended errors pass through with their own details; any other
                // exception is wrapped in ExceptionUnknownReporting so the client always receives
                // an ErrorDTO.
                Logger.WriteExceptionError("ExcelReportController-QuickPagedAllAvailableData", ex, "Request for processing the Excel page-type quick-report failed.");
                if (ex is ExceptionExtended)
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                else
                    return Json(new ErrorDTO(new ExceptionUnknownReporting(ex)));
            }

        }


        /// <summary>
        /// Synchronously builds a page-type template workbook for the listed contracts and saves it
        /// under a fixed name. Unlike the quick reports, the ID list is only decompressed, without
        /// URL-decoding first.
        /// </summary>
        public ActionResult ExcelPagedReportTemplate(string contractIDs)
        {
            try
            {
                UtilityService _utilityService = new UtilityService();
                // Decompression and ID parsing follow the same rules as the quick reports, so bad
                // input ends in the catch below.
                contractIDs = _utilityService.DecompressString(contractIDs);

                Logger.WriteGeneralInformation("ExcelReportController-ExcelPagedReportTemplate", 
                    "Processing request from user {0} for creating Excel page-type template based on items [{1}]", _InfoPipe.User.FullName, contractIDs);

                string[] _arrTmpIds = contractIDs.Split(',');
                List<long> listContractID = _arrTmpIds.Select(x => Convert.ToInt64(x)).ToList();
                DataExportManager _dataExportManager = new DataExportManager();

                string fileName = "Contract-ExcelPagedReportTemplate";

                string fullFilePath = _dataExportManager.GetFilePath(fileName, "xlsx");
                var importExport = new ExcelTemplatedReporter();
                string appRoot = string.Format("{0}://{1}{2}",Request.Url.Scheme, Request.Url.Authority,Url.Content("~"));
                // The workbook is created and saved on the request thread, so a returned name
                // means the file was written.
                XLWorkbook workSheet = importExport.CreatePageTypeTemplateForExcelReport(listContractID, _InfoPipe);

                workSheet.SaveAs(fullFilePath);

                // The client can pass this name to DownloadExcelFile to receive the file.
                return Json(fileName, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                Logger.WriteExceptionError("ExcelReportController-ExcelPagedReportTemplate", ex, "Request for processing the Excel page-type template failed.");
                if (ex is ExceptionExtended)
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                else
                    return Json(new ErrorDTO(new ExceptionUnknownReporting(ex)));
            }
        }
        #endregion

        #region Table type no zoom

        /// <summary>
        /// Table-type counterpart of QuickPagedAllAvailableData: the same preparation, thread, task
        /// updates and delivery, with a different generator and mail texts taken from RscMain.
        /// </summary>
        [HttpPost]
        public ActionResult QuickTableAllAvailableData(string contractIDs, Guid taskID)
        {
            #region Preparation
            try
            {
                contractIDs = HttpUtility.UrlDecode(contractIDs);
                UtilityService _utilityService = new UtilityService();
                contractIDs = _utilityService.DecompressString(contractIDs);

                Logger.WriteGeneralInformation("ExcelReportController-QuickTableAllAvailableData",
                    "Processing request from user {0} for creating quick Excel table-type report with items [{1}] having taskID={2}", _InfoPipe.User.FullName, contractIDs, taskID);

                string[] _arrTmpIds = contractIDs.Split(',');
                List<long> listContractID = _arrTmpIds.Select(x => Convert.ToInt64(x)).ToList();
                DataExportManager _dataExportManager = new DataExportManager();

                string fileName = "Contract-QuickTableAllAvailableData";

                string fullFilePath = _dataExportManager.GetFilePath(fileName, "xlsx");
                var importExport = new ExcelTemplatedReporter();
                XLWorkbook workSheet = null;
                var appRoot = string.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));
                var infoPipe = _InfoPipe;

                #endregion

                TaskService _taskService = new TaskService();
                TaskModel task = _taskService.Get(taskID);
                CultureRepository cultureDao = new CultureRepository();
                System.Globalization.CultureInfo reportCulture = System.Globalization.CultureInfo.CreateSpecificCulture(cultureDao.CurrentCultureID);


                _taskService.StartThread(taskID, new Thread(delegate () {
                    Thread.CurrentThread.CurrentCulture = reportCulture;
                    Thread.CurrentThread.CurrentUICulture = reportCulture;

                    #region Task configuration

                    task.TotalStep = listContractID.Count;

                    #endregion

                    try
                    {
                        // Unlike the page-type version, a generation failure here is also logged
                        // as critical besides being stored on the task.
                        workSheet = importExport.QuickReportFromTableTypeTemplate(listContractID, infoPipe, appRoot);
                        workSheet.SaveAs(fullFilePath);
                        task.IsSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        task.AddError(ex.Message);
                        Logger.WriteExceptionCritical("ExcelReportController-QuickTableAllAvailableData", ex, "Thread failed processing the quick-report - terminating");
                    }

                    // Delivery failures, such as a rejected address or a missing file, are caught
                    // here and written to the task.
                    try
                    {
                    if (task.IsSentMail)
                    {
                        //physical file
                        var message = new MailMessage();
                        Logger.WriteGeneralVerbose("ExcelReportController-QuickTableAllAvailableData", "Report requested as mail - preparing to send results to {0}", infoPipe.User.eMail1);
                        // The recipient is the requester's first e-mail address, taken from the
                        // InfoPipe captured before the thread started.
                        message.To.Add(new MailAddress(infoPipe.User.eMail1));

                        // Create the message:
                        if (task.IsSuccess)
                        {
                            //success 
                            message.Subject = RscMain.ReportMailSubject;
                            message.Body = RscMain.ReportMailBody;
                            var attachment = new Attachment(fullFilePath);

                            message.Attachments.Add(attachment);
                            // Sent synchronously because the file is disposed and deleted right
                            // after.
                            EmailSender.SendSynchronized(message);

                            message.Dispose();
                            //dispose workbook after generate
                            workSheet.Dispose();
                            Thread.Sleep(5000);
                            //delete report after done
                            System.IO.File.Delete(fullFilePath);
                        }
                        else
                        {
                            // The error subject comes from RscMain and the body carries the task's
                            // collected errors.
                            message.Subject = RscMain.ReportMailErrorSubject;
                            message.Body = task.Error;
                            EmailSender.Send(message);
                        }
                        // Finishes the task only in the mail branch; the file-name branch leaves
                        // that to the code that later collects the result.
                        _taskService.FinishTask(taskID);
                    }
                    else
                    {
                        // Keeps the fixed name "Contract-QuickTableAllAvailableData" on the task
                        // for the later download.
                        task.FileName = fileName;
                    }
                    }
                    catch (Exception mailEx)
                    {
                        Logger.WriteExceptionCritical("ExcelReportController-QuickTableAllAvailableData", mailEx, "Thread failed delivering the Excel report - terminating");
                        task.AddError(mailEx.Message);
                    }
                }));

                // The name is returned before the thread has produced anything.
                return Json(fileName, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                Logger.WriteExceptionError("ExcelReportController-QuickTableAllAvailableData", ex, "Request for processing the quick Excel table-type report with all data failed.");
                if (ex is ExceptionExtended)
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                else
                    return Json(new ErrorDTO(new ExceptionUnknownReporting(ex)));
            }

        }



        /// <summary>
        /// Synchronously creates and saves a table-type template for the listed contracts; unlike
        /// the other template action, its error responses allow GET.
        /// </summary>
        public ActionResult ExcelTableReportTemplate(string contractIDs)
        {
            try
            {
                UtilityService _utilityService = new UtilityService();
                contractIDs = _utilityService.DecompressString(contractIDs);

                Logger.WriteGeneralInformation("ExcelReportController-ExcelTableReportTemplate", 
                    "Processing request from user {0} for creating a table-type report template for items [{1}]", _InfoPipe.User.FullName, contractIDs);

                string[] _arrTmpIds = contractIDs.Split(',');
                List<long> listContractID = _arrTmpIds.Select(x => Convert.ToInt64(x)).ToList();
                DataExportManager _dataExportManager = new DataExportManager();

                string fileName = "Contract-ExcelTableReportTemplate";

                string fullFilePath = _dataExportManager.GetFilePath(fileName, "xlsx");
                var importExport = new ExcelTemplatedReporter();
                string appRoot = string.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));

                // CreateTableTypeTemplateForExcelReport receives the IDs and the session InfoPipe.
                XLWorkbook workSheet = importExport.CreateTableTypeTemplateForExcelReport(listContractID, _InfoPipe);
                workSheet.SaveAs(fullFilePath);

                return Json(fileName, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                Logger.WriteExceptionError("ExcelReportController-ExcelTableReportTemplate", ex, "Request for processing the Excel report-template failed.");
                // Errors are returned as an ErrorDTO with GET allowed, matching how this action
                // can be requested.
                if (ex is ExceptionExtended)
                    return Json(new ErrorDTO(ex as ExceptionExtended), JsonRequestBehavior.AllowGet);
                else
                    return Json(new ErrorDTO(new ExceptionUnknownReporting(ex)), JsonRequestBehavior.AllowGet);
            }
        }

        #endregion


        #region Reports from templates

        /// <summary>
        /// Fills a stored Office template, chosen by templateID among those visible to the user,
        /// with the listed contracts on a background thread, and returns a unique file name at
        /// once.
        /// </summary>
        [HttpPost]
        public ActionResult ReportFromTemplate(string templateID, string contractIDs, Guid taskID)
        {
            #region Preparation
            try
            {
                contractIDs = HttpUtility.UrlDecode(contractIDs);
                UtilityService _utilityService = new UtilityService();
                contractIDs = _utilityService.DecompressString(contractIDs);
                Logger.WriteGeneralInformation("ExcelReportController-ReportFromTemplate",
                    "Processing request from user {0} for an Excel report using template #[{1}] with contract-IDs [{2}] and taskID [{3}]",
                    _InfoPipe.User.FullName, templateID, contractIDs, taskID);

                string[] _arrTmpIds = contractIDs.Split(',');
                List<long> listContractID = _arrTmpIds.Select(x => Convert.ToInt64(x)).ToList();
                
                
                // Loads the templates available to the current user; the matching one is picked by
                // numeric ID.
                var templateList = MSOfficeTemplates.Get(_InfoPipe.User).Entries;
                // A templateID that is not numeric throws inside the predicate, and one that
                // matches nothing leaves template null, so the next line throws; both end in the
                // outer catch.
                MSOfficeTemplate template = templateList.FirstOrDefault(x => x.ID == Convert.ToInt32(templateID));
                // The template file is opened on the request thread, so a missing or unreadable
                // template fails the request itself rather than the background task.
                XLWorkbook workBookTemplate = new XLWorkbook(template.FilePath);
                
                DataExportManager _dataExportManager = new DataExportManager();
                // A fresh GUID makes each run's file name unique, for example "Report-" followed
                // by a new GUID, so concurrent runs do not overwrite each other.
                string fileName = "Report-" + Guid.NewGuid();

                string fullFilePath = _dataExportManager.GetFilePath(fileName, "xlsx");
                var importExport = new ExcelTemplatedReporter();
                XLWorkbook workbook = null;
                string appRoot = string.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));
                var infoPipe = _InfoPipe;

                TaskService _taskService = new TaskService();
                TaskModel task = _taskService.Get(taskID);

                CultureRepository cultureDao = new CultureRepository();
                System.Globalization.CultureInfo reportCulture = System.Globalization.CultureInfo.CreateSpecificCulture(cultureDao.CurrentCultureID);

                #endregion

                // The thread reads template, workBookTemplate, listContractID, infoPipe and task,
                // all captured by the closure from this request.
                _taskService.StartThread(taskID, new Thread(delegate()
                {
                    Thread.CurrentThread.CurrentCulture = reportCulture;
                    Thread.CurrentThread.CurrentUICulture = reportCulture;
                    // Records the culture now in effect on the thread, which confirms that the
                    // explicit assignment above took hold.
                    Logger.WriteGeneralVerbose("ExcelReportController-ReportFromTemplate", 
                        "Starting thread of report from template named [{0}] with path [{1}] in target path [{2}] by user [{3}]; CurrentCulture set to {4} on this thread.",
                        template.Name, template.FilePath, fullFilePath, infoPipe.User.FullName, Thread.CurrentThread.CurrentCulture.Name
                        );
                    #region Task configuration

                    // One step per contract ID, as in the quick reports.
                    task.TotalStep = listContractID.Count;

                    #endregion



                    try
                    {
                    // The template's MSOfficeTemplateType chooses the generator: Table uses
                    // ReportFromTableTemplate, and every other value uses ReportFromPagedTemplate.
                    try
                    {
                        //doing report based on template type
                        if (template.MSOfficeTemplateType == (int)enumMSOfficeTemplateType.Table)
                        {
                            workbook = importExport.ReportFromTableTemplate(workBookTemplate,listContractID,infoPipe,appRoot);
                        }
                        else
                        {
                            workbook = importExport.ReportFromPagedTemplate(workBookTemplate, listContractID, infoPipe, appRoot);
                        }

                        Logger.WriteGeneralInformation("ExcelReportController-ReportFromTemplate", 
                            "Report done - Saving it as a file.");
                        workbook.SaveAs(fullFilePath);
                        task.IsSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        // When mail was requested the failure is only mailed to the requester; the
                        // task gets no error entry on this path.
                        if (task.IsSentMail)
                        {
                            Logger.WriteGeneralVerbose("ExcelReportController-ReportFromTemplate", 
                                "Report failed; sending error report as email to {0}", infoPipe.User.eMail1);
                            var message = new MailMessage();
                            message.To.Add(new MailAddress(infoPipe.User.eMail1));
                            message.Subject = RscMain.ReportMailErrorSubject;
                            message.Body = ex.Message;
                            // Example of the composed body: ErrCause "X", ErrAdvice "Y" and an
                            // inner message "Z" give "X; Y; Z"; a blank advice or a missing inner
                            // exception drops its "; " part.
                            if (ex is ExceptionExtended) //Testing for ExceptionExtended first for supplying better info in the report
                                message.Body = string.Format("{0}{1}{2}", 
                                    (ex as ExceptionExtended).ErrCause, 
                                    (!string.IsNullOrWhiteSpace((ex as ExceptionExtended).ErrAdvice)?("; " + (ex as ExceptionExtended).ErrAdvice):""),
                                    (((ex as ExceptionExtended).InnerException != null) ? ("; " + (ex as ExceptionExtended).InnerException.Message) : "")
                                    );
                            // The stack trace is added after an HTML line break, so the mail body
                            // mixes plain text and markup.
                            if (ex.StackTrace != null)
                                message.Body = message.Body + Environment.NewLine + "<br/>" + ex.StackTrace.ToString();
                            // Sent synchronously, then disposed; because of the return below,
                            // FinishTask is not called on this path.
                            EmailSender.SendSynchronized(message);
                            message.Dispose();
                        }
                        else
                        {
                            // Without mail the exception is logged as critical and its composed
                            // text is stored on the task, following the same rules as the mail
                            // body.
                            Logger.WriteExceptionCritical("ExcelReportController-ReportFromTemplate", ex, "Thread failed processing the Excel report - terminating");
                            string _taskMsg = null;
                            if (ex is ExceptionExtended) //Testing for ExceptionExtended first for supplying better info in the report
                                _taskMsg = string.Format("{0}{1}{2}", (ex as ExceptionExtended).ErrCause,
                                    (!string.IsNullOrWhiteSpace((ex as ExceptionExtended).ErrAdvice) ? ("; " + (ex as ExceptionExtended).ErrAdvice) : ""),
                                    (((ex as ExceptionExtended).InnerException != null) ? ("; " + (ex as ExceptionExtended).InnerException.Message) : "")
                                    );
                            else
                                _taskMsg = ex.Message;
                            // IsSuccess is set to false explicitly, so readers of the task see the
                            // failure even if the flag had been set earlier.
                            task.AddError(_taskMsg);
                            task.IsSuccess = false;
                        }
                        // Leaves the thread delegate, skipping the delivery block; no file exists,
                        // so nothing is attached or named.
                        return;

                    }
                    //Mail report if requested or output to file
                    if (task.IsSentMail)
                    {
                        //physical file
                        Logger.WriteGeneralVerbose("ExcelReportController-ReportFromTemplate", 
                            "Report requested as mail - preparing to send results to {0}", infoPipe.User.eMail1);
                        // Reached only after a successful save, so in practice this path goes to
                        // the success branch.
                        var message = new MailMessage();
                        message.To.Add(new MailAddress(infoPipe.User.eMail1));

                        // Create the message:
                        if (task.IsSuccess)
                        {
                            //success 
                            message.Subject = RscMain.ReportMailSubject;
                            message.Body = RscMain.ReportMailBody;
                            var attachment = new Attachment(fullFilePath);

                            message.Attachments.Add(attachment);
                            EmailSender.SendSynchronized(message);
                            message.Dispose();
                            //dispose workbook after generate
                            workbook.Dispose();
                            Logger.WriteGeneralInformation("ExcelReportController-ReportFromTemplate", 
                                "Preparing to send report as mail-attachment to {0}", infoPipe.User.eMail1);
                            Thread.Sleep(5000);
                            //delete report after done
                            System.IO.File.Delete(fullFilePath);
                            Logger.WriteGeneralInformation("ExcelReportController-ReportFromTemplate", "Deleting report file");
                        }
                        else
                        {
                            // The failure branch logs the task error as an exception before
                            // mailing it.
                            Logger.WriteExceptionError("ExcelReportController-ReportFromTemplate", 
                                new Exception("Excel report failed, and email is being sent to requester with this message from the task: " + task.Error));
                            message.Subject = RscMain.ReportMailErrorSubject;
                            message.Body = task.Error;
                            EmailSender.Send(message);
                            message.Dispose();
                            Logger.WriteGeneralInformation("ExcelReportController-ReportFromTemplate", "Report-Error email sent");
                        }

                        // Marks the task finished once the result mail has gone out.
                        _taskService.FinishTask(taskID);
                    }
                    else
                    {
                        // Stores the GUID-based name on the task so the client can fetch the file
                        // later.
                        task.FileName = fileName;
                    }
                    }
                    catch (Exception mailEx)
                    {
                        // Catches failures in delivery only; failures in generation were handled
                        // and returned above.
                        Logger.WriteExceptionCritical("ExcelReportController-ReportFromTemplate", mailEx, "Thread failed delivering the Excel report - terminating");
                        task.AddError(mailEx.Message);
                    }



                }));
                // Logged once the thread has been handed to TaskService, not when the report is
                // done.
                Logger.WriteGeneralVerbose("ExcelReportController-ReportFromTemplate", "Processing request for an Excel report initiated in a new thread.");

                // Returns the unique name immediately; the file appears only when the thread
                // completes.
                return Json(fileName, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Unknown errors here are wrapped as ExceptionDataReportingReportingUnknown, with
                // GET allowed on the response.
                Logger.WriteExceptionError("ExcelReportController-ReportFromTemplate", ex, "Request for processing the Excel report failed.");
                if (ex is ExceptionExtended)
                    return Json(new ErrorDTO(ex as ExceptionExtended), JsonRequestBehavior.AllowGet);
                else
                    return Json(new ErrorDTO(new ExceptionDataReportingReportingUnknown("", ex)), JsonRequestBehavior.AllowGet);
            }
        }


        #endregion



        #region Catalog Management

        /// <summary>
        /// Returns the partial view for the catalog export dialog.
        /// </summary>
        public ActionResult ExportCatalogDialog()
        {
            return PartialView();
        }

        /// <summary>
        /// Exports one catalog synchronously and streams the file back in the same response;
        /// isIncludeData decides whether data rows are written along with the structure.
        /// </summary>
        public ActionResult ExportCatalog(long catalogID, bool isIncludeData)
        {
            InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
            DataExportManager _dataExportManager = new DataExportManager();
            // The name is derived from the ID, for example catalogID 42 gives "Catalog-42", so
            // repeated exports of one catalog share a path.
            string fileName = "Catalog-" + catalogID;

            DataExportManager _dataExportDao = new DataExportManager();
           
            string fullFilePath = _dataExportDao.GetFilePath(fileName, "xlsx");
            // The culture identifier is trimmed before use; a null CultureIdentifier would throw
            // here, and this action has no catch.
            var workSheet = _dataExportManager.GetCatalogExcelWorkSheet(catalogID, isIncludeData, infoPipe.CultureIdentifier.Trim());

            workSheet.SaveAs(fullFilePath);

            // Calls the download action directly, which reads the file, deletes it and returns its
            // bytes.
            return DownloadExcelFile(fileName);
        }


        public ActionResult ImportCatalogDialog()
        {
            return PartialView();
        }

        /// <summary>
        /// Imports a catalog from an uploaded workbook expected to sit directly in the temporary
        /// gallery folder, and returns the result of ImportCatalogFromExcel as JSON.
        /// </summary>
        public ActionResult ImportCatalog(string FileName, bool IncludeData)
        {
            InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
            DataExportManager _dataExportManager = new DataExportManager();
            StorageManager storageManager = new StorageManager();
            // Path.Combine returns the second argument unchanged when it is rooted, so the check
            // below is what keeps the file inside the folder.
            FileName = Path.Combine(storageManager.TempGalleryFilePath, FileName);
            // Names such as "sub\x.xlsx" or "..\x.xlsx" resolve outside the folder itself and get
            // a 404 instead of being opened.
            if (!IsDirectlyInFolder(storageManager.TempGalleryFilePath, FileName))
                return HttpNotFound();
            // ClosedXML opens the file from disk; a file that is not a valid workbook throws, and
            // this action has no catch.
            var workBook = new XLWorkbook(FileName);
            DataImportManager _dataImportDao = new DataImportManager();

            // IncludeData is passed on as given to the import manager.
            int result = _dataImportDao.ImportCatalogFromExcel(infoPipe, workBook, IncludeData);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Templated report services

        [HttpGet]
        public ActionResult GetMSOfficeTemplates(string contractIDs)
        {
            #region Preparation
            // Returns the templates that apply to the user and the given contracts, or an
            // ErrorDTO.
            try
            {
                contractIDs = _utilityService.DecompressString(contractIDs);
                InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
                string[] _arrTmpIds = contractIDs.Split(',');
                // Uses the controller's shared UtilityService; the ID list is not URL-decoded
                // here, unlike in the POST report actions.
                List<long> listContractID = _arrTmpIds.Select(x => Convert.ToInt64(x)).ToList();
                // This overload filters by the contract IDs as well as by the user.
                var list = MSOfficeTemplates.Get(infoPipe.User, listContractID).Entries;

                return Json(list, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Unknown errors are wrapped as ExceptionUnknownAdminSave.
                Logger.WriteExceptionError("ReportsController - GetMSOfficeTemplates()", ex, "The attempt to Export a Contract had failed!");
                if (ex is ExceptionExtended)
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                else
                    return Json(new ErrorDTO(new ExceptionUnknownAdminSave(ex)));
            }
            #endregion
        }

        public ActionResult GenerateExcelReportTemplate()
        {
            return PartialView();
        }

        /// <summary>
        /// Returns a single template by ID, or JSON null when no template visible to the user has
        /// that ID.
        /// </summary>
        [HttpGet]
        public ActionResult GetGenerateExcelReportTemplate(int id)
        {
            #region Preparation
            try
            {
                InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
                var list = MSOfficeTemplates.Get(infoPipe.User);

                // FirstOrDefault yields null for an unknown id, which serialises as null instead
                // of raising an error.
                return Json(list.Entries.Where(x=>x.ID == id).FirstOrDefault(), JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // This catch does not log; it only converts the exception into an ErrorDTO.
                if (ex is ExceptionExtended)
                    return Json(new ErrorDTO(ex as ExceptionExtended));
                else
                    return Json(new ErrorDTO(new ExceptionUnknownAdminRead("Failed getting Excel report template", ex)));
            }
            #endregion
        }

        public ActionResult GenerateQuickExcelReport()
        {
            return PartialView();
        }

        public ActionResult GenerateReportTemplate()
        {
            return PartialView();
        }

        #endregion

        /// <summary>
        /// Splits a report URL into its path and a JavaScript-style object literal of its query
        /// parameters, and passes both to the processing view together with the header and wait
        /// message.
        /// </summary>
        public ActionResult Processing(string reportURL, string header, string waitMsg)
        {
            // The key holds the path and the value holds the parameter literal.
            var _reportURL = new KeyValuePair<string, string>();

            reportURL = HttpUtility.UrlDecode(reportURL);
            // Text before the first '?' is the report path.
            var _reportPath = reportURL.Split('?').First();
            // Index 1 exists only when the URL contains '?', so a URL without a query throws here;
            // text after a second '?' is dropped.
            var _reportParam = reportURL.Split('?')[1];

            var _reportParamArr = _reportParam.Split('&');
            // Each "key=value" pair becomes "key : 'value'"; everything after the first '=' is
            // joined back, so a value that itself contains '=' survives.
            var _reportArrList = _reportParamArr.Select(x =>
            {
                var _key = x.Split('=').First();
                return _key + " : '" + string.Join("=", x.Split('=').Skip(1)) + "'";
            }).ToList();

            // Example: "/Excel/Report?templateID=3&ids=ab=" gives "{ templateID : '3',ids : 'ab='
            // }", with the pairs joined by a bare comma.
            var _reportParamJSON = "{ " + string.Join(",", _reportArrList) + " }";

            // Rebuilt as a new pair, since KeyValuePair is immutable.
            _reportURL = new KeyValuePair<string, string>(_reportPath, _reportParamJSON);

            // Header and wait message reach the view through ViewBag, not through the model.
            ViewBag.ProcessingHeader = header;
            ViewBag.ProcessingWaitMsg = waitMsg;
            return PartialView(_reportURL);
        }

        /// <summary>
        /// Returns a saved .xlsx from the temporary gallery folder and deletes it, so each
        /// generated file can be downloaded only once.
        /// </summary>
        public ActionResult DownloadExcelFile(string fileName)
        {
            StorageManager storageManager = new StorageManager();
            // The name is given without extension; "Catalog-42" becomes the folder, a separator,
            // then "Catalog-42.xlsx".
            string filePath = string.Format("{0}{1}{2}.{3}", storageManager.TempGalleryFilePath, Path.DirectorySeparatorChar, fileName, "xlsx");
            // Any name that would resolve outside the folder itself, such as one containing "..\",
            // gets a 404 before the file is opened.
            if (!IsDirectlyInFolder(storageManager.TempGalleryFilePath, filePath))
                return HttpNotFound();
            byte[] fileBytes;
            // Opening a file that does not exist throws, and this action has no catch.
            using (FileStream sourceStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // The whole file is held in memory so it can be deleted before the response is
                // written.
                fileBytes = new byte[sourceStream.Length];
                // The cast to int assumes the file is under 2 GB.
                int numBytesToRead = (int)sourceStream.Length;
                int numBytesRead = 0;
                while (numBytesToRead > 0)
                {
                    // Read may return anything from 0 to numBytesToRead.
                    int n = sourceStream.Read(fileBytes, numBytesRead, numBytesToRead);

                    // The end of the file is reached.
                    if (n == 0)
                        break;

                    // Moves the write offset forward and shrinks the remaining count by the bytes
                    // just read.
                    numBytesRead += n;
                    numBytesToRead -= n;
                }
            }

            try
            {
                // A failed delete is ignored so that the download still succeeds; the file then
                // stays in the folder.
                System.IO.File.Delete(filePath);
            }catch(Exception) { }

            // The name the client sees gets ".xlsx" added back.
            return File(fileBytes, "application/xlsx", fileName + ".xlsx");
        }

        /// <summary>
        /// Runs a table-type Excel contract import and shows one result row per contract in a
        /// partial view; an empty name gives an empty list, and a failure gives a single failed
        /// row.
        /// </summary>
        public ActionResult ImportTableTypeExcelContract(string excelFileName)
        {
            List<ContractImportResultModel> resultOfImporting = new List<ContractImportResultModel>();
            var infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];

            // With a null or empty name nothing is imported, and the view receives an empty list.
            if (!string.IsNullOrEmpty(excelFileName))
            {
                ImportTableTypeExcelContract importingExecutor = new ImportTableTypeExcelContract();

                try
                {
                    // AddRange keeps whatever the importer returns; if it throws partway, no rows
                    // from this call are added.
                    resultOfImporting.AddRange(importingExecutor.ImportTableTypeContractExcel(infoPipe, excelFileName));
                }
                catch (Exception ex)
                {
                    string _msg = null;
                    // ExceptionExtended gives "cause; advice" (the separator appears even when
                    // advice is empty); other exceptions give the message plus the inner message
                    // when there is one.
                    if (ex is ExceptionExtended)
                        _msg = (ex as ExceptionExtended).ErrCause + "; " + (ex as ExceptionExtended).ErrAdvice;
                    else
                    {
                        _msg = ex.Message;
                        if (ex.InnerException != null)
                            _msg = _msg + "; Inner exception: " + ex.InnerException.Message;
                    }

                    // The failure row has no name and NewContractID 0, which sets it apart from a
                    // contract that was actually created.
                    resultOfImporting.Add(new ContractImportResultModel()
                    {
                        IsSuccess = false,
                        Message = _msg,
                        Name = null,
                        NewContractID = 0
                    });
                }
            }

            // The list goes to the view through ViewBag, not as the model.
            ViewBag.ContractImportResultModelList = resultOfImporting;

            return PartialView();
        }

        #region generic function

        /// <summary>
        /// True only when filePath, once resolved, sits directly in folder and not in a subfolder
        /// or elsewhere; the comparison ignores case.
        /// </summary>
        private static bool IsDirectlyInFolder(string folder, string filePath)
        {
            // Both separator kinds are trimmed so "C:\temp\" and "C:\temp/" compare the same as
            // "C:\temp".
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // A separator is appended before resolving so the folder is treated as a directory,
            // then trailing separators are removed; "C:\temp" becomes "C:\temp".
            string folderFull = Path.GetFullPath(string.Format("{0}{1}", folder, Path.DirectorySeparatorChar)).TrimEnd(separators);
            // Resolving first collapses ".." segments: "C:\temp\..\x.xlsx" resolves to
            // "C:\x.xlsx", whose directory is "C:\" and not "C:\temp".
            string fileDir = Path.GetDirectoryName(Path.GetFullPath(filePath));
            // GetDirectoryName returns null for a root path, which counts as outside the folder;
            // "C:\temp\a.xlsx" passes and "C:\temp\sub\a.xlsx" fails.
            return fileDir != null && string.Equals(fileDir.TrimEnd(separators), folderFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Strips every character that the platform does not allow in file names, for example
        /// turning "a:b?.xlsx" into "ab.xlsx" on Windows.
        /// </summary>
        string RemoveInValidCharFromFileName(string fileName)
        {
            // The invalid set depends on the platform, so results can differ between Windows and
            // other systems.
            var invalidChars = Path.GetInvalidFileNameChars();
            foreach (char c in invalidChars)
            {
                // Removes every occurrence of the character, so a name made only of invalid
                // characters becomes empty.
                fileName = fileName.Replace(c.ToString(), string.Empty);
            }
            return fileName;
        }
        #endregion

    }
}
