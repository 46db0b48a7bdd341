using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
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
        [OperationContract, FaultContract(typeof(Error))]
        DralaLix.SystemTable ReadSysTable(CommonTables commonTable, string accessIdentifier, bool IncludeInactiveEntries);
    }

    /// <summary>
    /// ObreVia's jobs (services, Excel report and import, alerter) on a fresh organization of the
    /// services tests' own SQLite database (set as the tests set it for the process). The licence
    /// is set by the test itself: no key is made.
    /// </summary>
    public class ServicesTests : IDisposable
    {
        readonly Guid org = Guid.NewGuid();
        readonly string access;
        readonly long typeID, statusID, groupID, fieldID;
        readonly TestOrganization organization;

        public ServicesTests()
        {
            // Once a request context exists, Mono's System.Web reads configuration from a web root
            // (none here), so the test project's own settings are read first.
            _ = BelneVio.Configuration.ConfigurationProvider.Default;
            TestDatabase.Use("TopContractsV01EntitiesTestSE", "TopContractsServices.db");
            // A service call leaves its caller's impersonation in the process for a few seconds:
            // the sign-ins here are the web application's, with no impersonation.
            Environment.SetEnvironmentVariable("98F4B44F-1365-4B56-9B03-DFC0616FF429", null);
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            access = "dan" + org;
            organization = new TestOrganization(org, access, "Dan");
            typeID = organization.TypeID; statusID = organization.StatusID; groupID = organization.GroupID; fieldID = organization.FieldID;
            TestRequest.SetValidLicence(org);
            // The tables the reports read are cached across organizations: start from the database.
            new CacheService().LastAppRestarted = org.ToString();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("98F4B44F-1365-4B56-9B03-DFC0616FF429", null);
            BelneVio.Tests.SetConnectionString("name=TopContractsV01Entities");
        }

        [Fact]
        public void SystemTableIsReadThroughTheServiceWithTheCallersAccessIdentifier()
        {
            DralaLix.SystemTable statuses = null;
            FaultException<Error> fault = null;
            // Mono's WCF leaves an ambient transaction on the thread that opens a service host,
            // which breaks the database work done there later: host and client get a thread of
            // their own.
            var thread = new Thread(() =>
            {
                var address = new Uri("http://127.0.0.1:47180/SystemTables.svc");
                using (var host = new ServiceHost(typeof(SystemTables), address))
                {
                    host.AddServiceEndpoint(typeof(SystemTables), new BasicHttpBinding(), "");
                    host.Open();
                    var factory = new ChannelFactory<ISystemTablesClient>(new BasicHttpBinding(), new EndpointAddress(address));
                    ISystemTablesClient client = factory.CreateChannel();
                    statuses = client.ReadSysTable(CommonTables.Statuses, access, false);
                    try { client.ReadSysTable(CommonTables.Statuses, "nobody" + org, false); }
                    catch (FaultException<Error> e) { fault = e; }
                    factory.Close();
                }
            });
            thread.Start();
            thread.Join();

            Assert.Contains(statuses.Records, r => r.ShortDescription == "Open " + org);
            Assert.Equal((int)ErrorCodes.AuthenticationFailed, fault.Detail.Code);
        }

        [Fact]
        public void ContractSaveRejectedByAnExtensionGivesItsMessageBack()
        {
            long id = organization.SaveLease(TestRequest.SignIn(access), "Closed lease Dor", "Beach");
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActionExtensions");
            Directory.CreateDirectory(folder);
            try
            {
                var options = new CompilerParameters(new[] { "System.dll", "System.Core.dll", typeof(DralaLix.ContractExtensionBase).Assembly.Location, typeof(InfoPipe).Assembly.Location },
                    Path.Combine(folder, "ClosedLeaseGuard.dll"));
                Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(options, ExtensionsTests.extensionSource).Errors);
                // The service's manager reads the extensions folder when it is made.
                Contracts.ActExtManager = new ZalraNor.ActionExtensionsManager();

                var service = new Contracts();
                DralaLix.Contract contract = service.GetContract(access, id);
                contract.ContractProperties.Description = "Moved";
                ActionResultsWithID result = service.SaveContract(access, contract);

                Assert.Equal(-1, result.ResultID);
                Assert.Contains("Closed leases stay as they are", result.ErrorMessagesText());
                using (var context = new TopContractsV01Entities())
                    Assert.Null(context.Contracts.Single(c => c.ContractID == id).Description);
            }
            finally
            {
                Directory.Delete(folder, true);
                Contracts.ActExtManager = new ZalraNor.ActionExtensionsManager();
            }
        }

        [Fact]
        public void ExcelReportIsFilledFromATableTemplate()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            long id = organization.SaveLease(infoPipe, "Lease Acre", "Old port");
            var template = new XLWorkbook();
            IXLWorksheet sheet = template.AddWorksheet("Template");
            // Section keys on row 2 (properties -100, then the field group), field keys on row 3,
            // names on row 6; data from row 7 on.
            sheet.Cell(2, 2).Value = -100;
            sheet.Cell(2, 5).Value = groupID;
            sheet.Cell(3, 2).Value = -101;
            sheet.Cell(3, 3).Value = -103;
            sheet.Cell(3, 4).Value = -106;
            sheet.Cell(3, 5).Value = fieldID;
            sheet.Cell(6, 2).Value = "ID";
            // A stored template is read from the templates folder; the report goes to the export folder.
            Directory.CreateDirectory(new StorageManager().DocTemplatesPath);
            template.SaveAs(Path.Combine(new StorageManager().DocTemplatesPath, org + ".xlsx"));
            var stored = new CyleFen.MSOfficeTemplate { OrganizationIdentifier = org, Name = "Leases", FilePath = org + ".xlsx", MSOfficeTemplateType = 2, MSOfficeFileType = 1 };
            using (var context = new TopContractsV01Entities()) { context.MSOfficeTemplates.Add(stored); context.SaveChanges(); }
            AlveNia.MSOfficeTemplate.GetMSOfficeTemplateFilePathByID(stored.ID, out string templatePath);

            XLWorkbook report = new ExcelTemplatedReporter().ReportFromTableTemplate(new XLWorkbook(templatePath), new List<long> { id }, infoPipe, "http://127.0.0.1/");
            string reportPath = new DataExportManager().GetFilePath("Report-" + org, "xlsx");
            report.SaveAs(reportPath);
            IXLWorksheet read = new XLWorkbook(reportPath).Worksheet(1);

            // The four key rows are gone: names on row 2, the contract on row 3.
            Assert.Equal("ID", read.Cell(2, 2).GetString());
            Assert.Equal(id.ToString(), read.Cell(3, 2).GetString());
            Assert.Equal("Lease Acre", read.Cell(3, 3).GetString());
            Assert.Equal("http://127.0.0.1/Contract/ViewMode?contractID=" + id, read.Cell(3, 3).Hyperlink.ExternalAddress.ToString());
            Assert.Equal("Open " + org, read.Cell(3, 4).GetString());
            Assert.Equal("Old port", read.Cell(3, 5).GetString());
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
                context.SaveChanges();
                context.AppSettings.Single(a => a.OrganizationIdentifier == org).DefaultCurrencyId = currency.CurrencyID;
                context.SaveChanges();
            }
            InfoPipe infoPipe = TestRequest.SignIn(access);
            var book = new XLWorkbook();
            IXLWorksheet sheet = book.AddWorksheet("Items");
            sheet.Cell(2, 2).Value = -100;
            sheet.Cell(2, 5).Value = -600;
            sheet.Cell(2, 6).Value = groupID;
            sheet.Cell(3, 2).Value = -103;
            sheet.Cell(3, 3).Value = -105;
            sheet.Cell(3, 4).Value = -106;
            sheet.Cell(3, 5).Value = -603;
            sheet.Cell(3, 6).Value = fieldID;
            foreach (int row in new[] { 7, 8 })
            {
                sheet.Cell(row, 2).Value = "Imported " + row + " " + org;
                sheet.Cell(row, 3).Value = "Lease " + org;
                sheet.Cell(row, 4).Value = "Open " + org;
                sheet.Cell(row, 6).Value = "Dock " + row;
            }
            string fileName = org + ".xlsx";
            Directory.CreateDirectory(new StorageManager().TempFilePath);
            book.SaveAs(Path.Combine(new StorageManager().TempFilePath, fileName));

            var results = new ImportTableTypeExcelContract().ImportTableTypeContractExcel(infoPipe, fileName);

            Assert.All(results, r => Assert.True(r.IsSuccess, r.Message));
            using (var context = new TopContractsV01Entities())
            {
                var imported = context.Contracts.Where(c => c.OrganizationIdentifier == org).OrderBy(c => c.Name).ToList();
                Assert.Equal(new[] { "Imported 7 " + org, "Imported 8 " + org }, imported.Select(c => c.Name));
                Assert.All(imported, c => Assert.Equal(typeID, c.ContractTypeID));
                Assert.All(imported, c => Assert.Equal(statusID, c.StatusID));
                Assert.Equal(new[] { "Dock 7", "Dock 8" }, imported.Select(c => c.ContractFields.Single(f => f.FieldValue != null).FieldValue));
            }
        }

        [Fact]
        public void AlertIsComposedInTheRecipientsCultureAndMailed()
        {
            InfoPipe infoPipe = TestRequest.SignIn(access);
            long contractID = organization.SaveLease(infoPipe, "Lease Jaffa", "Clock tower");
            long recipientID, msgTypeID;
            using (var context = new TopContractsV01Entities())
            {
                if (!context.Languages.Any(l => l.CultureId == "en-GB"))
                    context.Languages.Add(new CyleFen.Language { CultureId = "en-GB", OrganizationIdentifier = org, Locked = true, LanguageName = "English", LocationName = "UK", LanguageNameAtLanguage = "English", LocationNameAtLanguage = "UK" });
                var recipient = new CyleFen.User { OrganizationIdentifier = org, AccessIdentifier = "eve" + org, FirstName = "Eve", LastName = "Gold", eMail1 = "eve@example.test", UICutlture = "en-GB" };
                var msgType = new CyleFen.MsgType { OrganizationIdentifier = org, IncludeNameSubject = true };
                context.Users.Add(recipient);
                context.MsgTypes.Add(msgType);
                context.SaveChanges();
                recipientID = recipient.UserID; msgTypeID = msgType.MsgTypeID;
            }
            var alerter = new Alerter();
            var message = alerter.CreateMessage(org, recipientID, msgTypeID, "Renewal", "Sign again", new DateTime(2027, 3, 21), contractID);
            Assert.Contains("Renewal", message.Subject);
            Assert.Contains("21/03/2027", message.Subject);
            Assert.Contains("Lease Jaffa", message.Subject);

            using (var sink = new SmtpSink(42525))
            {
                alerter.SendEmailToUser(org, recipientID, message.Subject, message.Body);
                Assert.Contains("eve@example.test", sink.Recipients);
                Assert.Contains("21/03/2027", sink.Data);
            }
        }
    }
}
