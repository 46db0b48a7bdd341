/*
 * Tests that a stored contract survives conversion into the DralaLix service objects and back,
 * that deleting group records empties the first record, that a contract merges into a Word
 * template, and that a runtime-compiled action extension is loaded and run. The constructor builds
 * a fresh organization keyed by a new GUID, adds a list field and an integer field to its group,
 * refreshes the caches, signs in, and saves one contract. Each test then works from that
 * contract's reloaded form in the stored field. The caches are rebuilt after the fields are
 * inserted and before the contract is created, so the contract is made and read with them.
 */
using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using AlbeRio;
using AlveNia;
using BelneVio;
using CyleFen;
using DralaLix;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.CSharp;
using TopContractsBLBase;
using Xunit;
using ZalraNor;

namespace Tests
{
    /// <summary>
    /// The service objects (DralaLix) made from a stored contract, and the action extensions
    /// (ZalraNor) run on its save, on the extensions tests' own SQLite database (set as the tests
    /// set it for the process). The licence is set by the test itself: no key is made.
    /// </summary>
    public class ExtensionsTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance. Names and external IDs below append it, so rows left
        /// by other runs in the same database file do not collide with this run's rows.
        /// </summary>
        readonly Guid org = Guid.NewGuid();
        /// <summary>
        /// Database-assigned keys, read back in the constructor. Being readonly, they can only be
        /// set there.
        /// </summary>
        readonly long userID, roleID, groupID, fieldID, berthFieldID, northID, rentFieldID;
        readonly InfoPipe infoPipe;
        /// <summary>
        /// The contract as reloaded after its first save, so its fields carry stored values. Tests
        /// change this instance, but xUnit makes a new class instance for each test, so one test's
        /// changes do not reach another.
        /// </summary>
        readonly AlveNia.Contract stored;

        public ExtensionsTests()
        {
            TestDatabase.Use("TopContractsV01EntitiesTestME", "TopContractsExtensions.db");
            // The thread runs as en-US, the culture of the LNG rows added below, so
            // culture-dependent lookups and formatting match them.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            var organization = new TestOrganization(org, "eve" + org, "Eve");
            userID = organization.UserID; roleID = organization.RoleID; groupID = organization.GroupID; fieldID = organization.FieldID;
            using (var context = new TopContractsV01Entities())
            {
                // A single-choice list field in the same group as the organization's text field.
                // Display orders 2 and then 3 place it before the rent field.
                var berth = new CyleFen.Field { OrganizationIdentifier = org, FieldGroupID = groupID, FieldType = (byte)FieldTypes.ListSingle, DisplayOrder = 2 };
                // The item is linked to berth through its Field navigation, so adding the item
                // inserts the field as well. That is why berth itself is never added to the
                // context.
                var north = new CyleFen.FieldListItem { OrganizationIdentifier = org, Field = berth, ExternalID = "NORTH" + org };
                north.FieldListItemsLNGs.Add(new FieldListItemsLNG { CultureId = "en-US", DescShort = "North", OrganizationIdentifier = org });
                context.FieldListItems.Add(north);
                var rent = new CyleFen.Field { OrganizationIdentifier = org, FieldGroupID = groupID, FieldType = (byte)FieldTypes.Integer, DisplayOrder = 3 };
                rent.FieldsLNGs.Add(new FieldsLNG { CultureId = "en-US", DescShort = "Rent", OrganizationIdentifier = org });
                context.Fields.Add(rent);
                // The keys exist only after SaveChanges has inserted the rows, which is why the
                // IDs are read on the next line.
                context.SaveChanges();
                berthFieldID = berth.FieldID; northID = north.FieldListItemID; rentFieldID = rent.FieldID;
            }
            // As the administration pages do after a field group is saved.
            new FieldGroupsOfItemsService().RefreshCache("en-US");
            // Rebuilt after the new fields exist, so lookups by field ID in the tests below find
            // them.
            ApplicationCachedData.reInitCacheData();

            TestRequest.SetValidLicence(org);
            // The InfoPipe from this sign-in is the caller identity passed to every
            // ContractManager and extension call below.
            infoPipe = TestRequest.SignIn("eve" + org);

            // Creating only makes the contract. Its field values are filled on the loaded object
            // and saved, and then it is loaded again so stored holds what the database returns.
            long id = ContractManager.CreateContract(infoPipe, "Lease Acre", organization.TypeID, organization.StatusID);
            stored = ContractManager.GetContract(id, infoPipe, new ContractSectionPaging().SetDontPage(), out var r, out var p);
            var fields = stored.ContractFieldGroups.Single(g => g.EntryId == groupID).ContractFields;
            fields.Single(f => f.EntryId == fieldID).FieldValue = "Old port";
            // A list field stores the chosen item's key as text, here the North item's ID.
            fields.Single(f => f.EntryId == berthFieldID).FieldValue = northID.ToString();
            // Rent starts as the text 0, which the round trip in the first test expects back.
            fields.Single(f => f.EntryId == rentFieldID).FieldValue = "0";
            ContractManager.SaveContract(stored, infoPipe);
            stored = ContractManager.GetContract(id, infoPipe, new ContractSectionPaging().SetDontPage(), out r, out p);
        }

