/*
 * Returns user name lookups and user DTOs as JSON over GET, each action calling one UserService
 * created with the controller, with results the browser may cache for a day.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using AlbeRio;
using AlveNia;

namespace DaltaLor.Controllers
{
    public class UserController : Controller
    {
        private readonly UserService _userService;

        public UserController()
        {
            _userService = new UserService();
        }

        /// <summary>
        /// The cached copy is keyed on name, so each search text is fetched once per day per client
        /// and new users stay hidden until it expires.
        /// </summary>
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = OutputCacheLocation.Client)]
        [HttpGet]
        public JsonResult GetNamesOfUsersWithParams(string name)
        {
            var data = _userService.GetUserNamesWithParams(name);
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 86400, VaryByParam = "*", Location = OutputCacheLocation.Client)]
        [HttpGet]
        public JsonResult GetNamesOfAllUsers()
        {
            var data = _userService.GetUserNames();
              
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 86400, VaryByParam = "*", Location = OutputCacheLocation.Client)]
        [HttpGet]
        public JsonResult GetAllUsersDto()
        {
            return Json(_userService.GetUserDtos(), JsonRequestBehavior.AllowGet);
        }
    }
}
