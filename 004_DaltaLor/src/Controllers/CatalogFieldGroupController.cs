/*
 * Returns the catalog field group models from FieldGroupsOfCatalogsService as JSON to GET
 * requests, and the browser may cache each response for one day.
 */
using System.Web.Mvc;
using AlbeRio;

namespace DaltaLor.Controllers
{
    public class CatalogFieldGroupController: Controller
    {
        private readonly FieldGroupsOfCatalogsService _fieldGroupsOfCatalogsService;

        public CatalogFieldGroupController()
        {
            _fieldGroupsOfCatalogsService = new FieldGroupsOfCatalogsService();
        }
        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetCatalogFieldGroupModels()
        {
            return Json(_fieldGroupsOfCatalogsService.GetCatalogFieldGroupModels(), JsonRequestBehavior.AllowGet);
        }

    }
}
