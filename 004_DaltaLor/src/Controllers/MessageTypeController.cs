/*
 * Serves message type names from MessageTypeService as JSON on GET, and lets the browser cache the
 * response for 86400 seconds, one day.
 */
using System.Web;
using System.Web.Mvc;
using AlbeRio;

namespace DaltaLor.Controllers
{
    public class MessageTypeController : Controller
    {
        readonly MessageTypeService _messageTypeService;
        public MessageTypeController()
        {
            _messageTypeService = new MessageTypeService();
        }

        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public ActionResult GetMessageTypeNames()
        {
            // AllowGet is needed because MVC refuses to return JSON to a GET request without it.
            return Json(_messageTypeService.GetMessageTypeNames(), JsonRequestBehavior.AllowGet);
        }
    }
}
