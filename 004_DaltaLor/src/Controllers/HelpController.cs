/*
 * Renders the help page's default Index view without a model.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace DaltaLor.Controllers
{
    public class HelpController : Controller
    {
        // GET: /Help/
        public ActionResult Index()
        {
            return View();
        }
    }
}
