/*
 * Drives the web application's controllers as requests would, against a sign-in backend started
 * once per process on a free loopback port and a database only the web tests use. Each test
 * instance makes its own organization and a user whose e-mail is unique to it, and adds that user
 * to the backend's user file. Request links each new HttpContext to the previous one's session and
 * cookies, so a sign-in carries over to the next action, and it points the application's settings
 * at the backend and the storage root. Dispose resets the shared state the tests change.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;
using System.Web.SessionState;
using AlbeRio;
using BelneVio;
using DaltaLor.Controllers;
using JalbeLioBackend.Utility.Models;
using TopContractsBLBase;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The web application's jobs through its controllers, each action in a request of its own (a
    /// session, the signed-in user), on a fresh organization of the web tests' own database; sign-in
    /// goes through the sign-in stand-in on 127.0.0.1. The licence is set by the test itself.
    /// </summary>
    public class WebAppTests : IDisposable
    {
        /// <summary>
        /// Built on first use and then shared by every test instance in the process, so the
        /// web.config copy, the backend and the routes are set up once. Its value is the backend's
        /// base URL.
        /// </summary>
        static readonly Lazy<string> backend = new Lazy<string>(() =>
        {
            // Requests read the configuration as a web application does, from the web root: this folder.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, Path.Combine(root, "web.config"), true);
            // These give the web runtime this folder as the application's physical path and "/" as
            // its virtual path.
            AppDomain.CurrentDomain.SetData(".appPath", root);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // Binding port 0 lets the system pick a free port. The listener is stopped at once so
            // the backend can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The user file is emptied once per process, and each test instance then appends its
            // own user line.
            string users = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "signin-users.txt");
            File.WriteAllText(users, "");
            new Thread(() => SignInBackend.Program.Main(new[] { users, port.ToString() })) { IsBackground = true }.Start();
            // Waits for the backend to accept a connection, trying up to 100 times 100 ms apart,
            // about ten seconds in all.
            for (int tries = 0; tries < 100; tries++)
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { Thread.Sleep(100); }
            // The table is cleared before registering so no route is added twice. The UrlHelper
            // built in Request resolves against these routes.
            RouteTable.Routes.Clear();
            DaltaLor.MvcApplication.RegisterRoutes(RouteTable.Routes);
            return "http://127.0.0.1:" + port + "/";
        });

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own organization, user
        /// and e-mail.
        /// </summary>
        readonly Guid org = Guid.NewGuid();
        readonly string email;
        readonly long typeID, statusID, categoryID, userID;
        HttpContext request;

        public WebAppTests()
        {
            _ = BelneVio.Configuration.ConfigurationProvider.Default;
            string backendUrl = backend.Value;
            TestDatabase.Use("TopContractsV01EntitiesTestWA", "TopContractsWebApp.db");
            // Sets the call-context value under this key to null, so nothing stored there earlier
            // on this thread reaches the test.
            CallContext.SetData("98F4B44F-1365-4B56-9B03-DFC0616FF429", null);
            // The dates the search test expects in event matches are written in the month/day/year
            // form of this culture.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            email = "eve" + org.ToString("N") + "@example.test";
            // Registers the user with the backend under the unique e-mail, with "secret1", the
            // password the sign-in tests use, and the organization's ID.
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "signin-users.txt"), email + "\tsecret1\t" + org + "\tOrg\tEve\t\n");
            var organization = new TestOrganization(org, email, "Eve");
            typeID = organization.TypeID; statusID = organization.StatusID; categoryID = organization.CategoryID; userID = organization.UserID;
            new CacheService().LastAppRestarted = org.ToString();
            this.backendUrl = backendUrl;
        }

        readonly string backendUrl;

        /// <summary>
        /// Undoes shared state: the backend setting Request writes, the licence, the current
        /// context, and the connection string, which goes back to the database the data layer tests
        /// share.
        /// </summary>
        public void Dispose()
        {
            ConfigurationManager.AppSettings.Remove("CloudAppBackEndServiceBaseUrl");
            TestRequest.SetLicence(null);
            HttpContext.Current = null;
            BelneVio.Tests.SetConnectionString("name=TopContractsV01Entities");
        }

        /// <summary>
        /// A new request to the application, in the session of the one before it, carrying the
        /// cookies the one before set; signed in as the user when asked.
        /// </summary>
        T Request<T>(string url, bool signedIn = false) where T : Controller, new()
        {
            // Each request reuses the previous request's session, or starts a new one on a test's
            // first request, so the InfoPipe and whatever sign-in kept in the session carry over.
            HttpContext previous = request;
            request = new HttpContext(new HttpRequest("", url, ""), new HttpResponse(TextWriter.Null));
            SessionStateUtility.AddHttpSessionStateToContext(request, previous == null
                ? new HttpSessionStateContainer("s", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false)
                : (IHttpSessionState)SessionStateUtility.GetHttpSessionStateFromContext(previous));
            // The previous request's cookies are copied first, then its response's. Set replaces a
            // cookie of the same name, so the one set last wins, such as the forms cookie
            // Authenticate has just issued.
            if (previous != null)
                foreach (HttpCookie cookie in Cookies(previous.Request).Concat(Cookies(previous.Response)))
                    request.Request.Cookies.Set(cookie);
            // An empty name gives an identity that is not authenticated, which is how a request
            // that is not signed in appears.
            request.User = new GenericPrincipal(new GenericIdentity(signedIn ? email : ""), new string[0]);
            HttpContext.Current = request;
            // The cloud backend the sign-in asks: the stand-in (the application reads it from its Web.config).
            NameValueCollection settings = ConfigurationManager.AppSettings;
            // AppSettings is read-only, and clearing this flag by reflection lets the test write
            // to it.
            typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, false);
            settings["CloudAppBackEndServiceBaseUrl"] = backendUrl;
            // The folder the Windows Search stand-in reads: the storage root, as in its Web.config.
            settings["SystemIndexFolder"] = BelneVio.Configuration.ConfigurationProvider.Default.Storage.RootFolder;
            // The InfoPipe is built once per session, on its first signed-in request. Later
            // requests find it in the shared session.
            if (signedIn && request.Session["InfoPipe"] == null)
                DaltaLor.ViewModels.Login.InitInfoPipe();
            var controller = new T();
            var context = new HttpContextWrapper(request);
            controller.ControllerContext = new ControllerContext(context, new RouteData(), controller);
            controller.Url = new UrlHelper(new RequestContext(context, new RouteData()), RouteTable.Routes);
            return controller;
        }

        /// <summary>
        /// The cookies in the order they were set (the same name may come more than once).
        /// </summary>
        static HttpCookie[] Cookies(HttpRequest request) { return Cookies(request.Cookies); }
        static HttpCookie[] Cookies(HttpResponse response) { return Cookies(response.Cookies); }
        /// <summary>
        /// Reading by position returns every entry, including repeated names, which reading by name
        /// would not.
        /// </summary>
        static HttpCookie[] Cookies(HttpCookieCollection cookies) { return Enumerable.Range(0, cookies.Count).Select(i => cookies[i]).ToArray(); }

        /// <summary>
        /// Each call is a new request to the login URL in the same session. The action's JSON data
        /// is cast to ResponseModel&lt;T&gt;, so T must match what that action returns.
        /// </summary>
        ResponseModel<T> SignIn<T>(Func<LoginController, ActionResult> action)
        {
            return (ResponseModel<T>)((JsonResult)action(Request<LoginController>("https://127.0.0.1/Login/Authenticate"))).Data;
        }

        /// <summary>
        /// Reads a property of a JSON result's data by name, such as "Contract" or "rows". A name
        /// the data lacks ends in an exception.
        /// </summary>
        static object Member(object data, string name)
        {
            return data.GetType().GetProperty(name).GetValue(data);
        }

        [Fact]
        public void SignInSetsTheFormsCookieAndWithNoLicenceKeyTheDashboardGivesTheLicenceMessage()
        {
            TestRequest.SetLicence(null);
            // A wrong password fails, and that response sets no forms cookie.
            Assert.False(SignIn<AuthUserModel>(c => c.Authenticate(email, "wrong1", false)).IsSuccess);
            Assert.DoesNotContain(Cookies(request.Response), c => c.Name == FormsAuthentication.FormsCookieName);

            // The e-mail in upper case still signs in, and the response sets the forms cookie with
            // a value.
            Assert.True(SignIn<AuthUserModel>(c => c.Authenticate(email.ToUpper(), "secret1", false)).IsSuccess);
            Assert.Contains(Cookies(request.Response), c => c.Name == FormsAuthentication.FormsCookieName && c.Value != "");

            // With no licence the dashboard redirects to the extended error page, with the
            // wrong-organization licence error's cause and advice.
            var redirect = (RedirectToRouteResult)Request<DashboardController>("http://127.0.0.1/", true).Normal(null);
            var licenceError = new ExceptionDataContractReadLicenseWrongOrganization();
            Assert.Equal("DisplayErrorExtended", redirect.RouteValues["action"]);
            Assert.Equal(licenceError.ErrCause, redirect.RouteValues["ErrorCause"]);
            Assert.Equal(licenceError.ErrAdvice, redirect.RouteValues["ErrorAdvice"]);
            // A page of a module the licence lacks sends its error to the error page.
            redirect = (RedirectToRouteResult)Request<TodoController>("http://127.0.0.1/Todo/Todo", true).Todo();
            Assert.Equal(new ExceptionDataContractReadLicenseExpired().ErrCause, redirect.RouteValues["ErrorCause"]);
        }

        [Fact]
        public void AMailToAUserNamedByTheirAccessIdentifierGoesThroughTheirOrganization()
        {
            // The sign-in service lists another organization as well.
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "signin-users.txt"), "zed" + email + "\tsecret1\t" + Guid.NewGuid() + "\tOther\tZed\t\n");
            // The user's stored e-mail is set to the address the backend lists for them.
            using (var context = new CyleFen.TopContractsV01Entities())
            {
                context.Users.Find(userID).eMail1 = email;
                context.SaveChanges();
            }
            // Leaves a request that is not signed in as HttpContext.Current while the alert is
            // sent.
            Request<DashboardController>("http://127.0.0.1/");
            // The sink takes one message on port 42525 and keeps its RCPT addresses, which must
            // include the user's e-mail.
            using (var sink = new SmtpSink(42525))
            {
                new ObreVia.Alerter().SendEmailToUser(email, userID, "Renewal", "Sign again");
                Assert.Contains(email, sink.Recipients);
            }
        }

        [Fact]
        public void PasswordChangeRefusesAWeakPasswordAndTheNewOneSignsIn()
        {
            Assert.True(SignIn<AuthUserModel>(c => c.Authenticate(email, "secret1", false)).IsSuccess);
            // Both password changes act on the session signed in just above. "letters" is refused
            // and "changed2" is accepted, after which only the new password signs in.
            Assert.False(SignIn<bool>(c => c.SetNewPassword("letters", false)).IsSuccess);
            Assert.True(SignIn<bool>(c => c.SetNewPassword("changed2", false)).IsSuccess);

            Assert.False(SignIn<AuthUserModel>(c => c.Authenticate(email, "secret1", false)).IsSuccess);
            Assert.True(SignIn<AuthUserModel>(c => c.Authenticate(email, "changed2", false)).IsSuccess);
        }

        [Fact]
        public void BehindTheLicenceAContractIsCreatedSavedReadBackAndFound()
        {
            TestRequest.SetValidLicence(org);

            var created = (string[])((JsonResult)Request<DashboardController>("http://127.0.0.1/Dashboard/CreateContract", true).CreateContract("Lease Jaffa", (int)typeID, (int)statusID, null)).Data;
            // The new item's ID is the text after the last '=' of the first returned string, so
            // "...=17" gives 17.
            long id = long.Parse(created[0].Split('=').Last());
            var contract = (AlveNia.Contract)Member(((JsonResult)Request<ContractController>("http://127.0.0.1/Contract/GetData", true).GetData(id)).Data, "Contract");
            // The organization's ID in the name makes the name search below find this contract
            // alone.
            contract.Properties.Name = "Lease Jaffa port " + org;
            // The organization's single field is the premises field. A value of 1200 is above
            // 1000, so the "above 1000" condition below keeps the contract and the "below 1000"
            // one drops it.
            contract.ContractFieldGroups.Single().ContractFields.Single().FieldValue = "1200";
            using (var context = new CyleFen.TopContractsV01Entities())
            {
                // The event type is saved first so its generated ID can go on the first activity.
                // The second activity has no type.
                var eventType = new CyleFen.EventType { OrganizationIdentifier = org };
                eventType.EventTypesLNGs.Add(new CyleFen.EventTypesLNG { CultureId = "en-US", DescShort = "Notice", OrganizationIdentifier = org });
                context.EventTypes.Add(eventType);
                context.SaveChanges();
                contract.ContractActivities.Add(new AlveNia.ContractActivity { New = true, ActivityName = "Renewal Haifa" + org.ToString("N"), EventTypeID = (int)eventType.EventTypeID, ActivityStart = new DateTime(2030, 1, 31) });
                contract.ContractActivities.Add(new AlveNia.ContractActivity { New = true, ActivityName = "Visit Haifa" + org.ToString("N"), ActivityStart = new DateTime(2030, 1, 31) });
            }
            Assert.Equal(true, ((JsonResult)Request<ContractController>("http://127.0.0.1/Contract/SaveContract", true).SaveContract(contract)).Data);

            contract = (AlveNia.Contract)Member(((JsonResult)Request<ContractController>("http://127.0.0.1/Contract/GetData", true).GetData(id)).Data, "Contract");
            Assert.Equal("Lease Jaffa port " + org, contract.Properties.Name);
            // Searching the unique name finds exactly this contract, and an empty phrase lists it
            // among others.
            var found = Member(((JsonResult)Request<SearchController>("http://127.0.0.1/Search/GetSearchResults", true).GetSearchResults("Jaffa port " + org, false, 0, 0, 10)).Data, "rows");
            Assert.Equal(new[] { id }, ((System.Collections.Generic.List<AlveNia.SearchItemMatch>)found).Select(m => m.ID));
            found = Member(((JsonResult)Request<SearchController>("http://127.0.0.1/Search/GetSearchResults", true).GetSearchResults("", false, 0, 0, 10)).Data, "rows");
            Assert.Contains(id, ((System.Collections.Generic.List<AlveNia.SearchItemMatch>)found).Select(m => m.ID));
            // An event's name is found in another letter case, its match listed with its type; an event with no type, with its date alone.
            found = Member(((JsonResult)Request<SearchController>("http://127.0.0.1/Search/GetSearchResults", true).GetSearchResults("HAIFA" + org.ToString("N").ToUpper(), false, 0, 0, 10)).Data, "rows");
            // The matches are sorted by text before comparing, so their order in the reply does
            // not matter.
            Assert.Equal(new[] { "Renewal Haifa" + org.ToString("N") + " (Notice, 1/31/2030)", "Visit Haifa" + org.ToString("N") + " (1/31/2030)" }, ((System.Collections.Generic.List<AlveNia.SearchItemMatch>)found).Single(m => m.ID == id).PropertyMatches.Select(m => m.PropertyValue).OrderBy(v => v));
            // With a word inside files alone, the advanced search finds only the items whose files hold it.
            Request<DashboardController>("http://127.0.0.1/Dashboard/CreateContract", true).CreateContract("Lease Lod", (int)typeID, (int)statusID, null);
            // The "Lease Lod" contract created just above gets no file. Only the first contract's
            // folder gets one, holding the word the advanced search looks for inside files.
            var storage = new TopContractsStorage.StorageManager();
            storage.SaveFile(storage.BuildRootPath(id), "1.txt", System.Text.Encoding.UTF8.GetBytes("Berth" + org.ToString("N")));
            // With a name as well, they are narrowed by it (letter case aside); records counts the items listed.
            // A number condition (premises above 1000, below 1000), an event's name (letter case aside), a status name, a user given as a number
            // and having events (a sliding bound HasValue 2, HasNoValue 1) narrow them as well.
            foreach (var phrase in new[] { "{}", "{\"UserID\":" + userID + "}", "{\"EventToSlidingDate\":2}", "{\"EventFromSlidingDate\":1}", "{\"Name\":\"jaffa\"}", "{\"Name\":\"Lod\"}", "{\"EventName\":\"HAIFA" + org.ToString("N").ToUpper() + "\"}", "{\"EventName\":\"Zanzibar\"}", "{\"StatusName\":\"Zanzibar\"}", "{\"Fields\":[{\"FieldID\":" + contract.ContractFieldGroups.Single().ContractFields.Single().EntryId + ",\"OperatorValue\":3,\"FieldValue2\":\"1000\"}]}", "{\"Fields\":[{\"FieldID\":" + contract.ContractFieldGroups.Single().ContractFields.Single().EntryId + ",\"OperatorValue\":1,\"FieldValue\":\"1000\"}]}" })
            {
                object reply = ((JsonResult)Request<SearchController>("http://127.0.0.1/Search/GetAdvancedSearchResults", true).GetAdvancedSearchResults(new AlveNia.AdvancedSearchPagingModel { AdvancedSearchPhrase = phrase, rootEntityTypeID = categoryID, SearchInsideFilesText = "Berth" + org.ToString("N") })).Data;
                var ids = ((System.Collections.Generic.List<ContractSearchResult>)Member(reply, "rows")).Select(r => r.ContractID).ToArray();
                // The result is expected empty for "Lod", since the contract with the file has
                // another name, for "Zanzibar" as an event or status name, for the no-events
                // bound, since the contract has two events, and for "below 1000". Every other
                // phrase gives just the first contract.
                Assert.Equal(phrase.Contains("Lod") || phrase.Contains("Zanzibar") || phrase.Contains("SlidingDate\":1") || phrase.Contains("\"OperatorValue\":1") ? new long[0] : new[] { id }, ids);
                Assert.Equal(ids.Length, Member(reply, "records"));
            }
            // Saved with no items listed (the form's empty field comes as null), the search keeps its phrase.
            long savedSearch = (long)((JsonResult)Request<SearchController>("http://127.0.0.1/Search/SaveSearch", true).SaveSearch("Jaffa " + org, "", null, false, false, 0, "{\"Name\":\"jaffa\"}", categoryID)).Data;
            using (var context = new CyleFen.TopContractsV01Entities())
                Assert.Contains("jaffa", context.SaveSearches.Find(savedSearch).SearchQuery);
            // The Statuses table should include the status TestOrganization made, named "Open "
            // plus the organization's ID.
            string statuses = ((ContentResult)Request<ContractController>("http://127.0.0.1/Contract/SysTableGet", true).SysTableGet("Statuses")).Content;
            Assert.Contains("Open " + org, statuses);
            // Copied with the box unchecked, its events go to the date given, whatever interval type the list shows.
            var copied = (DaltaLor.ViewModels.BatchOperationResultModel)((JsonResult)Request<ContractController>("http://127.0.0.1/Contract/BatchOperationCopyContract", true).BatchOperationCopyContract(id, "copy", 1, -1, -1, false, false, true, false, false, false, 1, 2, new DateTime(2035, 5, 5), null, null)).Data;
            Assert.True(copied.IsSuccess, copied.Message);
            // The copy's name is the original's plus " copy". Both of its activities are expected
            // on the date passed to the copy.
            using (var context = new CyleFen.TopContractsV01Entities())
                Assert.Equal(new[] { new DateTime(2035, 5, 5), new DateTime(2035, 5, 5) }, context.ContractActivities.Where(a => a.Contract.Name == "Lease Jaffa port " + org + " copy").Select(a => a.ActivityStart).ToArray());
        }
    }
}
