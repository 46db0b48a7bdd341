using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using BelneVio.Diagnostics;
using ValriBex;
using DaltaLor.ViewModels;
using AlbeRio;
using TopContractsBLBase;
using AlveNia;
using AlveNia.SystemTables;
using System.Web.Script.Serialization;
using DaltaLor.Infrastructure;

namespace DaltaLor.Controllers
{
    [RequireHTTP]
    public class TodoController : Controller
    {
        public ActionResult Todo()
        {
            // The cast assumes Session holds an InfoPipe under this key; if it is absent, infoPipe
            // is null and the next line throws.
            InfoPipe infoPipe = (InfoPipe)this.Session["InfoPipe"];
            if (infoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.Todos))
            {
                return View(new Todos(HttpContext));
            }
            else
            {
                // Without the licence the user is redirected to the error page, carrying a
                // licence-expired error as route data.
                return RedirectToAction("DisplayError", "Error", new BelneVio.ErrorDTO(new BelneVio.ExceptionDataContractReadLicenseExpired()));
            }
        }

        public ActionResult SubPanel()
        {
            return PartialView();
        }
        
        [HttpPost]
        public ActionResult GetDoneTodos(bool onlyActiveItems)
        {
          
                try
                {
                    Todos todosViewModel = new Todos(HttpContext);
                    List<DoneTodoDto> todos = todosViewModel.GetDoneTodos(onlyActiveItems);
                    System.Web.Script.Serialization.JavaScriptSerializer javaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    javaScriptSerializer.MaxJsonLength = Int32.MaxValue;
                    ContentResult content = new ContentResult
                    {
                        Content = javaScriptSerializer.Serialize(todos),
                        ContentType = "application/json"
                    };
                    return content;
                }
                catch (BelneVio.ExceptionExtended ex)
                {
                    return Json(new BelneVio.ErrorDTO(ex));
                }
        }

        [HttpPost]
        public ActionResult GetTodos(AlertPagingModel model)
        {
           
                try
                {
                    Todos todosViewModel = new Todos(HttpContext);
                    var todosResults = todosViewModel.GetTodos(model);
                    JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                    javaScriptSerializer.MaxJsonLength = Int32.MaxValue;
                    // The pair from GetTodos is reshaped so that Key is sent as rows and Value as
                    // records.
                    return Json(new { rows = todosResults.Key, records = todosResults.Value }, JsonRequestBehavior.AllowGet);
                }
                catch (BelneVio.ExceptionExtended ex)
                {
                    return Json(new BelneVio.ErrorDTO(ex));
                }
        }

        [HttpPost]
        public ActionResult DoneTodoDissmiss(long itemId, bool dismissForAllRecipients, bool dismissSameEventAlerts, List<long> ToDoIDs, bool recreateNewToDo, DateTime newToDoDate, string dismissalDescription)
        {
          
                try
                {
                    TodosManager todosHandle = new TodosManager();
                    // The item itself is dismissed first; the optional steps follow only when
                    // their flags are set, and an exception in any step skips the later ones and
                    // the session refresh.
                    todosHandle.DoneTodoDissmiss(itemId, dismissalDescription);
                    if (dismissForAllRecipients)
                    {
                        todosHandle.DissmissTodoForAllRecipients(itemId);
                    }
                    if (dismissSameEventAlerts && ToDoIDs != null)
                    {
                        todosHandle.DissmissTodosForSameEvent(ToDoIDs);
                    }
                    if (recreateNewToDo)
                    {
                        InfoPipe infoPipe = (InfoPipe)HttpContext.Session["InfoPipe"];
                        // newToDoDate is bound on every request but only used here.
                        todosHandle.RecreateTodoForFuture(infoPipe, itemId, newToDoDate);
                    }
                    // Refresh infopipe after save
                    ((InfoPipe)Session["InfoPipe"]).Refresh();
                    return Json(true, JsonRequestBehavior.AllowGet);
                }
                catch (BelneVio.ExceptionExtended ex)
                {
                    return Json(new BelneVio.ErrorDTO(ex));
                }           
        }

        [HttpPost]
        public ActionResult GetToDosOfSameContractActivity(long itemId)
        {
          
                try
                {
                    Todos todosViewModel = new Todos(HttpContext);
                    var todosResults = todosViewModel.GetSameContractActivityTodos(itemId);
                    // Json without AllowGet is enough because the action only accepts POST.
                    return Json(todosResults);
                }
                catch (BelneVio.ExceptionExtended ex)
                {
                    return Json(new BelneVio.ErrorDTO(ex));
                }
        }

        [HttpPost]
        public ActionResult UpdateDoneTodoDissmiss(long itemId, string actionsTakenDescription)
        {
           
                try
                {
                    TodosManager todosHandle = new TodosManager();
                    // Only the actions-taken text is updated; unlike a full dismissal, no session
                    // refresh follows.
                    todosHandle.UpdateDoneTodoDissmiss(itemId, actionsTakenDescription);
                    return Json(true, JsonRequestBehavior.AllowGet);
                }
                catch (BelneVio.ExceptionExtended ex)
                {
                    return Json(new BelneVio.ErrorDTO(ex));
                } 
        }
    }
}
