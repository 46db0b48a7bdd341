/*
 * Wraps account operations that go to the backend through CommunicationChannel: password reset,
 * setting a new password and listing the user's organizations. Each one sends the email, and any
 * other values, as key/value parameters to a relative route and reads the result from a
 * ResponseModel. The static helpers build the session's InfoPipe for the current HTTP request. One
 * of them first places an encrypted timestamp and the signed-in user's name into CallContext.
 * IsWebHosted, which reads the app settings, supplies the hosting flag to the InfoPipe
 * constructor.
 */
namespace DaltaLor.ViewModels
{
    using JalbeLioBackend.Utility;
    using JalbeLioBackend.Utility.Models;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using System.Web;
    using TopContractsBLBase;
    using BelneVio;
    using BelneVio.Diagnostics;
    using BelneVio.Security;
    using ObreVia;

    public class Login
    {
        public Login()
        {
        }

        /// <summary>
        /// Stores the current local time, formatted and then encrypted with Cryptography.Encrypt,
        /// together with the given identifier under two fixed CallContext keys.
        /// </summary>
        private static void impersonatedAccessIdentifier(string AccessIdentifier)
        {
            string dateTime = DateTime.Now.ToString("yyyyssddmmMMHH");
            string encryptedDate = Cryptography.Encrypt(dateTime);
            // Both values are kept on the request's own thread, so concurrent requests do not see
            // each other's.
            CallContext.SetData("98F4B44F-1365-4B56-9B03-DFC0616FF429", encryptedDate);
            CallContext.SetData("3852FBB8-30F8-46BA-8C50-629066B92BD2", AccessIdentifier);
        }
        /// <summary>
        /// Returns true only when the backend succeeds and returns a non-empty reset code. The
        /// email is sent under exactly that condition, so true means an email was attempted. A
        /// failed call or an empty code returns false and sends nothing.
        /// </summary>
        public bool ResetPassword(string email)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("email", email));

            Logger.WriteGeneralVerbose("Login - Authenticate", "Requesting authentication from URL {0}", "user/ResetPassword");
            var response = CommunicationChannel.GetResponse<ResponseModel<string>>("user/ResetPassword", parameters);

            if (response.IsSuccess)
            {
                var resetPassswordCode = response.Data;

                if (!string.IsNullOrEmpty(resetPassswordCode))
                {
                    Alerter alerter = new Alerter();
                    alerter.SendResetPasswordEmail(email, resetPassswordCode);
                }

                return (!string.IsNullOrEmpty(resetPassswordCode));
            }

            return false;
        }

        /// <summary>
        /// Passes the backend's response back unchanged, so the caller must check IsSuccess and
        /// Data itself.
        /// </summary>
        public ResponseModel<bool> SetNewPassword(string email, string newPassword)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("email", email));
            parameters.Add(new KeyValuePair<string, string>("newPassword", newPassword));

            Logger.WriteGeneralVerbose("Login - Authenticate", "Requesting authentication from URL {0}", "user/SetNewPassword");
            ResponseModel<bool> response = CommunicationChannel.GetResponse<ResponseModel<bool>>("user/SetNewPassword", parameters);

            return response;
        }

        /// <summary>
        /// This method gets user's assotiated organizations with the user
        /// </summary>
        public List<string> GetUserOrganizations(string email)
        {
            // A failed call returns null rather than an empty list, so callers have to tell the
            // two apart.
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            parameters.Add(new KeyValuePair<string, string>("email", email));

            Logger.WriteGeneralVerbose("Login - Authenticate", "Requesting authentication from URL {0}", "OrganizationUser/GetUserOrganizations");
            ResponseModel<List<string>> response = CommunicationChannel.GetResponse<ResponseModel<List<string>>>("OrganizationUser/GetUserOrganizations", parameters);

            if (response.IsSuccess)
            {
                return response.Data;
            }
            return null;
        }

        /// <summary>
        /// Replaces any existing "InfoPipe" entry in the session. This needs a live request with
        /// session state, because HttpContext.Current is null outside a request.
        /// </summary>
        public static void InitInfoPipe()
        {  
            HttpContext.Current.Session["InfoPipe"] = new TopContractsBLBase.InfoPipe(HttpContext.Current, Login.IsWebHosted());
        }

        public static void InitInfoPipeWithImpersonation()
        {
            // The name comes from the authenticated identity of the current request.
            string Username = HttpContext.Current.User.Identity.Name;
            // The impersonation values must be set before InfoPipe is built so its constructor
            // can pick them up.
            impersonatedAccessIdentifier(Username);
            HttpContext.Current.Session["InfoPipe"] = new TopContractsBLBase.InfoPipe(HttpContext.Current, Login.IsWebHosted());
        }

        /// <summary>
        /// True only when the "CloudAppBackEndServiceBaseUrl" key exists and its value is not
        /// blank. For example, a missing key gives false, a value of "  " gives false, and any URL
        /// gives true.
        /// </summary>
        public static bool IsWebHosted()
        {
            return ConfigurationManager.AppSettings.AllKeys.Any(x => (x == "CloudAppBackEndServiceBaseUrl") && (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["CloudAppBackEndServiceBaseUrl"])));
        }
    }
}
