/*
 * Exercises ObreVia's services and jobs against a fresh organization. System tables and catalogues
 * are read, written, exported and imported; action extensions run through the Contracts service;
 * Excel reports and imports are built from template sheets; and alert mails are captured by a
 * local SMTP sink. The constructor prepares the database, culture, organization, licence and cache
 * state that every test starts from, and Dispose clears the call-context slot and the connection
 * string again. Service calls go either straight to a service object or, through CallHosted, over
 * HTTP to a host on its own thread using the client interfaces declared here. Results are captured
 * in locals and asserted only after that thread has joined.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using AlbeRio;
using BelneVio;
using ClosedXML.Excel;
using CyleFen;
using Microsoft.CSharp;
using ObreVia;
using TopContractsBLBase;
using TopContractsStorage;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The client side of ObreVia's SystemTables service, as a program on this machine declares it.
    /// </summary>
    [ServiceContract(Name = "SystemTables")]
    [XmlSerializerFormat(SupportFaults = true)]
    public interface ISystemTablesClient
    {
        /// <summary>
        /// The fault contract lets a service Error reach the client as FaultException&lt;Error&gt;,
        /// whose Detail.Code the tests compare.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        DralaLix.SystemTable ReadSysTable(CommonTables commonTable, string accessIdentifier, bool IncludeInactiveEntries);
    }

    /// <summary>
    /// The client side of ObreVia's Contracts service.
    /// </summary>
    [ServiceContract(Name = "Contracts")]
    [XmlSerializerFormat(SupportFaults = true)]
    public interface IContractsClient
    {
        /// <summary>
        /// The contract Name and serializer format are set to match the service's, so these calls
        /// map onto its operations.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        DralaLix.Contract GetContract(string accessIdentifier, long ContractID);

        /// <summary>
        /// Returns the saved contract's ID, or -1 when the save is refused as asserted below,
        /// together with the messages of that one call.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        ActionResultsWithID SaveContract(string accessIdentifier, DralaLix.Contract ContractToSave, Guid? ParentProcessID);
    }

    /// <summary>
    /// ObreVia's jobs (services, Excel report and import, alerter) on a fresh organization of the
    /// services tests' own SQLite database (set as the tests set it for the process). The licence
    /// is set by the test itself: no key is made.
    /// </summary>
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance. It is appended to names and access identifiers, so
        /// rows from other runs in the same file are not matched.
        /// </summary>
        readonly Guid org = Guid.NewGuid();
        /// <summary>
        /// The access identifier of the organization's user. The services authenticate each call by
        /// it, and an unknown identifier gives AuthenticationFailed.
        /// </summary>
        readonly string access;
        readonly long typeID, statusID, groupID, fieldID;
        /// <summary>
        /// Kept for its SaveLease helper, which the report and alert tests use.
        /// </summary>
        readonly TestOrganization organization;

        public ServicesTests()
        {
            // Once a request context exists, Mono's System.Web reads configuration from a web root
            // (none here), so the test project's own settings are read first.
            _ = BelneVio.Configuration.ConfigurationProvider.Default;
            TestDatabase.Use("TopContractsV01EntitiesTestSE", "TopContractsServices.db");
            // A service call leaves its caller's impersonation on its thread for a few seconds:
            // the sign-ins here are the web application's, with no impersonation.
            CallContext.SetData("98F4B44F-1365-4B56-9B03-DFC0616FF429", null);
            // The thread culture is en-US, the culture of the texts created below. The alert test
            // relies on the recipient's own culture taking over from it.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            access = "dan" + org;
            organization = new TestOrganization(org, access, "Dan");
            typeID = organization.TypeID; statusID = organization.StatusID; groupID = organization.GroupID; fieldID = organization.FieldID;
            // The licence is set for the new organization before any service call on it.
            TestRequest.SetValidLicence(org);
            // The tables the reports read are cached across organizations: start from the database.
            new CacheService().LastAppRestarted = org.ToString();
        }

        public void Dispose()
        {
            // Clears the same call-context slot as the constructor does, so an impersonation left
            // by this test's service calls does not carry into the next test run on this thread.
            CallContext.SetData("98F4B44F-1365-4B56-9B03-DFC0616FF429", null);
            BelneVio.Tests.SetConnectionString("name=TopContractsV01Entities");
        }

        /// <summary>
        /// Hosts the service at 127.0.0.1 on the port and makes the calls through a client of it.
        /// Mono's WCF leaves an ambient transaction on the thread that opens a service host, which
        /// breaks the database work done there later: host and client get a thread of their own.
        /// </summary>
        static void CallHosted<TService, TClient>(int port, Action<TClient> calls)
        {
            // A new thread starts with no ambient transaction, so hosting there keeps the
            // transaction off the test thread.
            var thread = new Thread(() =>
            {
                // The address is built from the port and the service type's name. Each hosted test
                // passes its own port.
                var address = new Uri("http://127.0.0.1:" + port + "/" + typeof(TService).Name + ".svc");
                using (var host = new ServiceHost(typeof(TService), address))
                {
                    // One endpoint with a default basic HTTP binding at the base address. The
                    // client factory uses the same binding, so both sides agree.
                    host.AddServiceEndpoint(typeof(TService), new BasicHttpBinding(), "");
                    host.Open();
                    var factory = new ChannelFactory<TClient>(new BasicHttpBinding(), new EndpointAddress(address));
                    // All of the test's calls run on one channel while the host is open. The host
                    // closes when the using block ends.
                    calls(factory.CreateChannel());
                    factory.Close();
                }
            });
            thread.Start();
            // Join blocks until the calls finish, so the test reads the captured results only
            // after the thread is done.
            thread.Join();
        }

        [Fact]
        public void SystemTableIsReadThroughTheServiceWithTheCallersAccessIdentifier()
        {
            DralaLix.SystemTable statuses = null;
            FaultException<Error> fault = null;
            // Both calls use one host. The first passes the organization's access identifier; the
            // second passes an unknown one, and its fault is caught and kept.
            CallHosted<SystemTables, ISystemTablesClient>(47180, client =>
            {
                statuses = client.ReadSysTable(CommonTables.Statuses, access, false);
                try { client.ReadSysTable(CommonTables.Statuses, "nobody" + org, false); }
                catch (FaultException<Error> e) { fault = e; }
            });

            // The status named for this organization must be among those returned, with inactive
            // entries excluded by the false argument.
            Assert.Contains(statuses.Records, r => r.ShortDescription == "Open " + org);
            // The fault carries the error code as an int in its detail.
            Assert.Equal((int)ErrorCodes.AuthenticationFailed, fault.Detail.Code);
            // A caller's impersonation stays with its own call: a web request just after it is its own user's.
            Assert.Equal("eve" + org, TestRequest.SignIn("eve" + org).Identity);
        }

        [Fact]
        public void SystemTablesAreWrittenAndImportedThroughTheServiceAsTheCaller()
        {
            using (var context = new TopContractsV01Entities())
            {
                // An organizational unit with only an en-US text, which ReadOrganization then
                // returns for this organization.
                var unit = new CyleFen.Organization { OrganizationIdentifier = org, DisplayOrder = 1 };
                unit.OrganizationLNGs.Add(new OrganizationLNG { CultureId = "en-US", DescShort = "Head office " + org, OrganizationIdentifier = org });
                context.Organizations.Add(unit);
                // The group gets an external ID, so the exported XML carries one that the test
                // later replaces.
                context.FieldGroups.Single(g => g.FieldGroupID == groupID).ExternalID = "GROUP" + org;
                context.SaveChanges();
            }
            DralaLix.Organization units = new SystemTables().ReadOrganization(access);
            DralaLix.Unit office = units.Records.Single(u => u.ShortDescription == "Head office " + org);
            office.ShortDescription = "Harbour office " + org;
            // Only the renamed unit is sent back, so the write covers one record, and the test
            // expects it to return 1.
            units.Records = new List<DralaLix.Unit> { office };
            Assert.Equal(1, new SystemTables().WriteOrganization(units, access));
            Assert.Contains(new SystemTables().ReadOrganization(access).Records, u => u.ShortDescription == "Harbour office " + org);

            // The field group exported to XML comes back under new external IDs.
            new SystemTables().ExportFieldGroup(groupID, "terms " + org);
            // Reads back the file that ExportFieldGroup has just written under the same name.
            AlveNia.FieldGroupsXML terms = new SystemTables().GetFieldGroupFromXML("terms " + org);
            // The group and each field get new external IDs. PREMISES plus org, for example,
            // becomes PREMISES, org, COPY, so the import is identified as a new group by those
            // IDs.
            terms.FieldGroup.ExternalID = "TERMS" + org;
            terms.FieldGroup.Fields.ForEach(f => f.ExternalID += "COPY");
            new SystemTables().SaveFieldGroupBackToXML(terms, "terms copy " + org);
            // Imported as the caller identified by access.
            new SystemTables().ImportFieldGroup("terms copy " + org, access);

            // The key of the group just imported, used to find the copied field.
            long copyID = new SystemTables().GetLastFieldGroupCreated();
            using (var context = new TopContractsV01Entities())
                Assert.Equal("PREMISES" + org + "COPY", context.Fields.Single(f => f.FieldGroupID == copyID && f.FieldGroup.ExternalID == "TERMS" + org).ExternalID);
            // The copy is found by its new external ID.
            Assert.True(new SystemTables().CheckFieldGroupExistance("TERMS" + org));

            // An unknown caller gets the fault every other operation gives.
            foreach (Action import in new Action[] { () => new SystemTables().ImportContractType("terms copy " + org, "nobody" + org),
                () => new SystemTables().ImportFieldGroup("terms copy " + org, "nobody" + org), () => new SystemTables().ImportCatalog("terms copy " + org, false, "nobody" + org) })
                Assert.Equal((int)ErrorCodes.AuthenticationFailed, Assert.Throws<FaultException<Error>>(import).Detail.Code);
        }

        [Fact]
        public void CataloguesWrittenThroughTheServiceAreReadExportedAndSynchronised()
        {
            // Both catalogues are new records with en-US texts and external IDs suffixed with org.
            var catalogs = new DralaLix.Catalogs("en-US");
            foreach (string name in new[] { "Suppliers", "Carriers" })
                catalogs.Records.Add(new DralaLix.Catalog { New = true, ExternalID = name + org, ShortDescription = name + " " + org, DisplayOrder = 1 });
            // Written as the caller. The catalogues get database IDs, which are read back on the
            // next line.
            new SystemTables().WriteCatalogs(catalogs, access);
            DralaLix.Catalog suppliers = new SystemTables().ReadCatalogs(access).Records.Single(c => c.ExternalID == "Suppliers" + org);
            // The lookup by external ID returns only the matching catalogue.
            Assert.Single(new SystemTables().ReadCatalogsByExtID("Carriers" + org, access).Records);

            // A catalogue's fields go into the field group it was made with.
            DralaLix.FieldGroups groups = new SystemTables().ReadCatalogFieldGroupsByCatalogID((int)suppliers.ID, access);
            // A new field with the temporary ID -1, which the selector below points at before the
            // field has a real key.
            groups.Records.Single().FieldsContainer.Records.Add(new DralaLix.Field { New = true, ID = -1, ExternalID = "NAME" + org, ShortDescription = "Name", FieldType = (byte)FieldTypes.Text, DisplayOrder = 1 });
            // The catalogue already exists, so it is written as an update.
            suppliers.New = false;
            // The selector is given as the new field's temporary ID. The export below shows it
            // saved as that field, named by its external ID NAME plus org.
            suppliers.SelectorField = -1;
            var written = new DralaLix.Catalogs("en-US");
            written.Records.Add(suppliers);
            new SystemTables().WriteCatalogFieldGroups(groups, written, access);
            // The real database ID of the new field, the only field in the catalogue's group. It
            // is needed as the FieldItem id in the sync data.
            long nameID = new SystemTables().ReadCatalogFieldGroupsByCatalogID((int)suppliers.ID, access).Records.Single().FieldsContainer.Records.Single().ID.Value;

            // Records are keyed and compared by field system ID, so the FieldItem id is the
            // field's database ID, and the catalogue is named by its ID.
            string definition = "<CatalogueDefinition><Catalog id=\"" + suppliers.ID + "\" name=\"Suppliers\"/><RecordKeyType>FieldSystemID</RecordKeyType><RecordCompareType>FieldSystemID</RecordCompareType></CatalogueDefinition>";
            string records = "<CatalogueSyncData><Records><Record><ExternalID>1</ExternalID><Fields><FieldItem id=\"" + nameID + "\">Acme</FieldItem></Fields></Record></Records></CatalogueSyncData>";
            // An empty string is the reply when there are no errors.
            Assert.Equal("", new SystemTables().SyncCataloguesRecords(definition, records, access, "en-US"));
            new SystemTables().ExportCatalog(suppliers.ID.Value, "suppliers " + org, true, "en-US");

            // The exported file is read back under the same name with its .xml extension.
            AlveNia.CatalogsXML exported = new SystemTables().GetCatalogFromXML("suppliers " + org + ".xml");
            Assert.Equal("NAME" + org, exported.Catalog.SelectorFieldExternalID);
            // The synced record comes back with its one field value, Acme.
            Assert.Equal("Acme", exported.CatalogRecords.Single().CatalogRecordFields.Single().FieldValue);

            // Under new external IDs the exported file makes a new catalogue with its field and record.
            string file = Path.Combine(new StorageManager().TempGalleryFilePath, "suppliers copy " + org + ".xml");
            // Every occurrence of the org GUID becomes COPY plus the GUID, so external IDs such as
            // NAME plus org turn into NAMECOPY plus org and no longer match the existing
            // catalogue. The file is written to the gallery temp folder under the name passed to
            // ImportCatalog.
            File.WriteAllText(file, new SystemTables().GetStringFromImportedXML("suppliers " + org).Replace(org.ToString(), "COPY" + org));
            new SystemTables().ImportCatalog("suppliers copy " + org, true, access);
            using (var context = new TopContractsV01Entities())
                Assert.Equal("Acme", context.ContractFields.Single(f => f.Field.ExternalID == "NAMECOPY" + org).FieldValue);
        }

        [Fact]
        public void ExtensionsRunOnTheContractsServiceAndEachReplyCarriesItsOwnMessages()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActionExtensions");
            Directory.CreateDirectory(folder);
            try
            {
                var options = new CompilerParameters(new[] { "System.dll", "System.Core.dll", typeof(DralaLix.ContractExtensionBase).Assembly.Location, typeof(InfoPipe).Assembly.Location },
                    Path.Combine(folder, "ClosedLeaseGuard.dll"));
                // Compiles the same extension source that ExtensionsTests uses. Any compile error
                // fails the test here.
                Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(options, ExtensionsTests.extensionSource).Errors);
                // The service's manager reads the extensions folder when it is made.
                Contracts.ActExtManager = new ZalraNor.ActionExtensionsManager();

                // Created through the Contracts service object directly, and the extension's
                // create hook adds a completion text with the new ID. Creation goes through even
                // though the name starts with Closed, because only the modify hook checks the
                // name.
                ActionResultsWithID created = new Contracts().CreateContract(TestRequest.SignIn(access), "Closed lease Dor", typeID, statusID, null);
                long id = created.ResultID;
                Assert.Contains("Created #" + id, created.CompletionMessagesText());
                InfoPipe infoPipe = TestRequest.SignIn(access);
                AlveNia.Contract lease = ContractManager.GetContract(id, infoPipe, new ContractSectionPaging().SetDontPage(), out var role, out var permissions);
                lease.ContractFieldGroups.Single(g => g.EntryId == groupID).ContractFields.Single(f => f.EntryId == fieldID).FieldValue = "Beach";
                // The premises field gets a value through ContractManager, so the hosted read
                // below has one to return.
                ContractManager.SaveContract(lease, infoPipe);
                // A single-record group, as the administration pages store it.
                using (var context = new TopContractsV01Entities()) { context.FieldGroups.Find(groupID).SingleRecord = true; context.SaveChanges(); }
                // The field groups are cached for the process: those of this test's database.
                AlveNia.ApplicationCachedData.reInitCacheData();

                // Filled inside the hosted calls and asserted after the thread has joined.
                ActionResultsWithID rejected = null, saved = null;
                string premises = null;
                CallHosted<Contracts, IContractsClient>(47181, client =>
                {
                    DralaLix.Contract contract = client.GetContract(access, id);
                    // The group now reads as single-record, so the field is reached through
                    // SingleRecordGroups by group ID and field ID.
                    premises = ((DralaLix.TextField)contract.SingleRecordGroups[groupID][fieldID]).FieldValue;
                    contract.ContractProperties.Description = "Moved";
                    // The name still starts with Closed, so this save is refused.
                    rejected = client.SaveContract(access, contract, null);
                    // Reloaded so the refused description change is dropped before the next save.
                    contract = client.GetContract(access, id);
                    // Renamed so the extension lets this save through.
                    contract.ContractProperties.Name = "Lease Dor";
                    contract.ContractActivities.Add(new DralaLix.ContractActivity { New = true, ActivityName = "Survey Dor", ActivityStart = new DateTime(2030, 5, 1) });
                    saved = client.SaveContract(access, contract, null);
                });

                Assert.Equal("Beach", premises);
                // -1 marks the refused save.
                Assert.Equal(-1, rejected.ResultID);
                Assert.Contains("Closed leases stay as they are", rejected.ErrorMessagesText());
                Assert.Equal(id, saved.ResultID);
                // Only this reply's completion message is present, not those from the create or
                // from the refused save.
                Assert.Equal("Checked for Dan", saved.CompletionMessages.Single().Value.ActionExtensionMessageParts.Single().Message);
                using (var context = new TopContractsV01Entities())
                {
                    CyleFen.Contract stored = context.Contracts.Single(c => c.ContractID == id);
                    // The refused description never reached the database.
                    Assert.Equal(new[] { "Lease Dor", null }, new[] { stored.Name, stored.Description });
                    // EventTypeID is not set on the new activity, so it prints as empty and leaves
                    // two spaces: Survey Dor, a space, nothing, a space, then 2030-05-01.
                    Assert.Equal(new[] { "Survey Dor  2030-05-01" }, stored.ContractActivities.Select(a => a.ActivityName + " " + a.EventTypeID + " " + a.ActivityStart.ToString("yyyy-MM-dd")));
                    // The service's save updates the group's one stored record.
                    Assert.Equal(new long?[] { 1 }, stored.ContractFields.Select(f => f.RecordCounter));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
                // The folder is deleted first, so the static manager made after it has no
                // extension left for later tests.
                Contracts.ActExtManager = new ZalraNor.ActionExtensionsManager();
            }
        }

        [Fact]
        public void ExcelReportIsFilledFromATableTemplate()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            // A saved lease whose name and premises the report row must show.
            long id = organization.SaveLease(infoPipe, "Lease Acre", "Old port");
            var template = new XLWorkbook();
            IXLWorksheet sheet = template.AddWorksheet("Template");
            // Section keys on row 2 (properties -100, then the field group), field keys on row 3,
            // names on row 6; data from row 7 on.
            sheet.Cell(2, 2).Value = -100;
            // Column 5 is keyed to the field group, and the properties section starts in column 2.
            sheet.Cell(2, 5).Value = groupID;
            // Property keys. Per the assertions, -101 gives the ID, -103 the name with a view
            // link, and -106 the status text.
            sheet.Cell(3, 2).Value = -101;
            sheet.Cell(3, 3).Value = -103;
            sheet.Cell(3, 4).Value = -106;
            sheet.Cell(3, 5).Value = fieldID;
            sheet.Cell(6, 2).Value = "ID";
            // An amount of millions with cents, in a number field of the group.
            using (var context = new TopContractsV01Entities())
            {
                // A Real field added straight to the database. Its value for the lease's first
                // record is stored as the text 1234567.89.
                var amount = new CyleFen.Field { OrganizationIdentifier = org, FieldGroupID = groupID, FieldType = (byte)FieldTypes.Real, DisplayOrder = 2 };
                context.Fields.Add(amount);
                context.SaveChanges();
                context.ContractFields.Add(new CyleFen.ContractField { OrganizationIdentifier = org, ContractID = id, FieldGroupID = groupID, FieldID = amount.FieldID, RecordCounter = 1, FieldValue = "1234567.89" });
                context.SaveChanges();
                // Its key goes in column 6 of the field-key row, next to the text field.
                sheet.Cell(3, 6).Value = amount.FieldID;
            }
            new FieldGroupsOfItemsService().RefreshCache("en-US");
            // The caches are rebuilt so the reporter knows about the new field.
            AlveNia.ApplicationCachedData.reInitCacheData();
            // A stored template is read from the templates folder; the report goes to the export folder.
            Directory.CreateDirectory(new StorageManager().DocTemplatesPath);
            // Saved in the templates folder under a relative name, which the template row stores
            // as FilePath.
            template.SaveAs(Path.Combine(new StorageManager().DocTemplatesPath, org + ".xlsx"));
            var stored = new CyleFen.MSOfficeTemplate { OrganizationIdentifier = org, Name = "Leases", FilePath = org + ".xlsx", MSOfficeTemplateType = 2, MSOfficeFileType = 1 };
            using (var context = new TopContractsV01Entities()) { context.MSOfficeTemplates.Add(stored); context.SaveChanges(); }
            // Resolves the template's full path from its row ID, which is how a stored template is
            // opened.
            AlveNia.MSOfficeTemplate.GetMSOfficeTemplateFilePathByID(stored.ID, out string templatePath);

            // The base URL becomes the prefix of each contract's view link in the report.
            XLWorkbook report = new ExcelTemplatedReporter().ReportFromTableTemplate(new XLWorkbook(templatePath), new List<long> { id }, infoPipe, "http://127.0.0.1/");
            // The export path for the report file. The report is written and reopened, so the
            // assertions read the saved workbook.
            string reportPath = new DataExportManager().GetFilePath("Report-" + org, "xlsx");
            report.SaveAs(reportPath);
            IXLWorksheet read = new XLWorkbook(reportPath).Worksheet(1);

            // The four key rows are gone: names on row 2, the contract on row 3.
            Assert.Equal("ID", read.Cell(2, 2).GetString());
            Assert.Equal(id.ToString(), read.Cell(3, 2).GetString());
            Assert.Equal("Lease Acre", read.Cell(3, 3).GetString());
            // The name cell's link is the base URL, then Contract/ViewMode, then the contract ID.
            Assert.Equal("http://127.0.0.1/Contract/ViewMode?contractID=" + id, read.Cell(3, 3).Hyperlink.ExternalAddress.ToString());
            Assert.Equal("Open " + org, read.Cell(3, 4).GetString());
            Assert.Equal("Old port", read.Cell(3, 5).GetString());
            // The amount comes back as a number rather than text, with its cents intact.
            Assert.Equal(1234567.89, read.Cell(3, 6).GetDouble());
        }

        [Fact]
        public void QuickReportsAreMadeForAnItemTypeThatShowsNoProperties()
        {
            // The item type is set to hide its properties, and the two quick reports are then
            // built for a lease of that type.
            using (var context = new TopContractsV01Entities()) { context.ContractTypes.Find(typeID).IsVisibleViewProperty = 0; context.SaveChanges(); }
            InfoPipe infoPipe = TestRequest.SignIn(access);
            long id = organization.SaveLease(infoPipe, "Lease Akko", "Wall");
            var reporter = new ExcelTemplatedReporter();
            // The page-type and table-type quick reports are each built from the same single
            // lease, and each comes back as one worksheet.
            Assert.Single(reporter.QuickReportFromPageTypeTemplate(new List<long> { id }, infoPipe, "http://127.0.0.1/").Worksheets);
            Assert.Single(reporter.QuickReportFromTableTypeTemplate(new List<long> { id }, infoPipe, "http://127.0.0.1/").Worksheets);
        }

        [Fact]
        public void ItemsAreImportedFromAnExcelTable()
        {
            using (var context = new TopContractsV01Entities())
            {
                // The group's record kind and the organization's default currency, as the
                // administration pages store them: the imported fields take them.
                context.FieldGroups.Find(groupID).SingleRecord = false;
                var currency = new CyleFen.Currency { OrganizationIdentifier = org, ExternalID = "USD" + org };
                currency.CurrenciesLNGs.Add(new CurrenciesLNG { CultureId = "en-US", DescShort = "USD", OrganizationIdentifier = org });
                context.Currencies.Add(currency);
                // The currency's key exists only after this first SaveChanges, so the default is
                // set in a second save.
                context.SaveChanges();
                context.AppSettings.Single(a => a.OrganizationIdentifier == org).DefaultCurrencyId = currency.CurrencyID;
                context.SaveChanges();
            }
            InfoPipe infoPipe = TestRequest.SignIn(access);
            var book = new XLWorkbook();
            IXLWorksheet sheet = book.AddWorksheet("Items");
            // Section keys: properties in column 2, -600 over column 5, and the field group over
            // column 6.
            sheet.Cell(2, 2).Value = -100;
            sheet.Cell(2, 5).Value = -600;
            sheet.Cell(2, 6).Value = groupID;
            sheet.Cell(3, 2).Value = -103;
            // Column 3's values name the contract type by its text and column 4's name the status.
            // The assertions expect the organization's type and status IDs.
            sheet.Cell(3, 3).Value = -105;
            sheet.Cell(3, 4).Value = -106;
            // Column 5 has a key but no values in the data rows.
            sheet.Cell(3, 5).Value = -603;
            sheet.Cell(3, 6).Value = fieldID;
            // Rows 7 and 8 hold the data, below the key rows and row 6, as in the report template.
            foreach (int row in new[] { 7, 8 })
            {
                sheet.Cell(row, 2).Value = "Imported " + row + " " + org;
                sheet.Cell(row, 3).Value = "Lease " + org;
                sheet.Cell(row, 4).Value = "Open " + org;
                sheet.Cell(row, 6).Value = "Dock " + row;
            }
            string fileName = org + ".xlsx";
            Directory.CreateDirectory(new StorageManager().TempFilePath);
            // The file is saved to the temp folder and handed to the import by name only.
            book.SaveAs(Path.Combine(new StorageManager().TempFilePath, fileName));

            var results = new ImportTableTypeExcelContract().ImportTableTypeContractExcel(infoPipe, fileName);

            // Each row's result must succeed, and its message is shown when one fails.
            Assert.All(results, r => Assert.True(r.IsSuccess, r.Message));
            using (var context = new TopContractsV01Entities())
            {
                // Ordered by name, so the two imported items compare in a fixed order.
                var imported = context.Contracts.Where(c => c.OrganizationIdentifier == org).OrderBy(c => c.Name).ToList();
                Assert.Equal(new[] { "Imported 7 " + org, "Imported 8 " + org }, imported.Select(c => c.Name));
                Assert.All(imported, c => Assert.Equal(typeID, c.ContractTypeID));
                Assert.All(imported, c => Assert.Equal(statusID, c.StatusID));
                // Each item's only non-null field value is the dock text from its row.
                Assert.Equal(new[] { "Dock 7", "Dock 8" }, imported.Select(c => c.ContractFields.Single(f => f.FieldValue != null).FieldValue));
            }
        }

        [Fact]
        public void AlertIsComposedInTheRecipientsCultureAndMailed()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            long contractID = organization.SaveLease(infoPipe, "Lease Jaffa", "Clock tower");
            // Two leases: the first is the subject of the alert, and both go into the digest.
            long otherID = organization.SaveLease(infoPipe, "Lease Acre", "Old port");
            long recipientID, msgTypeID;
            using (var context = new TopContractsV01Entities())
            {
                // Languages is queried without an organization filter, so en-GB is added only when
                // no row has it yet.
                if (!context.Languages.Any(l => l.CultureId == "en-GB"))
                    context.Languages.Add(new CyleFen.Language { CultureId = "en-GB", OrganizationIdentifier = org, Locked = true, LanguageName = "English", LocationName = "UK", LanguageNameAtLanguage = "English", LocationNameAtLanguage = "UK" });
                // The recipient's UI culture is en-GB, so the message texts are composed in it
                // rather than in the thread's en-US.
                var recipient = new CyleFen.User { OrganizationIdentifier = org, AccessIdentifier = "eve" + org, FirstName = "Eve", LastName = "Gold", eMail1 = "eve@example.test", UICutlture = "en-GB" };
                // The message type puts the contract name in the subject and body, the system code
                // in the body, and a link.
                var msgType = new CyleFen.MsgType { OrganizationIdentifier = org, IncludeNameSubject = true, IncludeNameBody = true, IncludeSysCodeBody = true, LinkInBody = true };
                // The contract type's name in en-GB, for a message composed in that culture.
                context.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "en-GB", ContractTypeID = typeID, DescShort = "Lease", OrganizationIdentifier = org });
                context.Users.Add(recipient);
                context.MsgTypes.Add(msgType);
                context.SaveChanges();
                recipientID = recipient.UserID; msgTypeID = msgType.MsgTypeID;
            }
            var alerter = new Alerter();
            // The due date is 21 March 2027. In en-GB's day-first format it shows as 21/03/2027,
            // where en-US would write 3/21/2027.
            var message = alerter.CreateMessage(org, recipientID, msgTypeID, "Renewal", "Sign again", new DateTime(2027, 3, 21), contractID);
            Assert.Contains("Renewal", message.Subject);
            Assert.Contains("21/03/2027", message.Subject);
            Assert.Contains("Lease Jaffa", message.Subject);

            // The sink listens on port 42525 and collects what is mailed while it is open. The
            // using block disposes it before the next sink opens on the same port.
            using (var sink = new SmtpSink(42525))
            {
                // Sends the composed subject and body to the recipient's stored mail address.
                alerter.SendEmailToUser(org, recipientID, message.Subject, message.Body);
                Assert.Contains("eve@example.test", sink.Recipients);
                foreach (string text in new[] { "Renewal", "Sign again", "21/03/2027", "Lease Jaffa", "Contract ID", "/Contract/ViewMode?contractID=" + contractID })
                    Assert.Contains(text, sink.Text);
                // Every placeholder is filled; only the markers in HTML comments stay.
                Assert.DoesNotMatch(@"\{\w[^}]*\}", Regex.Replace(sink.Text, "<!--.*?-->", "", RegexOptions.Singleline));
            }

            // One digest alert per lease, each with its own view link and dismiss link.
            var alerts = new[] { contractID, otherID }.Select(id => new DigestAlert { AlertTitle = "Renewal of " + id, ContractID = id.ToString(), ShowContractURL = "http://127.0.0.1/Contract/ViewMode?contractID=" + id, DismissAlertURL = "http://127.0.0.1/DismissAlert/Dismiss?todoID=" + id }).ToList();
            // The dashboard element's contract list, joined with a comma, becomes the query value
            // of the search link.
            var element = new DigestDashboardElement { ElementTitle = "Leases due", ElementCounter = 2, ContractsListForURL = contractID + "," + otherID };
            using (var sink = new SmtpSink(42525))
            {
                // Returns true when the digest has been sent.
                Assert.True(alerter.SendDigestMessage(false, org, recipientID, alerts, new List<DigestDashboardElement> { element }));
                foreach (string text in alerts.SelectMany(a => new[] { a.AlertTitle, a.ShowContractURL, a.DismissAlertURL }).Concat(new[] { "/Search/SearchSimple?contractIds=" + element.ContractsListForURL }))
                    Assert.Contains(text, sink.Text);
                // The same check as for the alert: no unfilled braces remain outside HTML
                // comments.
                Assert.DoesNotMatch(@"\{\w[^}]*\}", Regex.Replace(sink.Text, "<!--.*?-->", "", RegexOptions.Singleline));
            }
            // A save caches the system tables again in every language: the organizations' texts
            // are English only.
            using (var context = new TopContractsV01Entities())
            {
                // The recipient and the en-GB rows are removed, so later saves in this database
                // cache texts in English only.
                context.Users.Remove(context.Users.Single(u => u.UserID == recipientID));
                context.Languages.RemoveRange(context.Languages.Where(l => l.CultureId == "en-GB"));
                context.SaveChanges();
            }
        }
    }
}
