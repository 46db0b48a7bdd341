/*
 * Redirects incoming requests that carry a record type name and an id to app pages. Only typename
 * "account" with both values present goes to Search/SearchAdvanced; everything else goes to
 * Dashboard/Normal.
 */
using System;
using System.Web;
using System.Web.Mvc;
using AlbeRio;
using BelneVio;
using AlveNia;
using ValriBex;
using System.Web.Security;
using System.Web.Configuration;
using System.Security.Principal;
using DaltaLor.ViewModels;

namespace DaltaLor.Controllers
{
    public class MSDynamics4Controller : Controller
    {
        public ActionResult MapRequest(string typename = null, string id = null)
        {
            if (typename == null || id == null)
            {
                return Redirect(Url.Action("Normal", "Dashboard"));
            }
            // The match is case-sensitive, so "Account" also goes to the dashboard.
            switch (typename)
            {
                case "account":
                    return Redirect(Url.Action("SearchAdvanced", "Search"));
                default:
                    return Redirect(Url.Action("Normal", "Dashboard"));
            }


        }
    }
}
