/*
 * Exposes role lookups from RoleService as JSON GET endpoints. Each action is cached by the
 * browser for 86400 seconds (24 hours). Because VaryByParam is "*", each distinct set of
 * parameters gets its own cached copy.
 */
using System.Web;
using System.Web.Mvc;
using DaltaLor.ViewModels;
using AlbeRio;
using AlveNia;
using BelneVio;
using ValriBex;

namespace DaltaLor.Controllers
{
    public class RoleController : Controller
    {
        readonly RoleService _roleService;
        public RoleController()
        {
            _roleService = new RoleService();
        }
        
        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetRoleNames(string searchText)
        {
            return Json(_roleService.GetRoleNames(searchText), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetRoleNamesWithLimitedParam(bool isLimited, string searchText)
        {
            // isLimited is passed to the RoleService overload along with the search text, so the
            // same text with a different flag is a separate cache entry.
            return Json(_roleService.GetRoleNames(isLimited, searchText), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetRoleModels()
        {
            return Json(_roleService.GetRoleModels(), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetRoleDto(long ID)
        {
            // Looks up role DTOs for the given ID. A repeated request for the same ID is answered
            // from the browser cache for a day.
            return Json(_roleService.GetRoleDTOs(ID), JsonRequestBehavior.AllowGet);
        }
    }
}
