using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using AlbeRio;
using AlveNia;
using BelneVio;
using CyleFen;
using CyviTo.Licence;
using TopContractsBLBase;
using Xunit;
using Xunit.Abstractions;

// The business layer's caches start Mono's web runtime, which from then on answers
// ConfigurationManager from the web configuration: these tests, and the extensions and services
// tests that use the layer too, run after the others.
[assembly: TestCollectionOrderer("Tests.BusinessTestsLast", "Tests")]

namespace Tests
{
    public class BusinessTestsLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName.EndsWith("." + nameof(BusinessTests)) || c.DisplayName.EndsWith("." + nameof(ExtensionsTests)) || c.DisplayName.EndsWith("." + nameof(ServicesTests)) || c.DisplayName.EndsWith("." + nameof(WebAppTests)));
        }
    }

    /// <summary>
    /// The business layer's jobs, called as the web application calls them, on a fresh organization
    /// of the SQLite database. The licence is set by the test itself: no key is made.
    /// </summary>
    public class BusinessTests : IDisposable
    {
        readonly Guid org = Guid.NewGuid();
        readonly string access;
        readonly long userID, roleID, limitedRoleID, categoryID, typeID, statusID, groupID, fieldID;

        /// <summary>
        /// The layer reads the business tests' own database (set as the tests set it for the
        /// process), so the organization sees only data the application made.
        /// </summary>
        public BusinessTests()
        {
            TestDatabase.Use("TopContractsV01EntitiesTestBE", "TopContractsBusiness.db");
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            access = "ann" + org;
            using (var context = new TopContractsV01Entities())
            {
                if (!context.Languages.Any(l => l.CultureId == "en-US"))
                    context.Languages.Add(new CyleFen.Language { CultureId = "en-US", OrganizationIdentifier = org, Locked = true, LanguageName = "English", LocationName = "US", LanguageNameAtLanguage = "English", LocationNameAtLanguage = "US" });
                context.AppSettings.Add(new AppSetting { OrganizationIdentifier = org, OrganizationName = "Org", LicenseKey = Guid.NewGuid(), DefaultCulture = "en-US" });
                var role = new CyleFen.Role { OrganizationIdentifier = org, EditFields = false, ViewProperties = true, EditProperties = true, ViewActivities = true, EditActivities = true, AddActivities = true, ViewTodos = true, EditTodos = true, AddTodos = true, DeleteTodos = true, ViewAuth = true, EditAuth = true, ViewDocs = true };
                var limited = new CyleFen.Role { OrganizationIdentifier = org, EditFields = true, ViewProperties = false, EditProperties = false };
                var user = new CyleFen.User { OrganizationIdentifier = org, AccessIdentifier = access, FirstName = "Ann", LastName = "Lee", UICutlture = "en-US", Unrestricted = true, AddContracts = true, DeleteContracts = true, SysAdmin = true, Role = role };
                var category = new CyleFen.ContractType { OrganizationIdentifier = org, ExternalID = "CAT" + org, DateCreated = DateTime.Now };
                var type = new CyleFen.ContractType { OrganizationIdentifier = org, ExternalID = "LEASE" + org, DateCreated = DateTime.Now };
                var status = new CyleFen.Status { OrganizationIdentifier = org, IsMappedToAll = true };
                var group = new CyleFen.FieldGroup { OrganizationIdentifier = org, RolesVisibility = 1, ContractTypeVisibility = 1 };
                var field = new CyleFen.Field { OrganizationIdentifier = org, FieldGroup = group, FieldType = (byte)FieldTypes.Text, DisplayOrder = 1 };
                role.RolesLNGs.Add(new RolesLNG { CultureId = "en-US", DescShort = "Owner", OrganizationIdentifier = org });
                limited.RolesLNGs.Add(new RolesLNG { CultureId = "en-US", DescShort = "Reader", OrganizationIdentifier = org });
                category.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "en-US", DescShort = "Leases", NameInPlural = "Leases", OrganizationIdentifier = org });
                type.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "en-US", DescShort = "Lease", NameInPlural = "Leases", OrganizationIdentifier = org });
                status.StatusesLNGs.Add(new StatusesLNG { CultureId = "en-US", DescShort = "Open", OrganizationIdentifier = org });
                group.FieldGroupsLNGs.Add(new FieldGroupsLNG { CultureId = "en-US", DescShort = "Terms", OrganizationIdentifier = org });
                field.FieldsLNGs.Add(new FieldsLNG { CultureId = "en-US", DescShort = "Premises", OrganizationIdentifier = org });
                context.ContractTypes.Add(category);
                context.SaveChanges();
                type.ParentContractTypeID = category.ContractTypeID;
                context.Roles.Add(limited);
                context.Users.Add(user);
                context.ContractTypes.Add(type);
                context.Statuses.Add(status);
                context.Fields.Add(field);
                context.SaveChanges();
                userID = user.UserID; roleID = role.RoleID; limitedRoleID = limited.RoleID; categoryID = category.ContractTypeID;
                typeID = type.ContractTypeID; statusID = status.StatusID; groupID = group.FieldGroupID; fieldID = field.FieldID;
                user.DefaultRoleID = roleID;
                context.SaveChanges();
            }
            ApplicationCachedData.reInitCacheData();
        }

        public void Dispose()
        {
            BelneVio.Tests.SetConnectionString("name=TopContractsV01Entities");
        }

        /// <summary>
        /// Sets the licence the installation holds (null for none), as the product would after
        /// reading its key.
        /// </summary>
        static void SetLicence(AppLicence licence)
        {
            typeof(License).GetProperty("_AppLicense", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, licence);
        }

        AppLicence ValidLicence()
        {
            var licence = new AppLicence { OrganizationID = org.ToString(), OrganizationName = "Org", ExpiryDate = DateTime.Now.AddYears(1), MaxContracts = 1000, MaxEditingUsers = 100, MaxViewingUsers = 100 };
            foreach (enmLicenceModule module in Enum.GetValues(typeof(enmLicenceModule)))
                licence.Modules.Add(new LicenceModule { ModuleType = module });
            return licence;
        }

        /// <summary>
        /// The per-request context for the signed-in user, built as the web application's module
        /// builds it, and kept in the session where the managers look for it.
        /// </summary>
        InfoPipe SignIn(string identity)
        {
            var httpContext = new HttpContext(new HttpRequest("", "http://127.0.0.1/Dashboard", ""), new HttpResponse(TextWriter.Null));
            httpContext.User = new GenericPrincipal(new GenericIdentity(identity), new string[0]);
            SessionStateUtility.AddHttpSessionStateToContext(httpContext, new HttpSessionStateContainer("s", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            var infoPipe = new InfoPipe(httpContext, false);
            httpContext.Session["InfoPipe"] = infoPipe;
            return infoPipe;
        }

        InfoPipe SignInLicensed()
        {
            SetLicence(ValidLicence());
            return SignIn(access);
        }

        [Fact]
        public void WithNoLicenceKeyTheLicenceIsInvalidAndNoUserIsLoaded()
        {
            SetLicence(null);
            InfoPipe infoPipe = SignIn(access);
            Assert.False(infoPipe.AppLicense.LicenseValid);
            Assert.Equal(License.LicenseErrorReasons.WrongOrganization, infoPipe.AppLicense.LicenseErrorReason);
            Assert.Null(infoPipe.User);
            Assert.Equal("Invalid", infoPipe.LicenseName);
        }

        [Fact]
        public void ContractIsSavedAndReadBack()
        {
            InfoPipe infoPipe = SignInLicensed();
            long id = ContractManager.CreateContract(infoPipe, "Lease Haifa", typeID, statusID);
            AlveNia.Contract contract = ContractManager.GetContract(id, infoPipe, new ContractSectionPaging().SetDontPage(), out var role, out var permissions);
            var group = new ContractFieldGroup { New = true, EntryId = groupID };
            group.ContractFields.Add(new AlveNia.ContractField { New = true, EntryId = fieldID, FieldValue = "Haifa office" });
            contract.ContractFieldGroups.Add(group);
            ContractManager.SaveContract(contract, infoPipe);

            AlveNia.Contract read = ContractManager.GetContract(id, infoPipe, new ContractSectionPaging().SetDontPage(), out role, out permissions);
            Assert.Equal("Lease Haifa", read.Properties.Name);
            Assert.Equal("Haifa office", read.ContractFieldGroups.Single().ContractFields.Single().FieldValue);
            Assert.Equal(roleID, role.ID);
        }

        long SaveLease(InfoPipe infoPipe, string name, string premises)
        {
            long id = ContractManager.CreateContract(infoPipe, name, typeID, statusID);
            AlveNia.Contract contract = ContractManager.GetContract(id, infoPipe, new ContractSectionPaging().SetDontPage(), out var role, out var permissions);
            var group = new ContractFieldGroup { New = true, EntryId = groupID };
            group.ContractFields.Add(new AlveNia.ContractField { New = true, EntryId = fieldID, FieldValue = premises });
            contract.ContractFieldGroups.Add(group);
            return ContractManager.SaveContract(contract, infoPipe);
        }

        [Fact]
        public void ContractIsFoundByAFieldValue()
        {
            InfoPipe infoPipe = SignInLicensed();
            string premises = "Dock " + org;
            long id = SaveLease(infoPipe, "Lease Ashdod", premises);

            var found = new ContractFinder().RunSimpleSearch(infoPipe, false, premises, 0, 0, 10).Key;
            Assert.Equal(new[] { id }, found.Select(m => m.ID));
        }

        [Fact]
        public void ContractRulesRefuseAReaderNotListedAndASaveWithNoOwner()
        {
            InfoPipe infoPipe = SignInLicensed();
            long id = SaveLease(infoPipe, "Lease Eilat", "Pier");
            using (var context = new TopContractsV01Entities())
            {
                context.Users.Add(new CyleFen.User { OrganizationIdentifier = org, AccessIdentifier = "bob" + org, FirstName = "Bob", LastName = "Roe", UICutlture = "en-US", DefaultRoleID = limitedRoleID });
                context.SaveChanges();
            }
            InfoPipe other = SignIn("bob" + org);
            Assert.Throws<ExceptionSecurityContractReadUserNotListed>(() => ContractManager.GetContract(id, other, new ContractSectionPaging().SetDontPage(), out var role, out var permissions));

            AlveNia.Contract contract = ContractManager.GetContract(id, infoPipe, new ContractSectionPaging().SetDontPage(), out var r, out var p);
            contract.ContractUsers.ForEach(u => u.Deleted = true);
            Assert.Throws<ExceptionDataContractSaveNoOwner>(() => ContractManager.SaveContract(contract, infoPipe));
        }

        [Fact]
        public void StatusIsAddedAndListed()
        {
            InfoPipe infoPipe = SignInLicensed();
            var status = new AlveNia.SystemTables.Status { New = true, IsMappedToAll = true, ExternalID = "SIGNED" + org };
            status.EntryTexts.Add("en-US", new SysTableEntryText { DescShort = "Signed " + org });
            new SysTableCommonManager().SaveTable(infoPipe, new List<SysTableEntryBaseOfBase> { status }, SysTables.Statuses);

            var listed = new SysTableCommonManager().GetSystemTable(SysTables.Statuses, infoPipe, false, false).Cast<AlveNia.SystemTables.Status>();
            Assert.Contains(listed, s => s.ExternalID == "SIGNED" + org && s.EntryTexts["en-US"].DescShort == "Signed " + org);
        }

        [Fact]
        public void AlertIsListedDismissedAndRecreated()
        {
            InfoPipe infoPipe = SignInLicensed();
            long contractID = SaveLease(infoPipe, "Lease Tiberias", "Shore");
            long doneTodoID;
            using (var context = new TopContractsV01Entities())
            {
                var activity = new CyleFen.ContractActivity { ContractID = contractID, ActivityName = "Renewal", ActivityStart = DateTime.Today, UpdateDate = DateTime.Now, UpdateUserID = userID, OrganizationIdentifier = org };
                var todo = new CyleFen.ContractTodo { ContractID = contractID, ContractActivity = activity, MsgTypeID = 1, TodoDate = DateTime.Today, UpdateDate = DateTime.Now, UpdateUserID = userID, OrganizationIdentifier = org };
                context.ContractTodos.Add(todo);
                context.SaveChanges();
                var done = new CyleFen.DoneTodo { OrganizationIdentifier = org, OriginalTodoID = todo.TodoID, ActivityID = activity.ActivityID, TodoTypeID = 1, MsgTypeID = 1, UserID = userID, DoneDate = DateTime.Now };
                context.DoneTodos.Add(done);
                context.SaveChanges();
                doneTodoID = done.DoneTodoID;
            }
            var todos = new TodosManager();
            Assert.Equal(new[] { doneTodoID }, todos.GetDoneTodos(infoPipe, true).Select(t => t.DoneTodoID));

            todos.DoneTodoDissmiss(doneTodoID);
            Assert.Empty(todos.GetDoneTodos(infoPipe, true));

            long newTodoID = todos.RecreateTodoForFuture(infoPipe, doneTodoID, DateTime.Today.AddDays(7));
            using (var context = new TopContractsV01Entities())
                Assert.Equal(DateTime.Today.AddDays(7), context.ContractTodos.Single(t => t.TodoID == newTodoID).TodoDate);
        }

        [Fact]
        public void AlerterIsActivatedThenPolled()
        {
            var jobs = new JobsServiceManager();
            Guid jobKey = Guid.NewGuid();
            Assert.Equal(-1, jobs.PollAlerter(org, jobKey));
            jobs.ActivateAlerter(org, jobKey);
            Assert.True(jobs.PollAlerter(org, jobKey) > 0);
        }

        [Fact]
        public void CatalogIsExportedToExcelAndImportedBack()
        {
            InfoPipe infoPipe = SignInLicensed();
            long catalogID, recordID;
            using (var context = new TopContractsV01Entities())
            {
                var catalog = new CyleFen.ContractType { OrganizationIdentifier = org, ExternalID = "SUPPLIERS" + org, IsCatalog = true, DateCreated = DateTime.Now };
                catalog.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "en-US", DescShort = "Suppliers", NameInPlural = "Suppliers", OrganizationIdentifier = org });
                var group = new CyleFen.FieldGroup { OrganizationIdentifier = org, RolesVisibility = 1, ContractTypeVisibility = 2, ExternalID = "SUPPLIER" + org };
                group.FieldGroupsLNGs.Add(new FieldGroupsLNG { CultureId = "en-US", DescShort = "Supplier", OrganizationIdentifier = org });
                var name = new CyleFen.Field { OrganizationIdentifier = org, FieldGroup = group, FieldType = (byte)FieldTypes.Text, DisplayOrder = 1, ExternalID = "SUPPLIERNAME" + org };
                name.FieldsLNGs.Add(new FieldsLNG { CultureId = "en-US", DescShort = "Name", OrganizationIdentifier = org });
                group.FieldGroupsContractTypesMAPs.Add(new FieldGroupsContractTypesMAP { ContractType = catalog, OrganizationIdentifier = org });
                context.Fields.Add(name);
                context.SaveChanges();
                catalog.SelectorFieldID = name.FieldID;
                var record = new CyleFen.Contract { OrganizationIdentifier = org, Name = "", ContractTypeID = catalog.ContractTypeID, DateCreated = DateTime.Now, ContractUpdateDetail = new ContractUpdateDetail { UpdateDate = DateTime.Now, UpdateUserID = userID } };
                record.ContractFields.Add(new CyleFen.ContractField { OrganizationIdentifier = org, FieldGroupID = group.FieldGroupID, FieldID = name.FieldID, RecordCounter = 1, FieldValue = "Acme" });
                context.Contracts.Add(record);
                context.SaveChanges();
                catalogID = catalog.ContractTypeID; recordID = record.ContractID;
            }
            ApplicationCachedData.reInitCacheData();
            var file = new MemoryStream();
            new DataExportManager().GetCatalogExcelWorkSheet(catalogID, true, "en-US").SaveAs(file);
            var workbook = new ClosedXML.Excel.XLWorkbook(file);
            Assert.Equal("Acme", workbook.Worksheet("Export Data").Cell(2, 2).GetString());

            // A row whose record the catalogue doesn't hold comes in as a new record of it.
            workbook.Worksheet("Export Data").Cell(2, 1).Value = recordID + 1000;
            workbook.Worksheet("Export Data").Cell(2, 2).Value = "Globex";
            new DataImportManager().ImportCatalogFromExcel(infoPipe, workbook, true);
            var catalogs = new CatalogItemTypeService().GetCategoryTypeModels().Where(c => c.ExternalID == "SUPPLIERS" + org);
            Assert.Equal(new[] { catalogID }, catalogs.Select(c => c.ContractTypeID));
            using (var context = new TopContractsV01Entities())
                Assert.Equal(new[] { "Acme", "Globex" }, context.ContractFields.Where(f => f.Contract.ContractTypeID == catalogID).OrderBy(f => f.ContractID).Select(f => f.FieldValue));
        }

        [Fact]
        public void WordAddInPollsTheBookmarksAddedOnce()
        {
            var service = new WordService();
            Assert.True(service.AddBookmark("Premises", "Haifa office"));
            Assert.False(service.AddBookmark("", "no bookmark"));

            var command = Assert.Single(new WordService().PollCommands());
            Assert.Equal(new[] { "AddBookmark", "Premises", "Haifa office" }, new[] { command.Command, command.BookmarkId, command.Content });
            Assert.Empty(new WordService().PollCommands());
        }
    }
}
