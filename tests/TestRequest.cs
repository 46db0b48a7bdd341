using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;
using CyviTo.Licence;
using TopContractsBLBase;
using Xunit;
using Xunit.Abstractions;

// The business layer's caches start Mono's web runtime, which from then on answers
// ConfigurationManager from the web configuration, and they keep what they read across
// databases: the test classes over the layer run after the others.
[assembly: TestCollectionOrderer("Tests.BusinessLayerLast", "Tests")]

namespace Tests
{
    public class BusinessLayerLast : ITestCollectionOrderer
    {
        static readonly string[] last = { nameof(BusinessTests), nameof(ExtensionsTests), nameof(ServicesTests), nameof(WebAppTests) };

        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => last.Any(name => c.DisplayName.EndsWith("." + name)));
        }
    }

    /// <summary>
    /// The licence state the tests set themselves (no key is made), and the signed-in user's
    /// request context as the web application's module builds it.
    /// </summary>
    static class TestRequest
    {
        /// <summary>
        /// Sets the licence the installation holds (null for none), as the product holds it after
        /// reading its key.
        /// </summary>
        public static void SetLicence(AppLicence licence)
        {
            typeof(License).GetProperty("_AppLicense", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, licence);
        }

        /// <summary>
        /// A licence of the organization ("Org") with every module, for a year.
        /// </summary>
        public static void SetValidLicence(Guid org)
        {
            var licence = new AppLicence { OrganizationID = org.ToString(), OrganizationName = "Org", ExpiryDate = DateTime.Now.AddYears(1), MaxContracts = 100000, MaxEditingUsers = 100, MaxViewingUsers = 100 };
            foreach (enmLicenceModule module in Enum.GetValues(typeof(enmLicenceModule)))
                licence.Modules.Add(new LicenceModule { ModuleType = module });
            SetLicence(licence);
        }

        /// <summary>
        /// The user's InfoPipe, kept in the request's session where the managers look for it.
        /// </summary>
        public static InfoPipe SignIn(string identity)
        {
            var httpContext = new HttpContext(new HttpRequest("", "http://127.0.0.1/Dashboard", ""), new HttpResponse(TextWriter.Null));
            httpContext.User = new GenericPrincipal(new GenericIdentity(identity), new string[0]);
            SessionStateUtility.AddHttpSessionStateToContext(httpContext, new HttpSessionStateContainer("s", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            var infoPipe = new InfoPipe(httpContext, false);
            httpContext.Session["InfoPipe"] = infoPipe;
            return infoPipe;
        }
    }
}
