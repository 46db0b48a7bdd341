namespace DaltaLor.Controllers
{
    #region Usings

    using System;
    using System.Web.Mvc;
   
   
    using AlbeRio;
    using TopContractsBLBase;
    using BelneVio;
    using AlveNia;

   
    using DaltaLor.ViewModels;

   

    #endregion
   

    /// <summary>
    /// A controller for Dos
    /// </summary>
    public class ActionsController : Controller
    {  

        #region Action methods

public ActionResult DismissAlertConfirm(long DoneTodoID)
{
    var drModel = new DaltaLor.ViewModels.Actions(HttpContext);
    
    drModel.InitActionDismissAlert(DoneTodoID);
            return View(drModel);
}

public ActionResult OperationOK()
{
    return View();
}

        [HttpPost]
public ActionResult DismissAlert(long DoneTodoID)
{
    try
    {
        TodosManager tm = new TodosManager();
        
        tm.DoneTodoDissmiss(DoneTodoID);
        // Returns JSON true on success; only ExceptionExtended is turned into an ErrorDTO, so any
        // other exception leaves the action uncaught.
        return Json(true);
    }
    catch (ExceptionExtended ex)
    {
        return Json(new ErrorDTO(ex));
    }
}

        [HttpPost]      
        public ActionResult AlertCount()
        {
            try
            {
                // The current user's ID comes from the InfoPipe kept in session under the
                // "InfoPipe" key.
                InfoPipe i = (InfoPipe)HttpContext.Session["InfoPipe"];
                int NewAlerts= DoneTodos.GetNumNotDismissedDoneTodos((int)i.User.ID.Value);
                return Json(NewAlerts,JsonRequestBehavior.AllowGet);
            }
            catch (ExceptionExtended ex)
            {
                return Json(new ErrorDTO(ex));
            }
        }

        #endregion
    }
}
