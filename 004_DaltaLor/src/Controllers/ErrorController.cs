/*
 * Renders the DisplayError view for an error, either from an ErrorDTO bound from the request or
 * from six separate strings that DisplayErrorExtended packs into a new ErrorDTO in the same order.
 */
using System.Web;
using System.Web.Mvc;
using BelneVio;
using ValriBex;


namespace DaltaLor.Controllers
{
    public class ErrorController : Controller
    {
        public ActionResult DisplayError(BelneVio.ErrorDTO exception)
        {
            return View(exception);
        }

        public ActionResult DisplayErrorExtended(string ErrorModule, string ErrorType, string Messages, string ErrorAction, string ErrorCause, string ErrorAdvice)
        {
            var errorDTO = new ErrorDTO(ErrorModule,ErrorType,Messages, ErrorAction, ErrorCause, ErrorAdvice);
            return View("DisplayError",errorDTO);
        }
    }
}
