/*
 * Sends GET requests to a backend service and returns the reply either as a raw string or as an
 * object deserialized from JSON. The base address comes from the CloudAppBackEndServiceBaseUrl app
 * setting. The string overloads add an ApiKey pair to the caller's list, encode the list as a
 * query string and download with a UTF-8 WebClient. The generic overloads call them and
 * deserialize the text with Json.NET. The public constants are relative endpoint paths that
 * callers pass as url.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace JalbeLioBackend.Utility
{
    public class CommunicationChannel
    {
        /// <summary>
        /// Query-string key under which every request sends its key value.
        /// </summary>
        private const string _ApiKey = "ApiKey";
        private const string _OrgID = "OrgID";
        public const string User_Validate = "user/Validate";
        public const string Set_New_Password = "user/SetNewPassword";
        public const string Reset_Password = "user/ResetPassword";
        public const string User_Register = "Organization/RegisterTopContractsCloud";
        public const string Get_User_Register = "Organization/GetConfirmRegisterTopContractsCloud";
        public const string Confirm_User_Register = "Organization/ConfirmRegisterTopContractsCloud";
        public const string Add_User_AuthDB = "AuthUser/AddUserEntryInAuthDB";
        public const string Get_User_Organizations = "OrganizationUser/GetUserOrganizations";
        public const string Remove_User_EntryAuthDB = "AuthUser/RemoveUserEntryFromAuthDB";
        public const string Update_User_EntryAuthDB = "AuthUser/UpdateUserInfoInAuthDB";
        public const string Get_Listed_Organization = "Organization/GetListedOrganization";
        public const string Get_Organization_DefaultCulture = "Organization/DefaultCulture";
        public const string ReSend_RegisterConfirmation_Email = "Organization/ReSendRegisterConfirmationEmail";
        public const string Reset_Password_OrganizationUser = "OrganizationUser/ResetOrganizationUserPassword";

        /// <summary>
        /// Builds the URL by plain concatenation as base + cultureCode + "/" + url, for example
        /// base + "en/user/Validate". The base setting therefore has to end with its own separator.
        /// </summary>
        public static string GetResponse(string url, string cultureCode, List<KeyValuePair<string, string>> listQueryString)
        {
            // The caller's list is changed in place, so a list reused for two calls carries the
            // ApiKey pair twice. A null list throws here.
            listQueryString.Add(new KeyValuePair<string, string>(_ApiKey, "123"));
            var requestUrl = ConfigurationManager.AppSettings["CloudAppBackEndServiceBaseUrl"] + cultureCode + "/" + url;
            requestUrl += "?" + BuildQueryString(listQueryString);
            using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                // DownloadString throws a WebException when the network fails or the status is not
                // a success, and nothing here catches it, so the caller receives it.
                var strResponse = client.DownloadString(requestUrl);
                return strResponse;
            }
        }

        /// <summary>
        /// Same as the culture overload, except that url follows the base setting directly with no
        /// culture segment.
        /// </summary>
        public static string GetResponse(string url, List<KeyValuePair<string, string>> listQueryString)
        {
            listQueryString.Add(new KeyValuePair<string, string>(_ApiKey, "123"));
            var requestUrl = ConfigurationManager.AppSettings["CloudAppBackEndServiceBaseUrl"]  + url;
            requestUrl += "?" + BuildQueryString(listQueryString);
            using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                var strResponse = client.DownloadString(requestUrl);
                return strResponse;
            }
        }

        public static T GetResponse<T>(string url, string cultureCode, List<KeyValuePair<string, string>> listQueryString)
        {
            var response = GetResponse(url, cultureCode, listQueryString);
            // The response body must be JSON that matches T, or Json.NET throws while
            // deserializing.
            return JsonConvert.DeserializeObject<T>(response);
        }

        public static T GetResponse<T>(string url, List<KeyValuePair<string, string>> listQueryString)
        {
            var response = GetResponse(url, listQueryString);
            return JsonConvert.DeserializeObject<T>(response);
        }

        /// <summary>
        /// Escapes each key and value with Uri.EscapeDataString and treats null as empty. For
        /// example [("q","a b"),("k",null)] becomes "q=a%20b&amp;k=".
        /// </summary>
        private static string BuildQueryString(List<KeyValuePair<string, string>> listQueryString)
        {
            return string.Join("&", listQueryString.Select(x =>
                Uri.EscapeDataString(x.Key ?? string.Empty) + "=" + Uri.EscapeDataString(x.Value ?? string.Empty)));
        }
    }
}
