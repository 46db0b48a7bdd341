/*
 * Serves item type and category names and models as JSON over GET, all through one ItemTypeService
 * created with the controller. Each action is cached only in the browser for one day.
 */
using System.Web.Mvc;
using AlbeRio;

namespace DaltaLor.Controllers
{
    public class ItemTypeController : Controller
    {
        private readonly ItemTypeService _itemTypeService;

        public ItemTypeController()
        {
            _itemTypeService = new ItemTypeService();
        }

        /// <summary>
        /// 86400 seconds is the same one day the other actions write as 24*60*60; each categoryID
        /// and searchText pair gets its own cached copy.
        /// </summary>
        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetItemTypeAndCategoryNamesWithParams(long categoryID, string searchText)
        {
            return Json(_itemTypeService.GetItemTypeAndCategoryNamesWithParams(categoryID, searchText), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [OutputCache(Duration = 24 * 60 * 60, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetItemTypeAndCategoryNames()
        {
            return Json(_itemTypeService.GetItemTypeAndCategoryNames(), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [OutputCache(Duration = 24 * 60 * 60, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetItemTypeAndCategoryModels()
        {
            return Json(_itemTypeService.GetItemTypeAndCategoryModels(), JsonRequestBehavior.AllowGet);
        }
    }
}
