/*
 * Serves currency data as JSON to browser scripts over GET, passing each request to a
 * CurrencyService the controller creates itself. Both actions let the client cache the response.
 */
using System.Web.Mvc;
using System.Web.UI;
using AlbeRio;
using CyleFen;

namespace DaltaLor.Controllers
{
    public class CurrencyController : Controller
    {
        private readonly CurrencyService _currencyService;

        public CurrencyController()
        {
            _currencyService = new CurrencyService();
        }

        /// <summary>
        /// 86400 seconds is one day; VaryByParam "*" gives each distinct searchText its own cached
        /// copy.
        /// </summary>
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = OutputCacheLocation.Client)]
        [HttpGet]
        public JsonResult GetCurrencyNames(string searchText)
        {
            var jsonCompanies = _currencyService.GetCurrencyNames(searchText);

            return Json(jsonCompanies, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = OutputCacheLocation.Client)]
        public JsonResult GetCurrencyModels()
        {
            var currencies = _currencyService.GetCurrencyModels();

            return Json(currencies, JsonRequestBehavior.AllowGet);
        }
    }
}
