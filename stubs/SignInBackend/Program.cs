// Stand-in for the cloud sign-in backend that JalbeLioBackend.Utility.CommunicationChannel calls
// (it can't be had): a small HTTP server on 127.0.0.1 answering those calls for the users of a
// file, one a line, tab-separated: e-mail, password, organization id, organization name, user name,
// "temp" when the password must be changed. Password changes and resets are written back to it.
// usage: mono SignInBackend.exe USERS_FILE [PORT=5080] [CULTURE=en-US] [APP_URL=http://127.0.0.1]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using JalbeLioBackend.Utility.Models;
using Newtonsoft.Json;

namespace SignInBackend
{
    public class Program
    {
        private const int Email = 0, Password = 1, OrganizationId = 2, OrganizationName = 3, UserName = 4, Temp = 5;

        private static string usersFile;
        private static string culture;
        private static string appUrl;

        public static void Main(string[] args)
        {
            usersFile = args[0];
            int port = args.Length > 1 ? int.Parse(args[1]) : 5080;
            culture = args.Length > 2 ? args[2] : "en-US";
            appUrl = args.Length > 3 ? args[3] : "http://127.0.0.1";

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Sign-in stand-in on http://127.0.0.1:{0}/ for the users of {1}", port, usersFile);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string reply;
                try
                {
                    reply = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString);
                }
                catch (Exception ex)
                {
                    reply = null;
                    Console.WriteLine(ex);
                }
                context.Response.StatusCode = reply == null ? 404 : 200;
                context.Response.ContentType = "application/json; charset=utf-8";
                byte[] body = Encoding.UTF8.GetBytes(reply ?? "");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// The path is [culture/]controller/action, as CommunicationChannel builds it; null for an unknown one.
        /// </summary>
        public static string Answer(string path, NameValueCollection query)
        {
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string call = string.Join("/", parts.Skip(Math.Max(0, parts.Length - 2))).ToLowerInvariant();
            List<string[]> users = ReadUsers();
            List<string[]> ofEmail = users.Where(u => u.Length > Email && string.Equals(u[Email], query["email"] ?? query["Email"], StringComparison.OrdinalIgnoreCase)).ToList();
            Console.WriteLine("{0} {1}", call, query["email"] ?? query["Email"] ?? query["accessIdentifier"] ?? query["currentEmail"]);

            switch (call)
            {
                case "user/validate":
                    string[] user = ofEmail.FirstOrDefault(u => u[Password] == query["Password"]);
                    if (user == null)
                        return Reply(false, "Wrong e-mail or password", (AuthUserModel)null);
                    return Reply(true, null, new AuthUserModel
                    {
                        UserId = users.IndexOf(user) + 1,
                        Email = user[Email],
                        UserName = Field(user, UserName),
                        IsTempPassword = Field(user, Temp) == "temp"
                    });

                case "user/setnewpassword":
                    return Reply(SetPassword(users, ofEmail, query["newPassword"], false), null, ofEmail.Count > 0);

                case "user/resetpassword":
                    if (ofEmail.Count == 0)
                        return Reply(false, "Unknown e-mail", (string)null);
                    string newPassword = NewPassword();
                    SetPassword(users, ofEmail, newPassword, true);
                    return Reply(true, null, newPassword);

                case "organizationuser/resetorganizationuserpassword":
                    List<string[]> inOrganization = ofEmail.Where(u => u[OrganizationId] == query["organizationIdentifier"]).ToList();
                    return Reply(SetPassword(users, inOrganization, query["newPassword"], string.Equals(query["isTempPassword"], "true", StringComparison.OrdinalIgnoreCase)), null, inOrganization.Count > 0);

                case "organizationuser/getuserorganizations":
                    return Reply(ofEmail.Count > 0, null, ofEmail.Select(u => Field(u, OrganizationName)).ToList());

                case "organization/defaultculture":
                    return Reply(true, null, culture);

                case "organization/getlistedorganization":
                    string accessIdentifier = query["accessIdentifier"];
                    var organizations = new ListedOrganizationModel { CloudInstallation = true };
                    organizations.AddRange(users
                        .Where(u => string.IsNullOrEmpty(accessIdentifier) || string.Equals(u[Email], accessIdentifier, StringComparison.OrdinalIgnoreCase))
                        .Select(u => u[OrganizationId]).Distinct()
                        .Select(id => new OrganizationModel { OrganizationIdentifier = new Guid(id), AppURL = appUrl, Status = 1 }));
                    return Reply(true, null, organizations);

                case "authuser/adduserentryinauthdb":
                    string[] colleague = users.FirstOrDefault(u => u[OrganizationId] == query["organizationIdentifier"]);
                    bool added = colleague != null && !users.Any(u => string.Equals(u[Email], query["accessIdentifier"], StringComparison.OrdinalIgnoreCase) && u[OrganizationId] == query["organizationIdentifier"]);
                    if (added)
                    {
                        users.Add(new[] { query["accessIdentifier"], NewPassword(), query["organizationIdentifier"], colleague[OrganizationName], "", "temp" });
                        WriteUsers(users);
                    }
                    return Reply(added, null, added);

                case "authuser/removeuserentryfromauthdb":
                    int removed = users.RemoveAll(u => string.Equals(u[Email], query["deletedUserAccessIdentifier"], StringComparison.OrdinalIgnoreCase) && u[OrganizationId] == query["OrganizationID"]);
                    WriteUsers(users);
                    return Reply(removed > 0, null, removed > 0);

                case "authuser/updateuserinfoinauthdb":
                    List<string[]> renamed = users.Where(u => string.Equals(u[Email], query["currentEmail"], StringComparison.OrdinalIgnoreCase)).ToList();
                    foreach (string[] u in renamed)
                    {
                        u[Email] = query["newEmail"];
                        u[UserName] = query["userName"];
                    }
                    WriteUsers(users);
                    return Reply(renamed.Count > 0, null, renamed.Count > 0);
            }
            return null;
        }

        private static string Reply<T>(bool isSuccess, string message, T data)
        {
            return JsonConvert.SerializeObject(new ResponseModel<T> { IsSuccess = isSuccess, StatusCode = isSuccess ? 200 : 400, Message = message, Data = data });
        }

        private static bool SetPassword(List<string[]> users, List<string[]> which, string newPassword, bool temp)
        {
            if (which.Count == 0 || string.IsNullOrEmpty(newPassword))
                return false;
            foreach (string[] u in which)
            {
                u[Password] = newPassword;
                u[Temp] = temp ? "temp" : "";
            }
            WriteUsers(users);
            return true;
        }

        private static string NewPassword()
        {
            var bytes = new byte[6];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            return "p" + BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant() + "1";
        }

        private static string Field(string[] user, int index)
        {
            return user.Length > index ? user[index] : "";
        }

        private static List<string[]> ReadUsers()
        {
            return File.ReadAllLines(usersFile)
                .Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
                .Select(l => { string[] f = l.Split('\t'); Array.Resize(ref f, Math.Max(f.Length, Temp + 1)); return f.Select(x => x ?? "").ToArray(); })
                .ToList();
        }

        private static void WriteUsers(List<string[]> users)
        {
            var lines = File.ReadAllLines(usersFile).Where(l => l.StartsWith("#")).ToList();
            lines.AddRange(users.Select(u => string.Join("\t", u)));
            File.WriteAllLines(usersFile, lines);
        }
    }
}
