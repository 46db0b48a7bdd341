/*
 * Returns status lookup data as JSON over GET; each action passes its arguments to one
 * StatusService built with the controller and returns the result unchanged, and the browser may
 * cache it for a day.
 */
using System.Web.Mvc;
using System.Web.UI;
using AlbeRio;

namespace DaltaLor.Controllers
{
    public class StatusController : Controller
    {
        private readonly StatusService _statusService;
        public StatusController()
        {
            _statusService = new StatusService();
        }

        /// <summary>
        /// 86400 seconds is one day; with VaryByParam set to * the client keeps a separate copy per
        /// query string, so a new categoryID or searchText causes a fresh request.
        /// </summary>
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = OutputCacheLocation.Client)]
        [HttpGet]
        public JsonResult GetStatusNamesWithParams(long categoryID, string searchText)
        {
            return Json(_statusService.GetStatusNamesWithParams(categoryID, searchText), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = OutputCacheLocation.Client)]
        public JsonResult GetStatusNames()
        {
            return Json(_statusService.GetStatusNames(), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = OutputCacheLocation.Client)]
        public JsonResult GetStatusModels()
        {
            return Json(_statusService.GetStatusModels(), JsonRequestBehavior.AllowGet);
        }
    }
}
