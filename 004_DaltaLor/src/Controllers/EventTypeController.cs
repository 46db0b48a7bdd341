/*
 * Serves event type data as JSON to browser scripts over GET, passing each request to an
 * EventTypeService the controller creates itself. Both actions let the client cache the response.
 */
using System.Web.Mvc;
using System.Web.UI;
using AlbeRio;
using CyleFen;

namespace DaltaLor.Controllers
{
    public class EventTypeController : Controller
    {
        private readonly EventTypeService _eventTypeService;

        public EventTypeController()
        {
            _eventTypeService = new EventTypeService();
        }

        /// <summary>
        /// 86400 seconds is one day; VaryByParam "*" caches a separate result for each searchText
        /// value.
        /// </summary>
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = OutputCacheLocation.Client)]
        [HttpGet]
        public JsonResult GetEventTypesNames(string searchText)
        {
            var jsonCompanies = _eventTypeService.GetEventTypesNames(searchText);

            return Json(jsonCompanies, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = OutputCacheLocation.Client)]
        public JsonResult GetEventTypesModels()
        {
            var eventTypes = _eventTypeService.GetEventTypesModels();

            return Json(eventTypes, JsonRequestBehavior.AllowGet);
        }
    }
}
