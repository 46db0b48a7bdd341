/*
 * Serves catalog lookups as JSON over GET, all through one CatalogService created with the
 * controller. AllCacheKey pairs each catalog ID from GetAllCatalog with the string GetLastTime
 * returns for it, in the service's order.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using AlbeRio;

namespace DaltaLor.Controllers
{
    public class CatalogController : Controller
    {
        private readonly CatalogService _catalogService;

        public CatalogController()
        {
            _catalogService = new CatalogService();
        }

        /// <summary>
        /// Cached only in the browser, for 24*60*60 = 86400 seconds (one day); VaryByParam "*"
        /// keeps a separate copy for each ID and searchText pair.
        /// </summary>
        [HttpGet]
        [OutputCache(Duration = 24 * 60 * 60, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult SelectorFieldList(long ID, string searchText)
        {
            return Json(_catalogService.GetSelectorFieldList(ID, searchText, false), JsonRequestBehavior.AllowGet);
        }
        public JsonResult AllCacheKey()
        {
            List<KeyValuePair<long, string>> catalogAndTimeList = new List<KeyValuePair<long, string>>();

            List<long> catalogIDList = _catalogService.GetAllCatalog();

            foreach (var catalogID in catalogIDList)
            {
                catalogAndTimeList.Add(new KeyValuePair<long, string>(catalogID, _catalogService.GetLastTime(catalogID)));
            }

            return Json(catalogAndTimeList, JsonRequestBehavior.AllowGet);
        }
    }
}
