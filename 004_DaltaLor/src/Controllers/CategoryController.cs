/*
 * Returns the category names from CategoryService as JSON. Unlike the catalog endpoints it has no
 * HttpGet or OutputCache attribute, so it answers any verb and sets no output caching.
 */
using System.Web.Mvc;
using DaltaLor.ViewModels;
using AlbeRio;
using AlbeRio.Service;
using TopContractsBLBase;
using BelneVio;
using AlveNia.SystemTables;
using CyleFen;

namespace DaltaLor.Controllers
{
    public class CategoryController : Controller
    {
        private readonly CategoryService _categoryService;

        public CategoryController()
        {
            _categoryService = new CategoryService();
        }
        public JsonResult GetCategoryNames()
        {
            return Json(_categoryService.GetCategoryNames(), JsonRequestBehavior.AllowGet);
        }
    }
}
