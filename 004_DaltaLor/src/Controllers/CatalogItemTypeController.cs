/*
 * Returns the category type models from CatalogItemTypeService as JSON to GET requests, and the
 * browser may cache the result for 86400 seconds.
 */
using System.Web.Mvc;
using AlbeRio;


namespace DaltaLor.Controllers
{
    public class CatalogItemTypeController : Controller
    {
        private readonly CatalogItemTypeService _catalogItemTypeService;

        public CatalogItemTypeController()
        {
            _catalogItemTypeService = new CatalogItemTypeService();
        }
        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetCategoryTypeModels()
        {
            return Json(_catalogItemTypeService.GetCategoryTypeModels(), JsonRequestBehavior.AllowGet);
        }
    }
}
