/*
 * Serves the value list of one field as JSON over GET, filtered by search text and cached in the
 * browser for one day.
 */
using System.Web.Mvc;
using AlbeRio;
using TopContractsBLBase;

namespace DaltaLor.Controllers
{
    public class ListTypeFieldController : Controller
    {
        private readonly ListTypeFieldService _listTypeFieldService;

        public ListTypeFieldController()
        {
            _listTypeFieldService = new ListTypeFieldService();
        }

        [HttpGet]
        [OutputCache(Duration = 24 * 60 * 60, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult ListTypeFieldList(long FieldID, string searchText)
        {
            // Each FieldID and searchText pair is cached separately, since VaryByParam is "*".
            return Json(_listTypeFieldService.GetFieldValueList(FieldID, searchText, false), JsonRequestBehavior.AllowGet);
        }
    }
}
