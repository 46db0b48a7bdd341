/*
 * Shows a completed to-do so it can be dismissed, and records the dismissal. GET decrypts the ID
 * from the link and loads the item in the user's culture; POST takes the plain numeric ID and a
 * description and replies with JSON.
 */
using System;
using System.Globalization;
using System.Web.Mvc;
using AlbeRio;
using TopContractsBLBase;
using BelneVio;
using BelneVio.Security;
using AlveNia;

namespace DaltaLor.Controllers
{
    public class DismissAlertController : Controller
    {
        public ActionResult Dismiss(string todoID)
        {
            var theTodo = new DoneTodo();

            try
            {
                CultureInfo culture;
                // Signed-in users get the culture stored in the session's InfoPipe; anonymous
                // callers get the machine's installed UI culture.
                if (HttpContext.User.Identity.IsAuthenticated)
                {
                    var infoPipe = (InfoPipe)Session["InfoPipe"];
                    culture = infoPipe.CultureInfo;
                }
                else
                    culture = CultureInfo.InstalledUICulture;

                ViewBag.CurrentCulture = culture;

                var decrDoneTodoID = Convert.ToInt64(Cryptography.Decrypt(todoID));
                theTodo = TodosManager.GetDoneTodo(culture, decrDoneTodoID);

                return View(theTodo);
            }
            catch (Exception)
            {
                return View(theTodo);
            }
        }


        [HttpPost]
        public ActionResult Dismiss(long todoID, string dismissalDescription)
        {
            try
            {
                var todoManager = new TodosManager();
                todoManager.DoneTodoDissmiss(todoID, dismissalDescription);

                return Json(true, JsonRequestBehavior.AllowGet);
            }
            catch (ExceptionExtended exEx)
            {
                return Json(new ErrorDTO(exEx));
            }
        }

    }
}
