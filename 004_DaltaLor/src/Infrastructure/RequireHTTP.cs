/*
 * Redirects any action marked with this filter from HTTPS to HTTP.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace DaltaLor.Infrastructure
{
    public class RequireHTTP : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {

            if (filterContext != null)
            {
                HttpRequestBase request = filterContext.HttpContext.Request;
                HttpResponseBase response = filterContext.HttpContext.Response;

                if (request.IsSecureConnection && request.Url != null)
                {
                    var primaryURL = request.Url.ToString().Replace("https:", "http:");
                    response.Redirect(primaryURL);
                }
                base.OnActionExecuting(filterContext);
            }
        }

    }
}
