/*
 * Starts report-generation tasks and lets the client poll them. Start registers a new task with
 * TaskService, turns the report URL's query string into an object-literal-style string that
 * includes the task id, and renders a partial view with it. The client then polls Status with that
 * id until the task stops running, and SentEmail marks the task for mail delivery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DaltaLor.ViewModels;
using AlbeRio;
using AlveNia;
using BelneVio;
using ValriBex;
using AlbeRio.Service;

namespace DaltaLor.Controllers
{
    public class ProcessReportController : Controller
    {
        readonly TaskService _taskService;
        public ProcessReportController()
        {
            _taskService = new TaskService();
        }
        /// <summary>
        /// Expects reportURL in the form name?key=value&amp;...; e.g.
        /// "Sales?year=2020&amp;region=N" gives reportName "Sales" and qsToSent "{ year :
        /// '2020',region : 'N' , taskID : '&lt;guid&gt;' }". For each pair, only the text between
        /// the first and second '=' is used as the value.
        /// </summary>
        public ActionResult Start(string reportURL, string header, string waitMsg)
        {
            KeyValuePair<string, string> value = new KeyValuePair<string, string>();
            string reportName = reportURL.Split('?').First();
            string queryStrings = reportURL.Split('?')[1];
            string[] allQS = queryStrings.Split('&');
            List<string> qsValue = allQS.Select((x) =>
            {
                string description = x.Split('=').First();
                return description + " : '" + x.Split('=').Skip(1).First() + "'";
            }).ToList();

            var key = _taskService.StartNew();
            string qsToSent = "{ " + string.Join(",", qsValue) + " , taskID : '" + key.ToString() + "' }";

            value = new KeyValuePair<string, string>(reportName, qsToSent);
            ViewBag.ID = key;
            ViewBag.ProcessingHeader = header;
            ViewBag.ProcessingWaitMsg = waitMsg;

            return PartialView(value);
        }

        /// <summary>
        /// Sets IsSentMail on the task object held by TaskService and always answers true.
        /// </summary>
        public JsonResult SentEmail(Guid ID)
        {
            var taskObject = _taskService.Get(ID);
            taskObject.IsSentMail = true;

            return Json(true, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the task as JSON while it runs, or once it has succeeded, after calling
        /// FinishTask. A failed task returns an ErrorDTO built from its Error. An unknown id, or
        /// any exception, returns an unknown-error ErrorDTO.
        /// </summary>
        public JsonResult Status(Guid ID)
        {
            try
            {
                var taskObject = _taskService.Get(ID);
                if (taskObject != null)
                {
                    if (!taskObject.IsRunning)
                    {
                        if (taskObject.IsSuccess) 
                        {
                            _taskService.FinishTask(ID);
                        }
                        else
                        {
                            var e = new ExceptionDataReportingReportingReportTemplateWrong(taskObject.Error);
                            return Json(new ErrorDTO(e), JsonRequestBehavior.AllowGet);
                        }
                    }
                    return Json(taskObject, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    var e = new ExceptionUnknownAdmin(new Exception(RscErrorMessages.UnknownErrorWhileCreatingReportTask));
                    return Json(new ErrorDTO(e), JsonRequestBehavior.AllowGet); ;
                }
            }
            catch (Exception ex)
            {
                var e = new ExceptionUnknownAdmin(ex);
                return Json(new ErrorDTO(e), JsonRequestBehavior.AllowGet);
            }
        }
    }
}
