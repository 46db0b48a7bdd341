/*
 * Serves the field group models from FieldGroupsOfItemsService as JSON over GET, cached only in
 * the browser for one day.
 */
using System.Web.Mvc;
using AlbeRio;

namespace DaltaLor.Controllers
{
    public class FieldGroupController : Controller
    {
        private readonly FieldGroupsOfItemsService _fieldGroupsOfItemsService;

        public FieldGroupController()
        {
            _fieldGroupsOfItemsService = new FieldGroupsOfItemsService();
        }

        [HttpGet]
        [OutputCache(Duration = 24 * 60 * 60, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetFieldGroupModels()
        {
            return Json(_fieldGroupsOfItemsService.GetFieldGroupModels(), JsonRequestBehavior.AllowGet);
        }
    }
}
