/*
 * Runs the business layer's jobs against a SQLite database, each test on an organization made
 * fresh under a new GUID, so the rows it writes and the values it asserts on never meet another
 * test's. The constructor selects the business tests' database, pins the culture, builds the
 * organization with its user, role, item type and status, rebuilds the cached application data and
 * sets a valid licence; Dispose puts the named connection string back. Each test signs in through
 * TestRequest to get an InfoPipe, calls the managers with it, and checks the outcome through the
 * managers or by reading the entity context directly. Most names and external IDs carry the GUID,
 * so the assertions stay exact in a database that other tests also fill.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using AlbeRio;
using AlveNia;
using BelneVio;
using CyleFen;
using TopContractsBLBase;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The business layer's jobs, called as the web application calls them, on a fresh organization
    /// of the SQLite database. The licence is set by the test itself: no key is made.
    /// </summary>
    public class BusinessTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own GUID and with it its own
        /// organization.
        /// </summary>
        readonly Guid org = Guid.NewGuid();
        /// <summary>
        /// The sign-in identifier carries the GUID, so it names exactly one user in the shared
        /// database.
        /// </summary>
        readonly string access;
        /// <summary>
        /// Copied from the organization once it exists; tests use them to write rows directly
        /// through the context and to check the role a read returns.
        /// </summary>
        readonly long userID, roleID, typeID, statusID;
        /// <summary>
        /// Kept for SaveLease, which makes an item of the organization's type with a name and one
        /// field value and returns its ID.
        /// </summary>
        readonly TestOrganization organization;

        /// <summary>
        /// The layer reads the business tests' own database (set as the tests set it for the
        /// process), so the organization sees only data the application made.
        /// </summary>
        public BusinessTests()
        {
            // Chosen before anything else here touches the entity context.
            TestDatabase.Use("TopContractsV01EntitiesTestBE", "TopContractsBusiness.db");
            // Both cultures are set, so text picked by culture matches the "en-US" entries the
            // tests write, whatever the machine's locale.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            access = "ann" + org;
            organization = new TestOrganization(org, access, "Ann");
            userID = organization.UserID; roleID = organization.RoleID; typeID = organization.TypeID; statusID = organization.StatusID;
            // Run once the organization has been written, so the cache is built with its rows
            // already in the database.
            ApplicationCachedData.reInitCacheData();
            // Set last; a test that needs no licence overrides it, as the first test does with
            // SetLicence(null).
            TestRequest.SetValidLicence(org);
        }

        public void Dispose()
        {
            // Restores the configured connection, so code that runs after these tests doesn't keep
            // using the business tests' file.
            BelneVio.Tests.SetConnectionString("name=TopContractsV01Entities");
        }

        [Fact]
        public void WithNoLicenceKeyOrABadOneTheLicenceIsInvalidAndNoUserIsLoaded()
        {
            // With no licence set, sign-in still answers, with an invalid licence and no user
            // loaded.
            TestRequest.SetLicence(null);
            InfoPipe infoPipe = TestRequest.SignIn(access);
            Assert.False(infoPipe.AppLicense.LicenseValid);
            Assert.Equal(License.LicenseErrorReasons.WrongOrganization, infoPipe.AppLicense.LicenseErrorReason);
            Assert.Null(infoPipe.User);
            Assert.Equal("Invalid", infoPipe.LicenseName);

            using (var context = new TopContractsV01Entities())
            {
                // Single() throws unless the organization has exactly one AppSettings row; its K1
                // gets text that can't be a key.
                context.AppSettings.Single(a => a.OrganizationIdentifier == org).K1 = "not a licence key";
                context.SaveChanges();
            }
            // A second sign-in reads the changed row; the reason given stays WrongOrganization.
            infoPipe = TestRequest.SignIn(access);
            Assert.False(infoPipe.AppLicense.LicenseValid);
            Assert.Equal(License.LicenseErrorReasons.WrongOrganization, infoPipe.AppLicense.LicenseErrorReason);
        }

        [Fact]
        public void ContractIsSavedAndReadBack()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            // One item with one field value is enough to check both the properties and the field
            // groups on the way back.
            long id = organization.SaveLease(infoPipe, "Lease Haifa", "Haifa office");

            // SetDontPage asks for every section at once; the out role is checked below, the
            // permissions are not used.
            AlveNia.Contract read = ContractManager.GetContract(id, infoPipe, new ContractSectionPaging().SetDontPage(), out var role, out var permissions);
            Assert.Equal("Lease Haifa", read.Properties.Name);
            // Both Single() calls expect the item type to carry exactly one group with exactly one
            // field, holding the value SaveLease was given.
            Assert.Equal("Haifa office", read.ContractFieldGroups.Single().ContractFields.Single().FieldValue);
            // The role the read reports is the organization's own role, the one the signed-in user
            // holds.
            Assert.Equal(roleID, role.ID);
        }

        [Fact]
        public void ContractIsFoundByAFieldValue()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            // The GUID in the value keeps the search from matching items other tests saved in the
            // same database.
            string premises = "Dock " + org;
            long id = organization.SaveLease(infoPipe, "Lease Ashdod", premises);

            // Key holds the matches; comparing with a one-element array asserts exactly one hit,
            // this item.
            var found = new ContractFinder().RunSimpleSearch(infoPipe, false, premises, 0, 0, 10).Key;
            Assert.Equal(new[] { id }, found.Select(m => m.ID));
        }

        [Fact]
        public void ContractIsCopiedWithItsFieldsItsDocumentAndItsEventsMovedByTheInterval()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            long id = organization.SaveLease(infoPipe, "Lease Nazareth", "Old town");
            using (var context = new TopContractsV01Entities())
            {
                // An event on the last day of January: moved by one month it must land on the last
                // day of February (28, the year not being a leap year), not run over into March.
                context.ContractActivities.Add(new CyleFen.ContractActivity { ContractID = id, ActivityName = "Renewal", ActivityStart = new DateTime(2030, 1, 31), UpdateDate = DateTime.Now, UpdateUserID = userID, OrganizationIdentifier = org });
                // Only the document's row; its file is written into the item's storage folder
                // below.
                context.ContractDocs.Add(new CyleFen.ContractDoc { ContractID = id, DocName = "Plan", FileName = "plan.txt", UpdateDate = DateTime.Now, UpdateUserID = userID, OrganizationIdentifier = org });
                context.SaveChanges();
            }
            // The folder is made first, since File.WriteAllText doesn't create missing
            // directories.
            Directory.CreateDirectory(new TopContractsStorage.StorageManager().BuildRootPath(id));
            File.WriteAllText(Path.Combine(new TopContractsStorage.StorageManager().BuildRootPath(id), "plan.txt"), "Ground floor");

            // The last two arguments, 1 and IntervalTypes.Months, ask for every event to be moved
            // one month later.
            long copyID = ContractManager.CloneContract(id, infoPipe, "Lease Nazareth 2", (int)typeID, (int)statusID, false, false, true, true, true, null, null, null, null, 1, (int)IntervalTypes.Months);
            AlveNia.Contract copy = ContractManager.GetContract(copyID, infoPipe, new ContractSectionPaging().SetDontPage(), out var role, out var permissions);
            Assert.Equal("Old town", copy.ContractFieldGroups.Single().ContractFields.Single().FieldValue);
            // January 31 plus one month gives February 28, the month-end case.
            Assert.Equal(new DateTime(2030, 2, 28), copy.ContractActivities.Single().ActivityStart);
            // The copy's document is read from the copy's own folder.
            new ContractManager().GetContractDocByDocID(copyID, copy.ContractDocs.Single().EntryId, infoPipe, out string copiedFile);
            // The copy's file holds the same text, so the document came across with the item and
            // not just its row.
            Assert.Equal("Ground floor", File.ReadAllText(copiedFile));
            // With no interval and no fixed date (the copy dialog's default), the events keep their dates.
            copyID = ContractManager.CloneContract(id, infoPipe, "Lease Nazareth 3", (int)typeID, (int)statusID, false, false, true, false, false, null, null, null, false, null, null);
            // The second copy passes no interval (both trailing values null), and the event keeps
            // its date.
            Assert.Equal(new DateTime(2030, 1, 31), ContractManager.GetContract(copyID, infoPipe, new ContractSectionPaging().SetDontPage(), out role, out permissions).ContractActivities.Single().ActivityStart);
        }

        [Fact]
        public void ContractRulesRefuseAReaderNotListedAndASaveWithNoOwner()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            long id = organization.SaveLease(infoPipe, "Lease Eilat", "Pier");
            using (var context = new TopContractsV01Entities())
            {
                // A second user whose new role may edit fields but not view or edit properties,
                // and who isn't listed on the item.
                context.Users.Add(new CyleFen.User { OrganizationIdentifier = org, AccessIdentifier = "bob" + org, FirstName = "Bob", LastName = "Roe", UICutlture = "en-US", Role = new CyleFen.Role { OrganizationIdentifier = org, EditFields = true, ViewProperties = false, EditProperties = false } });
                context.SaveChanges();
            }
            InfoPipe other = TestRequest.SignIn("bob" + org);
            // Reading an item the user isn't listed on is refused with this exception, not
            // answered with an empty item.
            Assert.Throws<ExceptionSecurityContractReadUserNotListed>(() => ContractManager.GetContract(id, other, new ContractSectionPaging().SetDontPage(), out var role, out var permissions));

            AlveNia.Contract contract = ContractManager.GetContract(id, infoPipe, new ContractSectionPaging().SetDontPage(), out var r, out var p);
            // Marking every listed user deleted leaves the item with no owner.
            contract.ContractUsers.ForEach(u => u.Deleted = true);
            // The save is refused before anything is written.
            Assert.Throws<ExceptionDataContractSaveNoOwner>(() => ContractManager.SaveContract(contract, infoPipe));
        }

        [Fact]
        public void LinkShowsOnBothItemsAndGoesWithADeletedItem()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            long first = organization.SaveLease(infoPipe, "Lease Akko", "Wall");
            long second = organization.SaveLease(infoPipe, "Lease Akko 2", "Gate");
            // One call makes the link; the two checks below find it from each end.
            ContractManager.CreateLinkBetweenItems(infoPipe, first, second);
            using (var context = new TopContractsV01Entities())
            {
                // A saved search holding the first item, so its deletion can be seen to clear that
                // entry too.
                var search = new CyleFen.SaveSearch { OrganizationIdentifier = org, Name = "Akko", UserId = userID };
                search.SearchResultsContracts.Add(new CyleFen.SearchResultsContract { ContractId = first, OrganizationIdentifier = org });
                context.SaveSearches.Add(search);
                context.SaveChanges();
            }
            // Reads an item and gives the IDs of the items its relations point to.
            Func<long, IEnumerable<long>> links = id => ContractManager.GetContract(id, infoPipe, new ContractSectionPaging().SetDontPage(), out var r, out var p).ContractRelations.Select(l => l.ContractID);
            Assert.Equal(new[] { second }, links(first));
            Assert.Equal(new[] { first }, links(second));

            // Deleting one end takes the link from the other end, and leaves no saved-search entry
            // and no update-detail row for the deleted item.
            ContractManager.DeleteContract(first, infoPipe);
            Assert.Empty(links(second));
            // A saved search that held it no longer lists it.
            using (var context = new TopContractsV01Entities())
                Assert.False(context.SearchResultsContracts.Any(r => r.ContractId == first) || context.ContractUpdateDetails.Any(d => d.ContractID == first));
        }

        [Fact]
        public void DeletedItemTakesItsChildrenDownEveryLevelOfACategoryThatDeletesThem()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            // The flag that makes deleting an item of the category delete its children as well.
            using (var context = new TopContractsV01Entities()) { context.ContractTypes.Find(organization.CategoryID).IsAutoDeleteCategoryChild = true; context.SaveChanges(); }
            // An estate, its building, the building's floor and the floor's room.
            var ids = new List<long>();
            // Four items in a chain, each made a child of the one made before it; the first has no
            // parent.
            foreach (string name in new[] { "Estate", "Building", "Floor", "Room" })
            {
                ids.Add(organization.SaveLease(infoPipe, name, "Haifa"));
                // ParentContractID is set on the stored row after the save, since SaveLease takes
                // no parent.
                using (var context = new TopContractsV01Entities()) { context.Contracts.Find(ids.Last()).ParentContractID = ids.Count > 1 ? ids[ids.Count - 2] : (long?)null; context.SaveChanges(); }
            }

            // Only the top item is deleted; the assertion needs all four gone, so the deletion
            // must reach down three levels.
            ContractManager.DeleteContract(ids[0], infoPipe);
            using (var context = new TopContractsV01Entities())
                Assert.Empty(context.Contracts.Where(c => ids.Contains(c.ContractID)).Select(c => c.Name));
        }

        [Fact]
        public void DashboardOfACategoryGetsAnElementWithItsDisplayValue()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            // A dashboard for the category; GetDashboard then finds exactly one for this user and
            // category.
            DashboardResults.SaveDashboard(infoPipe, "Rents", "", organization.CategoryID);
            var manager = new SysTableCommonManager();
            var dashboard = (AlveNia.DasboardTables.DashboardC)manager.GetDashboard(userID, organization.CategoryID, "en-US", false, false).Single();
            // New = true marks the element, and its display value below, as additions for
            // SaveDashboard to insert.
            var element = new AlveNia.DasboardTables.DashboardElement { New = true, ChartTitle = "Rent", DisplaySeriesType = 4 };
            element.DashboardElementDisplayValues.Entries = new List<AlveNia.DasboardTables.DashboardElementDisplayValue> { new AlveNia.DasboardTables.DashboardElementDisplayValue { New = true, Name = "Total", Formula = "1" } };
            dashboard.DashboardElement.Entries.Add(element);
            // Saved as a list with the one dashboard that now carries the element.
            manager.SaveDashboard(infoPipe, new List<SysTableEntryBaseOfBase> { dashboard });

            // Read back through DashboardCs.Get, another path than the manager's GetDashboard, so
            // the element must really be stored.
            var saved = AlveNia.DasboardTables.DashboardCs.Get(userID, organization.CategoryID, false).Entries.Single().DashboardElement.Entries.Single();
            Assert.Equal("Rent", saved.ChartTitle);
            Assert.Equal("Total", saved.DashboardElementDisplayValues.Entries.Single().Name);
        }

        [Fact]
        public void UsersAreNotSavedWithNoSystemAdministratorLeft()
        {
            using (var context = new TopContractsV01Entities())
            {
                // A second user of the organization, unrestricted and given the organization's
                // role.
                context.Users.Add(new CyleFen.User { OrganizationIdentifier = org, AccessIdentifier = "bob" + org, FirstName = "Bob", LastName = "Lee", UICutlture = "en-US", Unrestricted = true, DefaultRoleID = roleID });
                context.SaveChanges();
            }
            InfoPipe infoPipe = TestRequest.SignIn(access);
            var manager = new SysTableCommonManager();
            // The table is read back to get the organization's first user as an entry of the Users
            // table.
            var ann = manager.GetSystemTable(SysTables.Users, infoPipe, true, true).Cast<AlveNia.SystemTables.User>().Single(u => u.ID == userID);
            ann.Deleted = true;
            // Deleting that user is refused with this exception, even with the unrestricted second
            // user in place.
            Assert.Throws<ExceptionDataAdminSaveNoSysAdminRemaining>(() => manager.SaveTable(infoPipe, new List<SysTableEntryBaseOfBase> { ann }, SysTables.Users));
        }

        [Fact]
        public void StatusIsAddedAndListed()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            // New and mapped to all, with an external ID unique to this organization.
            var status = new AlveNia.SystemTables.Status { New = true, IsMappedToAll = true, ExternalID = "SIGNED" + org };
            // Short texts are keyed by culture; the assertion reads the same "en-US" key.
            status.EntryTexts.Add("en-US", new SysTableEntryText { DescShort = "Signed " + org });
            new SysTableCommonManager().SaveTable(infoPipe, new List<SysTableEntryBaseOfBase> { status }, SysTables.Statuses);

            // Listed again through a new manager, so the status is read from the store.
            var listed = new SysTableCommonManager().GetSystemTable(SysTables.Statuses, infoPipe, false, false).Cast<AlveNia.SystemTables.Status>();
            Assert.Contains(listed, s => s.ExternalID == "SIGNED" + org && s.EntryTexts["en-US"].DescShort == "Signed " + org);
        }

        [Fact]
        public void AlertIsListedDismissedAndRecreated()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            long contractID = organization.SaveLease(infoPipe, "Lease Tiberias", "Shore");
            long doneTodoID;
            using (var context = new TopContractsV01Entities())
            {
                // An event dated today with an alert tied to it; one SaveChanges gives both their
                // IDs.
                var activity = new CyleFen.ContractActivity { ContractID = contractID, ActivityName = "Renewal", ActivityStart = DateTime.Today, UpdateDate = DateTime.Now, UpdateUserID = userID, OrganizationIdentifier = org };
                var todo = new CyleFen.ContractTodo { ContractID = contractID, ContractActivity = activity, MsgTypeID = 1, TodoDate = DateTime.Today, UpdateDate = DateTime.Now, UpdateUserID = userID, OrganizationIdentifier = org };
                context.ContractTodos.Add(todo);
                context.SaveChanges();
                // A done alert that is still open.
                var done = new CyleFen.DoneTodo { OrganizationIdentifier = org, OriginalTodoID = todo.TodoID, ActivityID = activity.ActivityID, TodoTypeID = 1, MsgTypeID = 1, UserID = userID, DoneDate = DateTime.Now };
                context.DoneTodos.Add(done);
                // A done alert for the same original, a day older and dismissed.
                context.DoneTodos.Add(new CyleFen.DoneTodo { OrganizationIdentifier = org, OriginalTodoID = todo.TodoID, ActivityID = activity.ActivityID, TodoTypeID = 1, MsgTypeID = 1, UserID = userID, DoneDate = DateTime.Now.AddDays(-1), Dismissed = true });
                context.SaveChanges();
                doneTodoID = done.DoneTodoID;
            }
            var todos = new TodosManager();
            // The list of done alerts shows only the open one; the dismissed one is left out.
            Assert.Equal(new[] { doneTodoID }, todos.GetDoneTodos(infoPipe, true).Select(t => t.DoneTodoID));
            // The alerts page: a page of the size asked, newest first, each alert with its event.
            var page = todos.GetTodos(infoPipe, new AlertPagingModel { pageSize = 1 });
            // A page size of one returns a single row.
            var row = Assert.Single(page.Key);
            // page.Value is 2 while one row came back, so the value counts both done alerts, the
            // dismissed one included; the row is the newer, open one, with its event's name and
            // date.
            Assert.Equal(new object[] { 2, doneTodoID, "Renewal", DateTime.Today }, new object[] { page.Value, row.DoneTodoID, row.EventName, row.EventDate });

            // Once dismissed, the open alert leaves the list too, which is then empty.
            todos.DoneTodoDissmiss(doneTodoID);
            Assert.Empty(todos.GetDoneTodos(infoPipe, true));

            // Makes a new alert from the done one for a week ahead and returns the new alert's ID.
            long newTodoID = todos.RecreateTodoForFuture(infoPipe, doneTodoID, DateTime.Today.AddDays(7));
            using (var context = new TopContractsV01Entities())
                Assert.Equal(DateTime.Today.AddDays(7), context.ContractTodos.Single(t => t.TodoID == newTodoID).TodoDate);
        }

        [Fact]
        public void AlerterIsActivatedThenPolled()
        {
            var jobs = new JobsServiceManager();
            Guid jobKey = Guid.NewGuid();
            // A key never activated polls as -1.
            Assert.Equal(-1, jobs.PollAlerter(org, jobKey));
            jobs.ActivateAlerter(org, jobKey);
            // Once activated, the same key polls as a positive number.
            Assert.True(jobs.PollAlerter(org, jobKey) > 0);
        }

        [Fact]
        public void CatalogIsExportedToExcelAndImportedBack()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            long catalogID, recordID;
            using (var context = new TopContractsV01Entities())
            {
                // A catalogue is an item type with IsCatalog set; its external ID carries the
                // GUID.
                var catalog = new CyleFen.ContractType { OrganizationIdentifier = org, ExternalID = "SUPPLIERS" + org, IsCatalog = true, DateCreated = DateTime.Now };
                catalog.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "en-US", DescShort = "Suppliers", NameInPlural = "Suppliers", OrganizationIdentifier = org });
                var group = new CyleFen.FieldGroup { OrganizationIdentifier = org, RolesVisibility = 1, ContractTypeVisibility = 2, ExternalID = "SUPPLIER" + org };
                group.FieldGroupsLNGs.Add(new FieldGroupsLNG { CultureId = "en-US", DescShort = "Supplier", OrganizationIdentifier = org });
                // The text field, shown first, that becomes the selector.
                var name = new CyleFen.Field { OrganizationIdentifier = org, FieldGroup = group, FieldType = (byte)FieldTypes.Text, DisplayOrder = 1, ExternalID = "SUPPLIERNAME" + org };
                name.FieldsLNGs.Add(new FieldsLNG { CultureId = "en-US", DescShort = "Name", OrganizationIdentifier = org });
                // A single-choice list field with one list item.
                var kind = new CyleFen.Field { OrganizationIdentifier = org, FieldGroup = group, FieldType = (byte)FieldTypes.ListSingle, DisplayOrder = 2, ExternalID = "SUPPLIERKIND" + org };
                kind.FieldsLNGs.Add(new FieldsLNG { CultureId = "en-US", DescShort = "Kind", OrganizationIdentifier = org });
                var local = new CyleFen.FieldListItem { OrganizationIdentifier = org, ExternalID = "LOCAL" + org };
                local.FieldListItemsLNGs.Add(new FieldListItemsLNG { CultureId = "en-US", DescShort = "Local", OrganizationIdentifier = org });
                kind.FieldListItems.Add(local);
                // Maps the group to the catalogue; adding the two fields saves group, catalogue
                // and map with them.
                group.FieldGroupsContractTypesMAPs.Add(new FieldGroupsContractTypesMAP { ContractType = catalog, OrganizationIdentifier = org });
                context.Fields.Add(name);
                context.Fields.Add(kind);
                context.SaveChanges();
                // Set after the first save, since FieldID only exists once the field is stored.
                catalog.SelectorFieldID = name.FieldID;
                var record = new CyleFen.Contract { OrganizationIdentifier = org, Name = "", ContractTypeID = catalog.ContractTypeID, DateCreated = DateTime.Now, ContractUpdateDetail = new ContractUpdateDetail { UpdateDate = DateTime.Now, UpdateUserID = userID } };
                record.ContractFields.Add(new CyleFen.ContractField { OrganizationIdentifier = org, FieldGroupID = group.FieldGroupID, FieldID = name.FieldID, RecordCounter = 1, FieldValue = "Acme" });
                // A list field stores the chosen list item's ID as text.
                record.ContractFields.Add(new CyleFen.ContractField { OrganizationIdentifier = org, FieldGroupID = group.FieldGroupID, FieldID = kind.FieldID, RecordCounter = 1, FieldValue = local.FieldListItemID.ToString() });
                context.Contracts.Add(record);
                context.SaveChanges();
                catalogID = catalog.ContractTypeID; recordID = record.ContractID;
            }
            // Cleared alone, a cached entry is built again when it is first read.
            ApplicationCachedData.ClearCachedData();
            // Reading the map after ClearCachedData rebuilds it, and the new catalogue is in it.
            Assert.Contains(catalogID, ApplicationCachedData.CatalogFieldGroupsMap.Select(m => m.ContractTypeID));
            ApplicationCachedData.reInitCacheData();
            var file = new MemoryStream();
            // Saved to memory and opened again, as a user's file would be.
            new DataExportManager().GetCatalogExcelWorkSheet(catalogID, true, "en-US").SaveAs(file);
            var workbook = new ClosedXML.Excel.XLWorkbook(file);
            // Row 2, column 2 of the export sheet holds the first record's name, below the header
            // row.
            Assert.Equal("Acme", workbook.Worksheet("Export Data").Cell(2, 2).GetString());

            // A row whose record the catalogue doesn't hold comes in as a new record of it; the rows of its records add none.
            // The selector list and the catalogue groups' models, read (and cached) before the imports, show what they save.
            Assert.Equal(new[] { "Acme" }, new CatalogService().GetSelectorFieldList(catalogID).Select(c => c.Value.Value));
            // Called only to build and cache the groups' models before the imports.
            new FieldGroupsOfCatalogsService().GetCatalogFieldGroupModels();
            // An ID that belongs to no record of the catalogue, so this row must come in as a new
            // record.
            workbook.Worksheet("Export Data").Cell(3, 1).Value = recordID + 1000;
            workbook.Worksheet("Export Data").Cell(3, 2).Value = "Globex";
            new DataImportManager().ImportCatalogFromExcel(infoPipe, workbook, true);
            var catalogs = new CatalogItemTypeService().GetCategoryTypeModels().Where(c => c.ExternalID == "SUPPLIERS" + org);
            // The import adds records to the catalogue it already has; no second catalogue with
            // that external ID appears.
            Assert.Equal(new[] { catalogID }, catalogs.Select(c => c.ContractTypeID));
            using (var context = new TopContractsV01Entities())
                Assert.Equal(new[] { "Acme", "Globex" }, context.Contracts.Where(c => c.ContractTypeID == catalogID).OrderBy(c => c.ContractID).Select(c => c.ContractFields.Select(f => f.FieldValue).FirstOrDefault()));
            // The selector list, cached before the import, now shows the new record as well.
            Assert.Equal(new[] { "Acme", "Globex" }, new CatalogService().GetSelectorFieldList(catalogID).Select(c => c.Value.Value));

            // Under a new external ID, from Excel and from JSON, the file makes a new catalogue with its fields, list items and records.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(new DataExportManager().GetCatalogXMLData(catalogID, true, "en-US")).Replace(org.ToString(), "JSON" + org);
            // The first sheet's cell at row 8, column 2 is emptied; the count below expects this
            // Excel import to make a new catalogue.
            workbook.Worksheet(1).Cell(8, 2).Value = "";
            new DataImportManager().ImportCatalogFromExcel(infoPipe, workbook, true);
            new DataImportManager().ImportCatalogJson(infoPipe, Newtonsoft.Json.JsonConvert.DeserializeObject<CatalogsXML>(json), true);
            using (var context = new TopContractsV01Entities())
            {
                var copies = context.ContractTypes.Where(c => c.OrganizationIdentifier == org && c.IsCatalog == true && c.ContractTypeID != catalogID).ToList();
                // One catalogue from the Excel file and one from the JSON, beside the first.
                Assert.Equal(2, copies.Count);
                // Each copy's group carries the file's group name, and its fields are listed with their names; the JSON
                // copy's group keeps the file's external ID, the Excel copy's takes a new one (the first's stays its own).
                Assert.Equal(new[] { "SUPPLIER" + org, "SUPPLIERJSON" + org }.OrderBy(x => x), context.FieldGroups.Where(g => g.OrganizationIdentifier == org && g.ExternalID.StartsWith("SUPPLIER")).Select(g => g.ExternalID).ToList().OrderBy(x => x));
                var models = new FieldGroupsOfCatalogsService().GetCatalogFieldGroupModels();
                foreach (var copy in copies)
                {
                    // Sorted by field type, the text field comes first and the list field second,
                    // as the indexes below expect.
                    var fields = copy.FieldGroupsContractTypesMAPs.Single().FieldGroup.Fields.OrderBy(f => f.FieldType).ToList();
                    Assert.Equal("Supplier", fields[0].FieldGroup.FieldGroupsLNGs.Single().DescShort);
                    Assert.Equal(new[] { "Name", "Kind" }, models.Single(m => m.EntryId == fields[0].FieldGroupID).Fields.OrderBy(f => f.FieldType).Select(f => f.FieldName));
                    Assert.Equal("Local", fields[1].FieldListItems.Single().FieldListItemsLNGs.Single().DescShort);
                    // Four values per copy, record by record: the first record's name and its list
                    // choice, which must be the copy's own list item ID, then the second record's
                    // name and an empty choice, a null value turned into "".
                    Assert.Equal(new[] { "Acme", fields[1].FieldListItems.Single().FieldListItemID.ToString(), "Globex", "" }, copy.Contracts.OrderBy(c => c.ContractID).ToList()
                        .SelectMany(c => fields.Select(f => c.ContractFields.Single(v => v.FieldID == f.FieldID).FieldValue ?? "")));
                }
            }
        }

        [Fact]
        public void ApplicationPreferencesAreSavedWithTheFormsValues()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            // As the preferences page's model makes the manager for them.
            var manager = new SysTableCommonManager { AppPrefs = new AppPrefs(org) };
            // The DTO starts from the current preferences, so only the organization's name
            // changes.
            manager.SaveAppPrefs(infoPipe, new AlveNia.SystemTables.AppPrefsDto(manager.AppPrefs) { OrganizationName = "Harbour " + org });
            // A new AppPrefs reads the saved preferences, so the name was stored.
            Assert.Equal("Harbour " + org, new AppPrefs(org).OrganizationName);
        }

        [Fact]
        public void ItemTypeCachesOfACultureAreRefreshedForItFromAnother()
        {
            using (var context = new TopContractsV01Entities())
            {
                // A Hebrew name for the organization's item type.
                context.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "he-IL", ContractTypeID = typeID, DescShort = "חכירה " + org, OrganizationIdentifier = org });
                context.SaveChanges();
            }
            var itemTypes = new ItemTypeService();
            Thread.CurrentThread.CurrentCulture = new CultureInfo("he-IL");
            // Read under he-IL, the name list holds the Hebrew name.
            Assert.Contains(new KeyValuePair<long, string>(typeID, "חכירה " + org), itemTypes.GetItemTypeAndCategoryNames());

            // Renamed in Hebrew by a user working in English.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            using (var context = new TopContractsV01Entities())
            {
                context.ContractTypesLNGs.Single(l => l.ContractTypeID == typeID && l.CultureId == "he-IL").DescShort = "שכירות " + org;
                context.SaveChanges();
            }
            // Taken before the refreshes, to see which of them rebuilds the he-IL cache.
            string hebrewTime = itemTypes.GetLastTime("he-IL");
            itemTypes.RefreshCache("en-US");
            // Refreshing the en-US cache leaves the he-IL one as it was.
            Assert.Equal(hebrewTime, itemTypes.GetLastTime("he-IL"));
            itemTypes.RefreshCache("he-IL");
            // Refreshing he-IL itself rebuilds it, and its time changes.
            Assert.NotEqual(hebrewTime, itemTypes.GetLastTime("he-IL"));

            Thread.CurrentThread.CurrentCulture = new CultureInfo("he-IL");
            // Under he-IL again, the list now holds the new Hebrew name.
            Assert.Contains(new KeyValuePair<long, string>(typeID, "שכירות " + org), itemTypes.GetItemTypeAndCategoryNames());
        }

        [Fact]
        public void WordAddInPollsTheBookmarksAddedOnce()
        {
            var service = new DaltaLor.Services.WordConnect();
            // A bookmark with an ID is queued as a command.
            Assert.True(service.AddBookmark("Premises", "Haifa office"));
            // One with an empty ID is refused and not queued.
            Assert.False(service.AddBookmark("", "no bookmark"));

            // A new WordConnect instance still sees the command, so the queue is shared across
            // instances; exactly one command is waiting.
            var command = Assert.Single(new DaltaLor.Services.WordConnect().PollCommands());
            Assert.Equal(new[] { "AddBookmark", "Premises", "Haifa office" }, new[] { command.Command, command.BookmarkId, command.Content });
            // Polling takes the command off the queue, so the next poll finds none.
            Assert.Empty(new DaltaLor.Services.WordConnect().PollCommands());
        }
    }
}