        public void Dispose()
        {
            // Points the shared connection back at the default named connection string, so tests
            // in other classes do not keep using this file.
            BelneVio.Tests.SetConnectionString("name=TopContractsV01Entities");
        }

        [Fact]
        public void ServiceContractCarriesTheStoredFieldsAndUsers()
        {
            // Wraps the DAL contract in the service-side object model that extensions receive.
            var contract = new DralaLix.Contract(stored);

            Assert.Equal("Lease Acre", contract.ContractProperties.Name);
            // The group is found among the multi-record groups, and its one record maps field IDs
            // to typed field objects. The cast to TextField fails the test if the field comes back
            // as another type.
            var field = (TextField)contract.MultipleRecordGroups[groupID].Records.Single().Value[fieldID];
            Assert.Equal("Old port", field.FieldValue);
            Assert.Equal("PREMISES" + org, field.ExternalID);
            var berth = (ListField)contract.MultipleRecordGroups[groupID].Records.Single().Value[berthFieldID];
            // From the stored item ID alone, the list field resolves both the en-US short
            // description and the item's external ID.
            Assert.Equal(new[] { "North", "NORTH" + org }, new[] { berth.DisplayValue, berth.ListItemExternalID });
            // The option list as the field group pages, the dashboard and the advanced search read it.
            Assert.Equal(new long?[] { northID }, AlveNia.SystemTables.Field.GetFieldByID(berthFieldID).FieldListItems.Entries.Select(i => i.ID));
            // Resolves the same item text through the field ID, the item ID and an explicit
            // culture, not through a contract.
            Assert.Equal("North", AlveNia.SystemTables.Field.GetValueOfListTypeFieldByID(berthFieldID, northID, "en-US"));
            Assert.Contains(berthFieldID, new ListTypeFieldService().GetAllListTypeFieldWithCacheKey().Select(k => k.Key));
            var user = contract.ContractUsers.Single();
            Assert.Equal(userID, user.UserId);
            Assert.Equal(roleID, user.RoleID);

            // Converts back to the DAL model. The text value, the rent's literal 0 and the user
            // entry must all survive unchanged.
            AlveNia.Contract back = contract.GetDALContractObject();
            Assert.Equal("Old port", back.ContractFieldGroups.Single().ContractFields.Single(f => f.EntryId == fieldID).FieldValue);
            Assert.Equal("0", back.ContractFieldGroups.Single().ContractFields.Single(f => f.EntryId == rentFieldID).FieldValue);
            Assert.Equal(userID, back.ContractUsers.Single().EntryId);
        }

        [Fact]
        public void DeletingARecordAndThenTheFirstLeavesTheGroupItsFirstRecordEmptied()
        {
            AlveNia.Contract contract = stored;
            var fields = contract.ContractFieldGroups.Single(g => g.EntryId == groupID).ContractFields;
            // Copies every field of the group into a second record. ToList runs the Select first,
            // because adding to fields while it is still being enumerated would throw.
            fields.AddRange(fields.Select(f => new AlveNia.ContractField { New = true, EntryId = f.EntryId, RecordCounter = 2, FieldValue = "Pier" }).ToList());
            // Record 2 is deleted first. Each call takes the contract by ref, so it may replace
            // the local variable.
            new ContractFieldGroups().DeleteRecordOfFieldsFromGroup(groupID, 2, ref contract);
            new ContractFieldGroups().DeleteRecordOfFieldsFromGroup(groupID, 1, ref contract);
            // Only the original record-1 fields are checked. Deleting the last remaining record
            // keeps its fields, unflagged, but sets the counter to -999999 and empties the value.
            Assert.All(fields.Where(f => f.RecordCounter != 2), f => Assert.Equal(new object[] { false, -999999L, "" }, new object[] { f.Deleted, f.RecordCounter, f.FieldValue }));
        }

