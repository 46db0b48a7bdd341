using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using DaltaLor.Controllers;
using System.Web.UI;
using AlveNia;
using AlveNia.SystemTables;
using BelneVio.Diagnostics;
using DaltaLor.ViewModels;
using BelneVio;
using AlbeRio;

namespace DaltaLor
{
    public class MvcApplication : System.Web.HttpApplication
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            // HandleErrorAttribute renders the Error view for exceptions thrown inside actions
            // when custom errors are on. Exceptions it does not handle reach Application_Error.
            filters.Add(new HandleErrorAttribute());
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            // Keeps handler requests (*.axd) out of MVC routing. It must be registered before the
            // catch-all route below.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // MapRoute takes the following parameters, in order:
            // (1) Route name
            // (2) URL with parameters
            // (3) Parameter defaults
            routes.MapRoute(
                "SwitchIsAllowed", // Route name
                "{controller}/{action}/{id}", // URL with parameters
                new { controller = "Dashboard", action = "Normal", id = UrlParameter.Optional } // Parameter defaults
            );
        }

        protected void Application_Start()
        {
            // Areas are registered before the global routes so that area routes are tried first.
            AreaRegistration.RegisterAllAreas();

            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
            //Locate controllers when controller namespace is within root namespace
            ControllerBuilder.Current.DefaultNamespaces.Add("DaltaLor.Controllers");

            //set cache version on app start
            CacheService cs = new CacheService();
            // The start time in ticks acts as a cache version, and every application restart
            // produces a new value.
            cs.LastAppRestarted = System.DateTime.Now.Ticks.ToString();

        }

        protected void Application_Error(object sender, EventArgs e)
        {
            //the error may have already been extended (in Bl-layer), so just grab it
            //if it's not extended try to get the module from the url
            //if it's from the todo area say it was caught by Todo controller

            Exception lastError = Server.GetLastError();
            // This stays null when the error is not extended and there is no HttpContext, and
            // ErrorDTO then receives null.
            ExceptionExtended lastErrorExt = null;

            //may have already been converted to extended
            if (lastError is ExceptionExtended)
                lastErrorExt = lastError as ExceptionExtended;

            //try to determine module from url
            else if (HttpContext.Current != null)
            {
                string urlString = null;
                // Reading the request URL can throw outside a normal request, and that case is
                // treated the same as having no URL.
                try { urlString = HttpContext.Current.Request.Url.AbsoluteUri; }
                catch { }
                if (urlString == null)
                   lastErrorExt = new ExceptionUnknownUnknown(lastError);
                else {
                    // getAppModuleFromUrl only returns the names tested below, so each branch
                    // assigns lastErrorExt. Dashboard is reported as unknown.
                    string module = getAppModuleFromUrl(urlString);
                    if (module == "Unknown" || module == "Dashboard")
                        lastErrorExt = new ExceptionUnknownUnknown(lastError);
                    if (module == "Todo")
                        lastErrorExt = new ExceptionUnknownTodos(lastError);
                    if (module == "Admin")
                        lastErrorExt = new ExceptionUnknownAdmin(lastError);
                    if (module == "Search")
                        lastErrorExt = new ExceptionUnknownSearch(lastError);
                    if (module == "Contract")
                        lastErrorExt = new ExceptionUnknownContract(lastError);
                    if (module == "Login")
                        lastErrorExt = new ExceptionUnknownLogin(lastError);
                    if (module == "Reporting")
                        lastErrorExt = new ExceptionUnknownReporting(lastError);
                }
            }

            // Clearing the error stops ASP.NET from rendering its own error page in addition to
            // this one.
            Server.ClearError();

            RouteData routeData = new RouteData();
            routeData.Values.Add("controller", "Error");
            routeData.Values.Add("action", "DisplayError");
            routeData.Values.Add("exception", new ErrorDTO(lastErrorExt));
            IController errmController = new DaltaLor.Controllers.ErrorController();
            // ErrorController runs in place rather than through a redirect, so the exception
            // travels in route data and the requested URL is kept.
            errmController.Execute(new RequestContext(new HttpContextWrapper(Context), routeData));
            // Ends the response so that nothing else is written after the error page.
            Response.End();
        }

        /// <summary>
        /// Uses the URL to determine which module the exception came from, if possible.  
        /// Used for determining the module for exceptions which are not extended
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private string getAppModuleFromUrl(string url)
        {
            // The first match wins, and the test is a case-sensitive substring anywhere in the
            // full URI, query string included. For example, a URL containing both /Admin/ and
            // /Contract/ maps to Admin.
            if (url.Contains("/Actions/"))
                return "Todo";
            if (url.Contains("/Admin/"))
                return "Admin";
            if (url.Contains("/AdvanceSearch/"))
                return "Search";
            if (url.Contains("/Contract/"))
                return "Contract";
            if (url.Contains("/Dashboard/"))
                return "Dashboard";
            if (url.Contains("/DismissAlert/"))
                return "Todo";
            if (url.Contains("/ExcelReport/"))
                return "Reporting";
            if (url.Contains("/ExcelImport/"))
                return "Admin";
            // ItemRelation URLs are reported under the Login module.
            if (url.Contains("/ItemRelation/"))
                return "Login";
            if (url.Contains("/Login/"))
                return "Login";
            if (url.Contains("/ProcessReport/"))
                return "Reporting";
            if (url.Contains("/Search/"))
                return "Search";
            if (url.Contains("/Todo/"))
                return "Todo";
            return "Unknown";
        }




    }
}
