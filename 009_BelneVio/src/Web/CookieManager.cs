/*
 * Builds or fetches HTTP cookies for the current request through HttpContext.Current. The shorter
 * CreateCookie overloads pass an expiry 30 minutes from now to the full overload. That overload
 * reuses a cookie already in the response, else the request's cookie, else a new one. GetCookie
 * reads only the request's cookies.
 */
using System;
using System.Web;

namespace BelneVio.Web
{
    public static class CookieManager
    {
        #region Methods
        #region CreateCookie
        public static HttpCookie CreateCookie(String name)
        {
            return CreateCookie(name, null, DateTime.Now.AddMinutes(30));
        }

        public static HttpCookie CreateCookie(String name, String value)
        {
            return CreateCookie(name, value, DateTime.Now.AddMinutes(30));
        }

        public static HttpCookie CreateCookie(String name, String value, DateTime expires)
        {
            HttpContext context = HttpContext.Current;
            HttpCookie cookie = null;

            // A response cookie is reused only when its value is not empty and its expiry has been
            // set. Otherwise the request copy, or a new cookie, is used.
            if (Array.IndexOf(context.Response.Cookies.AllKeys, name) >= 0 &&
                 context.Response.Cookies[name].Value != string.Empty &&
                 context.Response.Cookies[name].Expires != DateTime.MinValue)
            {
                cookie = context.Response.Cookies[name];
            }
            else if (context.Request.Cookies[name] != null)
            {
                cookie = context.Request.Cookies[name];
            }
            else
            {
                cookie = new HttpCookie(name);
            }

            cookie.Expires = expires;

            // A null or empty value leaves any existing value in place, so CreateCookie(name) only
            // refreshes the expiry.
            if (!string.IsNullOrEmpty(value))
            {
                cookie.Value = value;
            }

            return cookie;
        }
        #endregion

        #region GetCookie
        public static HttpCookie GetCookie(String name)
        {
            HttpContext context = HttpContext.Current;
            return context.Request.Cookies[name];
        }
        #endregion
        #endregion
    }
}