        [Fact]
        public void ContractIsMergedIntoAWordTemplateWithTheFieldsOfItsGroup()
        {
            var storage = new TopContractsStorage.StorageManager();
            Directory.CreateDirectory(storage.DocTemplatesPath);
            Directory.CreateDirectory(storage.TempFilePath);
            // The file name carries org, so each run writes its own template.
            string templateFile = "Lease" + org + ".docx";
            using (var created = WordprocessingDocument.Create(Path.Combine(storage.DocTemplatesPath, templateFile), DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var main = created.AddMainDocumentPart();
                string tag = "group&id=" + groupID;
                // The hyperlink's text and its relative target both hold the group tag with
                // groupID. The relationship is added as external, and its Id ties the Hyperlink
                // element to that target, which is where the merge is expected to place the
                // group's table.
                main.Document = new Document(new Body(new Paragraph(new Hyperlink(new Run(new Text(tag))) { Id = main.AddHyperlinkRelationship(new Uri(tag, UriKind.Relative), true).Id })));
            }
            // The templates index maps the name passed to MergeContractInWordDoc below to this
            // file.
            File.WriteAllText(Path.Combine(storage.DocTemplatesPath, "Templates.xml"), "<Templates><Template><FileName>" + templateFile + "</FileName><TemplateName>Lease " + org + "</TemplateName><TemplateDescription>Lease</TemplateDescription></Template></Templates>");
            // A group of several records, as the administration pages store it.
            using (var context = new TopContractsV01Entities())
            {
                // With SingleRecord false the group is multi-record, and the merge lays it out as
                // a table under a header row.
                context.FieldGroups.Find(groupID).SingleRecord = false;
                // The rent in a currency named in Hebrew alone.
                context.Fields.Find(rentFieldID).FieldType = (byte)FieldTypes.Currency;
                var shekel = new CyleFen.Currency { OrganizationIdentifier = org };
                shekel.CurrenciesLNGs.Add(new CurrenciesLNG { CultureId = "he-IL", DescShort = "Shekel", OrganizationIdentifier = org });
                context.Currencies.Add(shekel);
                context.SaveChanges();
                // Only the in-memory contract gets the currency. It is not saved, and the merge
                // reads it from stored.
                stored.ContractFieldGroups.Single(g => g.EntryId == groupID).ContractFields.Single(f => f.EntryId == rentFieldID).FieldCurrencyID = shekel.CurrencyID;
            }
            new FieldGroupsOfItemsService().RefreshCache("en-US");
            // The caches are rebuilt after these database changes, so the merge sees the
            // multi-record group and the currency field.
            ApplicationCachedData.reInitCacheData();

            // Returns the merged file's name, which is then opened from the temp folder.
            string merged = new ContractManager().MergeContractInWordDoc(infoPipe, stored, "Lease " + org);
            using (var document = WordprocessingDocument.Open(Path.Combine(storage.TempFilePath, merged), false))
            {
                // The names head the table, and the record's values stand in the row under them.
                var rows = document.MainDocumentPart.Document.Body.Descendants<TableRow>().ToList();
                // One header row plus one row for the group's single record.
                Assert.Equal(2, rows.Count);
                foreach (string name in new[] { "Premises", "Rent" })
                    Assert.Contains(name, rows[0].InnerText);
                foreach (string value in new[] { "Old port", "North" })
                    Assert.Contains(value, rows[1].InnerText);
            }
        }

        /// <summary>
        /// Source for an extension that both test classes compile at runtime. Its modify hook calls
        /// the base first and passes on a refusal from it. It then refuses any contract whose name
        /// starts with Closed, setting error texts in en-US and he-IL; otherwise it sets completion
        /// texts carrying the user's first name. Its create hook adds a completion text holding the
        /// new contract's ID.
        /// </summary>
        internal const string extensionSource = @"
using System;
using System.Collections.Generic;
using DralaLix;

public class ClosedLeaseGuard : ContractExtensionBase
{
    public ClosedLeaseGuard() : base(new Guid(""6f1c2d3e-4a5b-4c6d-8e7f-9a0b1c2d3e4f""), ""Closed lease guard"", 1, ""he-IL"", new List<string> { ""he-IL"", ""en-US"" }) { }

    public override bool BeforeModifyContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, ref Contract ContractToModify)
    {
        if (!base.BeforeModifyContract(processID, ParentProcessID, exInfo, ref ContractToModify))
            return false;
        if (ContractToModify.ContractProperties.Name.StartsWith(""Closed""))
        {
            SetErrorMessage(""Closed leases stay as they are"", ""en-US"");
            SetErrorMessage(""חוזה סגור אינו משתנה"", ""he-IL"");
            return false;
        }
        SetCompletionMessage(""Checked for "" + exInfo.User.FirstName, ""en-US"");
        SetCompletionMessage(""נבדק עבור "" + exInfo.User.FirstName, ""he-IL"");
        return true;
    }

    public override void AfterCreateContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, string ContractName, long ContractTypeID, long ContractStatusID, long ContractIDCreated)
    {
        base.AfterCreateContract(processID, ParentProcessID, exInfo, ContractName, ContractTypeID, ContractStatusID, ContractIDCreated);
        SetCompletionMessage(""Created #"" + ContractIDCreated, ""en-US"");
    }
}";

