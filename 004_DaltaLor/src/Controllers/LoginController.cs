/*
 * Handles sign-in, sign-out and password flows, returning views for pages and JSON for posted
 * actions. Authenticate sends the credentials to the remote "user/Validate" endpoint through
 * CommunicationChannel and also requires a matching local user. Only then does SignIn write the
 * forms-auth ticket cookie and a "CookieForReports" cookie holding the encrypted email.
 * SetNewPassword later reads that cookie to learn whose password to change, so it depends on an
 * earlier SignIn in the same browser. Logout and a successful password change both sign out,
 * abandon the session and expire that cookie.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.Configuration;
using System.Configuration;
using DaltaLor.ViewModels;
using BelneVio;
using BelneVio.Web;
using BelneVio.Security;
using ValriBex;
using AlbeRio;
using Newtonsoft.Json;
using AlveNia;
using BelneVio.Diagnostics;
using JalbeLioBackend.Utility.Models;
using JalbeLioBackend.Utility;
using System.Threading;
using System.Globalization;

namespace DaltaLor.Controllers
{
    /// <summary>
    /// RequireHttps applies to every action here, so requests that do not use HTTPS are redirected
    /// or refused by the attribute.
    /// </summary>
    [RequireHttps]
    public class LoginController : Controller
    {
        /// <summary>
        /// Sets the thread culture from the organization's default before building the empty Login
        /// model, so the rendered view uses that culture.
        /// </summary>
        public ActionResult Login()
        {
            SetCultureByApi();
            var model = new Login();
            return View(model);
        }

        /// <summary>
        /// Ends the forms-auth login and the session, then expires the reports cookie by sending a
        /// same-named cookie dated one day back, which makes the browser drop it. Returns nothing
        /// because it finishes with a redirect to the configured login URL.
        /// </summary>
        public void Logout()
        {
            FormsAuthentication.SignOut();
            Session.Abandon();

            if (Request.Cookies["CookieForReports"] != null)
            {
                HttpCookie aCookie = new HttpCookie("CookieForReports");
                aCookie.Expires = DateTime.Now.AddDays(-1d);
                Response.Cookies.Add(aCookie);
            }

            Response.Redirect(FormsAuthentication.LoginUrl);
        }

        public ActionResult ForgotPassword()
        {
            return View();
        }

        public ActionResult ChangePassword()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Authenticate(string email, string pwd, bool persist)
        {
            Logger.WriteGeneralInformation("LoginController - Authenticate", "Authenticating user {0}", new object[]{email});
            ResponseModel<AuthUserModel> result = new ResponseModel<AuthUserModel>();
            // Normalizes the email so that the remote check and the local AccessIdentifier
            // comparison below both ignore case and surrounding spaces.
            email = email.Trim().ToLower();
            Uri url = new Uri(System.Web.HttpContext.Current.Request.Url.AbsoluteUri);
            string appUrl = url.OriginalString;
            string appbaseURL = appUrl.ToLower().Split(new string[] { "/login" }, StringSplitOptions.None).FirstOrDefault();
            List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();
            param.Add(new KeyValuePair<string, string>("Email", email));
            param.Add(new KeyValuePair<string, string>("Password", pwd));
            param.Add(new KeyValuePair<string, string>("AppURL", appbaseURL));
            Logger.WriteGeneralVerbose("LoginController - Authenticate", "Requesting authentication from URL {0}", new object[] { "user/Validate" });
            // The current thread culture name is sent with the request. The result carries
            // IsSuccess and Message, and on success the AuthUserModel in Data.
            result = CommunicationChannel.GetResponse<ResponseModel<AuthUserModel>>("user/Validate", Thread.CurrentThread.CurrentCulture.Name, param);

            if (result.IsSuccess)
            {
                // Remote validation alone is not enough. The email must also equal a locally known
                // user's AccessIdentifier after trim and lowercase; otherwise the result is turned
                // into a failure with the not-registered message and no cookies are written.
                var items = new UserService().GetUserDtos();
                var checkItem = items.FirstOrDefault(x => x.AccessIdentifier.Trim().ToLower() == email);
                if (checkItem != null)
                {
                    Logger.WriteGeneralInformation("LoginController - Authenticate", "Authentication succeeded", new object[0]);
                    AuthUserModel userModel = result.Data;
                    this.SignIn(userModel, persist);
                }
                else
                {
                    result.Message = RscErrorMessages.UserNotRegisteredCloudApp;
                    result.IsSuccess = false;
                }
            }
            else
            {
                Logger.WriteGeneralInformation("LoginController - Authenticate", "Authentication failed", new object[0]);
            }

            // The same ResponseModel is returned as JSON in every branch, so the client reads
            // IsSuccess and Message to decide what to show.
            return Json(result);
        }

        [HttpPost]
        public ActionResult ResetPassword(string email)
        {
            Logger.WriteGeneralInformation("LoginController - ResetPassword", "Resetting password for user {0}", new object[] { email });
            try
            {
                Login login = new Login();
                // Returns Login.ResetPassword's boolean as JSON. Only ExceptionExtended is caught
                // and turned into an ErrorDTO; other exceptions propagate.
                bool IsResetted = login.ResetPassword(email);
                
                return Json(IsResetted);
            }
            catch (ExceptionExtended ex)
            {
                Logger.WriteExceptionCritical("LoginController - ResetPassword", ex, "Failed while resetting password of user {0}", new object[] { email });
                return Json(new ErrorDTO(ex));
            }
        }

        [HttpPost]
        public ActionResult SetNewPassword(string newPassword, bool persist)
        {
            string email = null;
            var result = new ResponseModel<bool>();
            try
            {
                // The new password must pass ValidatePassword first. Otherwise a failed
                // ResponseModel with the password-rules message is returned and the cookie is
                // never read.
                if (ValidatePassword(newPassword))
                {
                    // The user is identified by decrypting the CookieForReports value that SignIn
                    // wrote, not by a posted email, so this works only after a sign-in in the same
                    // browser.
                    HttpCookie cookieFromServer = CookieManager.GetCookie("CookieForReports");
                    email = Cryptography.Decrypt(cookieFromServer.Value);

                    Logger.WriteGeneralInformation("LoginController - SetNewPassword", "Trying to set new Password for user {0}", new object[] { email });
                    Login login = new Login();
                    result = login.SetNewPassword(email, newPassword);

                    if (result.IsSuccess)
                    {
                        Logger.WriteGeneralInformation("LoginController - SetNewPassword", "A new Password was successfully set for user {0}", new object[] { email });
                        // After a successful change the user is signed out exactly as in Logout,
                        // so the next request needs a fresh login with the new password.
                        FormsAuthentication.SignOut();
                        Session.Abandon();
                        if (Request.Cookies["CookieForReports"] != null)
                        {
                            HttpCookie aCookie = new HttpCookie("CookieForReports");
                            aCookie.Expires = DateTime.Now.AddDays(-1d);
                            Response.Cookies.Add(aCookie);
                        }
                    }
                    else
                    {
                        Logger.WriteGeneralInformation("LoginController - SetNewPassword", "An attempt to set the new Password for user {0} failed with message {1}", new object[] { email, result == null ? "no message" : result.Message });
                    }

                    return Json(result, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    Logger.WriteGeneralInformation("LoginController - SetNewPassword", "An attempt to set the new Password failed - Password is Invalid", new object[0]);
                    return Json(new ResponseModel<bool>() { IsSuccess = false, Message = RscErrorMessages.PasswordNotAbidingRules }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (ExceptionExtended ex)
            {
                // email is still null in this log entry if the failure happened before the cookie
                // was decrypted.
                Logger.WriteExceptionCritical("LoginController - SetNewPassword", ex, "Failed while changing password of user {0} with message {1}", new object[] { email, result == null ? "no message" : result.Message });
                return Json(new ErrorDTO(ex));
            }
        }

        [HttpPost]
        public ActionResult GetUserOrganizations(string email)
        {
            try
            {
                Login login = new Login();
                // Returns Login.GetUserOrganizations' result as JSON and maps ExceptionExtended to
                // an ErrorDTO.
                return Json(login.GetUserOrganizations(email));
            }
            catch (ExceptionExtended ex)
            {
                return Json(new ErrorDTO(ex));
            }
        }
        /// <summary>
        /// Accepts 6 to 20 characters inclusive with at least one letter and one digit. Other
        /// characters are allowed but count toward neither; e.g. "abc123" passes, "abcdefg" fails
        /// (no digit) and "ab1" fails (too short).
        /// </summary>
        public bool ValidatePassword(string password)
        {
            if (password == null) return false;

            // check the length
            var isLengthValid = password.Length >= 6 && password.Length <= 20;

            // check if it includes letters (at least one)
            var includesLetters = false;
            // check if it includes digits (at least one)
            var includesDigits = false;

            // Characters are scanned only when the length is valid; otherwise both flags stay
            // false and the result is false.
            if (isLengthValid)
            {
                foreach (var item in password)
                {
                    if (Char.IsLetter(item))
                        includesLetters = true;
                    else if (Char.IsDigit(item))
                        includesDigits = true;
                }
            }

            return (isLengthValid && includesLetters && includesDigits);
        }
        private void SignIn(AuthUserModel user, bool persist)
        {
            var section = (AuthenticationSection)ConfigurationManager.GetSection("system.web/authentication");

            Logger.WriteGeneralVerbose("LoginController - SignIn", "Attempting to sign-in with email {0}", new object[] { user == null ? "null user - no email" : user.Email });
            
            // Builds a version-1 ticket for the user's email, valid from now for the forms timeout
            // configured in system.web/authentication (e.g. a 30-minute timeout gives an expiry of
            // now plus 30 minutes), and persistent when persist is true.
            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, user.Email, DateTime.Now, DateTime.Now.AddMinutes(section.Forms.Timeout.TotalMinutes), persist, null);

            // Encrypt the ticket.
            var cookie = CookieManager.CreateCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(ticket), ticket.Expiration);

            Logger.WriteGeneralVerbose("LoginController - SignIn", "Attempting to add FormsAuthentication cookie with CookieDomain {0} and FormsAuthentication.FormsCookiePath {1}", new object[] { FormsAuthentication.CookieDomain, FormsAuthentication.FormsCookiePath });
            
            // The encrypted ticket cookie gets the configured forms cookie domain before it is
            // added to the response.
            cookie.Domain = FormsAuthentication.CookieDomain;
            HttpContext.Response.Cookies.Add(cookie);

            Logger.WriteGeneralVerbose("LoginController - SignIn", "Attempting to add CookieForReports cookie");
            // The reports cookie holds the encrypted email with the ticket's expiry.
            // SetNewPassword decrypts it to find the current user, and Logout and a successful
            // password change expire it.
            var cookie1 = CookieManager.CreateCookie("CookieForReports", Cryptography.Encrypt(user.Email), ticket.Expiration);
            HttpContext.Response.Cookies.Add(cookie1);

            Logger.WriteGeneralVerbose("LoginController - SignIn", "Attempting to SetAuthCookie");
            // SetAuthCookie is also called with the email, the persist flag and the forms cookie
            // path, after the two cookies above have been added.
            FormsAuthentication.SetAuthCookie(user.Email, persist, FormsAuthentication.FormsCookiePath);

            Logger.WriteGeneralVerbose("LoginController - SignIn", "SignIn finished succesfully");
        }

        /// <summary>
        /// Asks the backend for the organization's default culture, keyed by the lowercased base
        /// URL built the same way as in Authenticate. On failure the thread culture is left
        /// unchanged.
        /// </summary>
        private void SetCultureByApi()
        {
            Uri url = new Uri(System.Web.HttpContext.Current.Request.Url.AbsoluteUri);
            string appUrl = url.OriginalString;
            string appbaseURL = appUrl.ToLower().Split(new string[] { "/login" }, StringSplitOptions.None).FirstOrDefault();

            List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();
            param.Add(new KeyValuePair<string, string>("appUrl", appbaseURL));
            ResponseModel<string> appDefaultCultureInfo = CommunicationChannel.GetResponse<ResponseModel<string>>("Organization/DefaultCulture", Thread.CurrentThread.CurrentCulture.Name, param);
            if (appDefaultCultureInfo.IsSuccess)
            {
                // CreateSpecificCulture turns a neutral name into a specific one, e.g. "de" into
                // "de-DE", so it can also drive number and date formatting. Both the UI culture
                // and the formatting culture are set, for the current thread only.
                CultureInfo ci = CultureInfo.CreateSpecificCulture(appDefaultCultureInfo.Data.Trim());
                Thread.CurrentThread.CurrentUICulture = ci;
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
            }
        }
    }
}
