/*
 * Serves the advanced contract search screen as partial views and keeps its search state in the
 * session between requests. Index checks the license, builds a fresh ContractSearchResults for the
 * requested or first category, and stores both it and a separate list of its field groups in the
 * session. FieldGroup then reuses that session state, cutting the results down to a single group.
 * Both actions put service time values and catalog cache keys in ViewBag for the views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AlbeRio;
using AlbeRio.Service;
using TopContractsBLBase;
using BelneVio;
using AlveNia.SystemTables;
using DaltaLor.ViewModels;

namespace DaltaLor.Controllers
{
    public class AdvanceSearchController : Controller
    {
        /// <summary>
        /// Full field group list for the current search, kept in the session under its own key.
        /// When nothing is stored, the first read builds a ContractSearchResults with an empty
        /// string and caches its groups, so a read before Index gets those groups rather than a
        /// category's.
        /// </summary>
        private List<FieldGroup> searchResultFieldGroups
        {
            get
            {
                List<FieldGroup> _FieldGroups = (List<FieldGroup>)ControllerContext.RequestContext.HttpContext.Session["SearchResultFieldGroups"];
                if (_FieldGroups == null)
                {
                    _FieldGroups = (new ContractSearchResults(ControllerContext.RequestContext.HttpContext, "")).FieldGroups.ToList();
                    ControllerContext.RequestContext.HttpContext.Session["SearchResultFieldGroups"] = _FieldGroups;
                }
                return _FieldGroups;
            }
            set
            {
                ControllerContext.RequestContext.HttpContext.Session["SearchResultFieldGroups"] = value;
            }
        }
        /// <summary>
        /// Search results shared across requests through the session. Like the field group list, a
        /// missing entry is filled with results built from an empty string, so this getter never
        /// returns null.
        /// </summary>
        ContractSearchResults searchResults
        {
            get
            {

                ContractSearchResults _SearchResults = (ContractSearchResults)ControllerContext.RequestContext.HttpContext.Session["SearchResults"];
                if (_SearchResults == null)
                {
                    _SearchResults = new ContractSearchResults(ControllerContext.RequestContext.HttpContext, "");
                    ControllerContext.RequestContext.HttpContext.Session["SearchResults"] = _SearchResults;
                }
                return _SearchResults;
            }
            set
            {
                ControllerContext.RequestContext.HttpContext.Session["SearchResults"] = value;
            }
        }
        /// <summary>
        /// Cached in the browser for 86400 seconds (one day), with one entry per distinct set of
        /// query parameters, so a repeat request with the same categoryID and filterGroups can be
        /// answered without reaching the server or resetting the session.
        /// </summary>
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public ActionResult Index(long? categoryID, bool filterGroups = true)
        {
            InfoPipe pipe = (InfoPipe)Session["InfoPipe"];

            // Without the advanced search module in the license, the user is redirected to the
            // error page before any session state changes.
            if (!pipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.AdvancedSearch))
            {
                return RedirectToAction("DisplayError", "Error", new ErrorDTO(new ExceptionDataContractReadLicenseExpired()));
            }

            CategoryService _categoryService = new CategoryService();

            // When no categoryID is given, this falls back to the key of the first entry that
            // GetCategoryNames returns.
            categoryID = categoryID ?? _categoryService.GetCategoryNames().FirstOrDefault().Key;

            Search _Search = new Search();

            searchResults = new ContractSearchResults(ControllerContext.RequestContext.HttpContext, _Search, categoryID.Value);
            if (searchResults != null)
            {
                // Keeps a separate list of the groups because FieldGroup later overwrites
                // searchResults.FieldGroups with a single group.
                searchResultFieldGroups = searchResults.FieldGroups.ToList();
            }
            ViewBag.CategoryID = categoryID;

            ViewData["GroupsFiltered"] = filterGroups;


            UserService _UserService = new UserService();
            ViewBag.UserCacheKeyTime = _UserService.GetLastTime();
            ItemTypeService _ItemTypeService = new ItemTypeService();

            ViewBag.ItemTypesCacheKeyTime = _ItemTypeService.GetLastTime(pipe.User.DefaultCultureIdentifier);
            StatusService _StatusService = new StatusService();
            ViewBag.StatusesCacheKeyTime = _StatusService.GetLastTime(pipe.User.DefaultCultureIdentifier);
            var contractService = new ContractService();
            ViewBag.ContractsCacheKeyTime = contractService.GetLastTime();
            var catalogService = new CatalogService();
            ViewBag.ListCatalogCacheKey = catalogService.GetAllCatalogWithCacheKey();
            var listTypeFieldService = new ListTypeFieldService();
            ViewBag.ListTypeFieldListCatalogCacheKey = listTypeFieldService.GetAllListTypeFieldWithCacheKey();
            return PartialView(searchResults);

        }

        public ActionResult MainPanel (long categoryID)
        {
            return PartialView(categoryID);
        }
        public ActionResult SubPanel()
        {
            return PartialView();
        }

        public ActionResult SaveSearch()
        {
            return PartialView();
        }

        public ActionResult Init(ContractSearchResults model)
        {
            return PartialView(model);
        }
        /// <summary>
        /// Cached per parameter set in the browser for a day, like Index.
        /// </summary>
        [OutputCache(Duration = 86400, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public ActionResult FieldGroup(long? categoryID, Int64 ID, List<string> keys, List<string> values)
        {
            List<KeyValuePair<string, string>> listValuesKeyValPair = new List<KeyValuePair<string, string>>();
            if (keys != null)
            {
                // keys and values are paired by position, so values must hold at least as many
                // entries as keys. With null keys the list stays empty.
                for (int i = 0; i < keys.Count; i++)
                {
                    listValuesKeyValPair.Add(new KeyValuePair<string, string>(keys[i], values[i]));
                }
            }
            ViewBag.listValuesKeyValPair = listValuesKeyValPair;
            InfoPipe pipe = (InfoPipe)Session["InfoPipe"];

            Search _Search = new Search();
            CategoryService _categoryService = new CategoryService();

            categoryID = categoryID ?? _categoryService.GetCategoryNames().FirstOrDefault().Key;

            // Narrows the session results to the group with this ID. It always filters from the
            // full stored list, so groups dropped by an earlier call come back. An unknown ID
            // leaves the results with no groups.
            searchResults.FieldGroups = searchResultFieldGroups.Where(x =>
                                                                         x.ID == ID).ToList();

            UserService _UserService = new UserService();
            ViewBag.UserCacheKeyTime = _UserService.GetLastTime();
            CurrencyService _CurrencyService = new CurrencyService();
            ViewBag.CurrencyCacheKeyTime = _CurrencyService.GetLastTime(pipe.User.DefaultCultureIdentifier);

            EventTypeService _EventTypeService = new EventTypeService();
            ViewBag.EventTypesCacheKeyTime = _EventTypeService.GetLastTime(pipe.User.DefaultCultureIdentifier);
            var catalogService = new CatalogService();

            ViewBag.ListCatalogCacheKey = catalogService.GetAllCatalogWithCacheKey();
            var listTypeFieldService = new ListTypeFieldService();

            ViewBag.ListTypeFieldListCatalogCacheKey = listTypeFieldService.GetAllListTypeFieldWithCacheKey();
            return PartialView(searchResults);
        }

    }


}