        [Fact]
        public void ExtensionFromTheFolderRunsOnASaveAndAnswersInTheUsersCulture()
        {
            // With no private bin path (a console or test host) the manager reads the assemblies
            // under the application's base folder.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActionExtensions");
            // Created before compiling, because the compiler writes the DLL straight into it.
            Directory.CreateDirectory(folder);
            try
            {
                // References the assemblies of ContractExtensionBase and InfoPipe by their loaded
                // locations, so the extension binds to the same builds the test runs with.
                var options = new CompilerParameters(new[] { "System.dll", "System.Core.dll", typeof(ContractExtensionBase).Assembly.Location, typeof(InfoPipe).Assembly.Location },
                    Path.Combine(folder, "ClosedLeaseGuard.dll"));
                CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, extensionSource);
                // Any compile error fails the test here, before the manager looks for the DLL.
                Assert.Empty(compiled.Errors);

                // The manager is made only after the DLL exists, because it reads the folder when
                // it is constructed.
                var manager = new ActionExtensionsManager();
                // Only overridden hooks count as implemented. The extension overrides the modify
                // and create hooks but not the delete hook.
                Assert.Contains(ActionParts.BeforeModifyContract, manager.ImplementedActionParts);
                Assert.DoesNotContain(ActionParts.BeforeDeleteContract, manager.ImplementedActionParts);

                var exInfo = new ExecutionInfo(infoPipe);
                var contract = new DralaLix.Contract(stored);
                // The name is still Lease Acre, so the extension passes it and returns true.
                Assert.True(manager.BeforeModifyContract(Guid.NewGuid(), null, exInfo, ref contract));
                // Completion messages are looked up by the user's default culture. The single
                // entry holds the one message part set for that culture.
                Assert.Equal("Checked for Eve", manager.GetCompletionMessages(infoPipe.User.DefaultCultureIdentifier).Single().Value.ActionExtensionMessageParts.Single().Message);
                // With no refusal there are no error messages, and the lookup returns null rather
                // than an empty set.
                Assert.Null(manager.GetErrorMessages(infoPipe.User.DefaultCultureIdentifier));
                // A refusal reaches the pages with the extension's own text.
                contract.ContractProperties.Name = "Closed lease";
                // Renaming the contract so it starts with Closed triggers the refusal.
                Assert.False(manager.BeforeModifyContract(Guid.NewGuid(), null, exInfo, ref contract));
                // ActionResults turns the manager's errors into an aggregate exception. Its single
                // inner message ends with a separator followed by the extension's en-US text.
                Assert.EndsWith(" - Closed leases stay as they are", new ObreVia.ActionResults("Save", manager, "en-US").GetExceptionFromErrors().InnerExceptions.Single().Message);
            }
            finally
            {
                // Deleting the folder in finally keeps the extension out of managers built later
                // in the process, even when an assertion has failed.
                Directory.Delete(folder, true);
            }
        }
    }
}
