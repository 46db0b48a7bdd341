/*
 * xUnit tests that run the data layer's own classes against the SQLite test database and check the
 * stored rows or the objects read back. The constructor runs before each test. It points the data
 * layer at the test database, fixes the thread culture and builds a fresh organization with its
 * user, role, type, status, group and fields. It then adds an integer rent field and a Hebrew text
 * for the group. Most tests save leases through SaveLease, change them, and read them again
 * through a fresh Contract or a fresh context, so each check sees what was stored rather than the
 * object that was saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using AlveNia;
using AlveNia.Models.StatusModels;
using AlveNia.Models.CommonModels;
using AlveNia.Repository;
using AlveNia.SystemTables;
using BelneVio;
using CyleFen;
using Xunit;

// The test classes point the data layer at their database through one process-wide setting, and
// the data layer's classes share one SQLite file: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The data layer's jobs, through AlveNia's own classes, on the SQLite database.
    /// </summary>
    public class DataLayerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own organization GUID.
        /// Appending it to logins and ExternalIDs keeps those values unique in the one shared
        /// database file.
        /// </summary>
        readonly Guid org = Guid.NewGuid();
        /// <summary>
        /// Set once in the constructor. All of them except rentFieldID come from TestOrganization,
        /// and rentFieldID is set after the rent field is saved.
        /// </summary>
        readonly long userID, roleID, categoryID, typeID, statusID, groupID, nameFieldID, rentFieldID;

        public DataLayerTests()
        {
            // This must run before the first TopContractsV01Entities below is created, so that
            // those contexts and the data layer's own contexts use the test database.
            TestDatabase.Use();
            // The tests compare values as text, such as "14400", so the thread culture is pinned
            // instead of being left to the machine's settings.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            var organization = new TestOrganization(org, "ann" + org, "Ann");
            roleID = organization.RoleID; userID = organization.UserID; categoryID = organization.CategoryID; typeID = organization.TypeID; statusID = organization.StatusID;
            groupID = organization.GroupID; nameFieldID = organization.FieldID;
            using (var context = new TopContractsV01Entities())
            {
                // The check spans all organizations, so he-IL is added only once in the shared
                // file and stays under the organization of whichever test added it first.
                if (!context.Languages.Any(l => l.CultureId == "he-IL"))
                    context.Languages.Add(new CyleFen.Language { CultureId = "he-IL", OrganizationIdentifier = org, LanguageName = "he-IL", LocationName = "he-IL", LanguageNameAtLanguage = "he-IL", LocationNameAtLanguage = "he-IL" });
                // The read-back tests expect this field's value to come after the name field's
                // value in the group.
                var rent = new CyleFen.Field { OrganizationIdentifier = org, FieldGroupID = groupID, FieldType = (byte)FieldTypes.Integer, DisplayOrder = 2 };
                rent.FieldsLNGs.Add(new FieldsLNG { CultureId = "en-US", DescShort = "Rent", OrganizationIdentifier = org });
                context.Fields.Add(rent);
                // Gives the group a he-IL text as well, so reading the group in Hebrew has a text
                // to find.
                context.FieldGroupsLNGs.Add(new FieldGroupsLNG { FieldGroupID = groupID, CultureId = "he-IL", DescShort = "Terms", OrganizationIdentifier = org });
                context.SaveChanges();
                // FieldID is known only after SaveChanges has inserted the row.
                rentFieldID = rent.FieldID;
            }
        }

        /// <summary>
        /// Builds a new lease of the organization's type and status, owned by the test user in the
        /// test role. It has one group holding the name field ("Haifa office") and the rent field
        /// ("1200"), followed by any extra fields. It returns the ID that Save assigns.
        /// </summary>
        long SaveLease(string name, params AlveNia.ContractField[] moreFields)
        {
            var contract = new AlveNia.Contract(org, name, typeID, statusID, userID, roleID);
            var group = new ContractFieldGroup { New = true, EntryId = groupID };
            group.ContractFields.Add(new AlveNia.ContractField { New = true, EntryId = nameFieldID, FieldValue = "Haifa office" });
            group.ContractFields.Add(new AlveNia.ContractField { New = true, EntryId = rentFieldID, FieldValue = "1200" });
            // Extra fields go after the two fixed ones. The calculated-field test passes a field
            // with no value so that the read can compute it.
            group.ContractFields.AddRange(moreFields);
            contract.ContractFieldGroups.Add(group);
            return contract.Save((int)userID, false);
        }

        [Fact]
        public void ContractIsCreatedAndReadBackWithFieldsAndUsers()
        {
            long id = SaveLease("Lease Haifa");

            // The contract is read with paging off and every section included, so all fields,
            // users, docs and galleries come back.
            var read = new AlveNia.Contract(id, new ContractSectionPaging().SetDontPage(), userID, ContractSections.All);
            Assert.Equal("Lease Haifa", read.Properties.Name);
            Assert.Equal(typeID, read.Properties.ContractTypeID);
            Assert.Equal(new[] { "Haifa office", "1200" }, read.ContractFieldGroups.Single().ContractFields.Select(f => f.FieldValue));
            // The creator is stored as the contract's only user, in the role the contract was
            // built with, and is also recorded as the user who last updated it.
            var user = read.ContractUsers.Single();
            Assert.Equal(userID, user.EntryId);
            Assert.Equal(roleID, user.RoleID);
            Assert.Equal(userID, user.UpdateUserID);
            Assert.Contains(id, Contracts.GetAllContractsOfUser((int)userID));

            // Sections left out (here the users, as for a role that may not edit them) stay as stored.
            read.ContractFieldGroups.Single().ContractFields.Single(f => f.EntryId == rentFieldID).FieldValue = "1300";
            // With ContractUsers null, this Save writes only the fields, the new doc and the new
            // gallery.
            read.ContractUsers = null;
            // A new document or gallery takes the ID of its row (the business layer names its file or folder by it).
            var doc = new AlveNia.ContractDoc { New = true, DocName = "Plan" };
            read.ContractDocs.Add(doc);
            var gallery = new AlveNia.ContractGallery { New = true, GalleryName = "Site", CreatedOn = DateTime.Now };
            read.ContractGalleries.Add(gallery);
            read.Save((int)userID, false);
            var changed = new AlveNia.Contract(id, new ContractSectionPaging().SetDontPage(), userID, ContractSections.All);
            Assert.Equal(new[] { "Haifa office", "1300" }, changed.ContractFieldGroups.Single().ContractFields.Select(f => f.FieldValue));
            Assert.Equal(userID, changed.ContractUsers.Single().EntryId);
            // These checks pass only if Save writes each new row's ID back into the doc and
            // gallery objects passed to it.
            Assert.Equal(doc.EntryId, changed.ContractDocs.Single().EntryId);
            Assert.Equal(gallery.EntryId, changed.ContractGalleries.Single().EntryId);

            // An ID with no contract row makes the constructor throw
            // ExceptionDataContractReadNoSuchContract. It does not return an empty contract.
            Assert.Throws<ExceptionDataContractReadNoSuchContract>(() => new AlveNia.Contract(id + 1000, new ContractSectionPaging().SetDontPage(), userID, ContractSections.All));
        }

        [Fact]
        public void CalculatedFieldIsReadWithItsFormulaComputedFromTheContractsFields()
        {
            long yearlyFieldID;
            using (var context = new TopContractsV01Entities())
            {
                // The formula names the rent field by its ID inside {{{Field.N}}}. With rent 1200,
                // the field should read 1200 * 12 = 14400.
                var yearly = new CyleFen.Field { OrganizationIdentifier = org, FieldGroupID = groupID, FieldType = (byte)FieldTypes.CalculatedRealNumber, DisplayOrder = 3, Formula = "{{{Field." + rentFieldID + "}}} * 12" };
                context.Fields.Add(yearly);
                context.SaveChanges();
                yearlyFieldID = yearly.FieldID;
            }

            // The calculated field is saved with no value. Its value comes only from the formula
            // when the contract is read.
            long id = SaveLease("Lease with yearly rent", new AlveNia.ContractField { New = true, EntryId = yearlyFieldID });

            var read = new AlveNia.Contract(id, new ContractSectionPaging().SetDontPage(), userID, ContractSections.Fields);
            // Only the Fields section is read, and the result is expected as text with no decimal
            // part: "14400", not "14400.0".
            Assert.Equal("14400", read.ContractFieldGroups.Single().ContractFields.Single(f => f.EntryId == yearlyFieldID).FieldValue);
        }

        [Fact]
        public void AdvancedSearchIsSortedByEachColumnInTurnAndBySystemIDUnderItsHebrewName()
        {
            // a and c share a title. Ascending by title puts b ("other") before both. Descending
            // SystemID then puts c before a, on the expectation that c, saved later, has the
            // larger ID.
            long a = SaveLease("Lease same"), b = SaveLease("Lease other"), c = SaveLease("Lease same");
            var model = new AdvancedSearchPagingModel { pageSize = 10, sort = new List<Sort> { new Sort { field = "ContractsTitle", dir = "asc" }, new Sort { field = "SystemID", dir = "desc" } } };
            // Key holds the matching contract IDs in sort order. With an empty phrase, only this
            // user's three leases are expected back.
            Assert.Equal(new[] { b, c, a }, new Contracts().AdvancedFindContractsAnd(new AdvanceSearchPhrase(), false, model, "en-US", userID).Key);
            // The system ID column under its Hebrew name sorts by ID alone, so the order becomes
            // c, b, a.
            model.sort = new List<Sort> { new Sort { field = "מזההמערכת", dir = "desc" } };
            Assert.Equal(new[] { c, b, a }, new Contracts().AdvancedFindContractsAnd(new AdvanceSearchPhrase(), false, model, "en-US", userID).Key);
        }

        [Fact]
        public void CategoryGridIsSortedByEachColumnInTurnInTheDatabaseAndInMemory()
        {
            long a = SaveLease("Lease same"), b = SaveLease("Lease other"), c = SaveLease("Lease same");
            var model = new PagingModel { categoryID = (int)categoryID, pageSize = 10, sort = new List<Sort> { new Sort { field = "ContractsTitle", dir = "asc" }, new Sort { field = "SystemID", dir = "desc" } } };
            // The category grid is given the same two keys as the advanced search and is expected
            // to give the same order, b, c, a.
            Assert.Equal(new[] { b, c, a }, Contracts.GetLastTenContractsByPaging((int)userID, "en-US", model).Key);
            // The permission level sorts in memory, after the keys before it.
            model.sort.Insert(1, new Sort { field = "Authorizationlevel", dir = "asc" });
            // All three leases share one user and role, so this middle key ties every time. The
            // order stays b, c, a only if the in-memory sort keeps the title key before it and the
            // SystemID key after it.
            Assert.Equal(new[] { b, c, a }, Contracts.GetLastTenContractsByPaging((int)userID, "en-US", model).Key);
        }

        [Fact]
        public void PreferencesOfAnOrganizationAreReadAndSavedInTheirOwnRow()
        {
            // A second organization is built by hand rather than through TestOrganization, so the
            // test controls its settings row.
            Guid other = Guid.NewGuid();
            using (var context = new TopContractsV01Entities())
            {
                // A default currency named in Hebrew alone.
                var shekel = new CyleFen.Currency { OrganizationIdentifier = other };
                // The currency has a he-IL text only, so the English default culture finds no name
                // for it.
                shekel.CurrenciesLNGs.Add(new CurrenciesLNG { CultureId = "he-IL", DescShort = "Shekel", OrganizationIdentifier = other });
                context.Currencies.Add(shekel);
                context.SaveChanges();
                // A culture column padded with spaces, as a fixed-width column holds it.
                context.AppSettings.Add(new AppSetting { OrganizationIdentifier = other, OrganizationName = "Other", LicenseKey = Guid.NewGuid(), DefaultCulture = "en-US   ", DefaultCurrencyId = shekel.CurrencyID });
                context.SaveChanges();
                var prefs = new AppPrefs(other, context);
                // "English" is expected even though the stored culture is "en-US   ", so the
                // padding must not stop the culture from being matched.
                Assert.Equal("English", prefs.DefaultLanguageName);
                // There is no en-US text for the default currency, and the name is expected to be
                // null rather than falling back to the Hebrew "Shekel".
                Assert.Null(prefs.DefaultCurrencyName);
                // The caller's own context stays open.
                Applications.Get(context);
                // This query uses the same context that was passed to Applications.Get, so it
                // would fail if Get had disposed that context.
                Assert.Equal("Other", context.AppSettings.Single(s => s.OrganizationIdentifier == other).OrganizationName);

                prefs.OrganizationName = "Other renamed";
                // Save writes only this organization's row. The next block checks that the test
                // organization's "Org" name is unchanged.
                prefs.Save();
            }
            using (var context = new TopContractsV01Entities())
            {
                Assert.Equal("Other renamed", context.AppSettings.Single(s => s.OrganizationIdentifier == other).OrganizationName);
                Assert.Equal("Org", context.AppSettings.Single(s => s.OrganizationIdentifier == org).OrganizationName);
            }

            // A user read in another language for a page keeps their own when saved.
            AlveNia.SystemTables.User.GetUserById(userID, "he-IL").Save();
            // UICutlture is spelled as the column has it. It should still hold the user's own
            // en-US after a save of a copy read in he-IL.
            using (var context = new TopContractsV01Entities())
                Assert.Equal("en-US", context.Users.Find(userID).UICutlture);
        }

        [Fact]
        public void SavedIDsOfNewFieldsReplaceTheirTemporaryIDsInFormulas()
        {
            long calcID;
            using (var context = new TopContractsV01Entities())
            {
                // Negative numbers stand for fields that have no saved ID yet. Using both -1 and
                // -12 checks whole tokens: a plain text replace of "-1" would turn
                // "{{{Field.-12}}}" into the rent ID followed by "2}}}".
                var calc = new CyleFen.Field { OrganizationIdentifier = org, FieldGroupID = groupID, FieldType = (byte)FieldTypes.CalculatedRealNumber, DisplayOrder = 3, Formula = "{{{Field.-1}}} + {{{Field.-12}}}" };
                context.Fields.Add(calc);
                context.SaveChanges();
                calcID = calc.FieldID;
            }
            // The keys are the temporary IDs and the values are the saved field IDs. No
            // organization is given, so the call works on the stored formulas directly.
            AlveNia.SystemTables.Field.CorrectCalculatedFieldsFormula(new Dictionary<int, long> { { -1, rentFieldID }, { -12, nameFieldID } });
            using (var context = new TopContractsV01Entities())
                Assert.Equal("{{{Field." + rentFieldID + "}}} + {{{Field." + nameFieldID + "}}}", context.Fields.Find(calcID).Formula);
        }

        [Fact]
        public void StatusIsAddedRenamedInASecondLanguageDeactivatedAndListed()
        {
            string externalID = "OPEN" + org;
            // ListName holds one entry per culture. Its key is the culture, and its value pairs
            // the short text with the long text.
            var model = new StatusExportModel { ExternalID = externalID, IsMappedToAll = true };
            model.ListName.Add(new KeyVal<string, KeyVal<string, string>> { Key = "en-US", Value = new KeyVal<string, string> { Key = "Open", Value = "Open item" } });
            var repository = new StatusRepository();
            // Import returns one pair per model: a success flag and a message.
            Assert.True(repository.Import(new List<StatusExportModel> { model }).Single().Key);
            // A second import with the same ExternalID fails, and its message contains "Already
            // exist".
            Assert.Contains("Already exist", repository.Import(new List<StatusExportModel> { model }).Single().Value);

            Statuses statuses = Statuses.Get(true);
            AlveNia.SystemTables.Status status = statuses.Entries.Single(s => s.ExternalID == externalID);
            status.EntryTexts.Add("he-IL", new SysTableEntryText { DescShort = "פתוח" });
            status.Inactive = true;
            // One save both adds the he-IL text and deactivates the status. The en-US text from
            // the import is kept alongside the new one.
            new DataHandler(org).Save(new Statuses { Entries = new List<AlveNia.SystemTables.Status> { status } });

            Assert.DoesNotContain(Statuses.Get(false).Entries, s => s.ExternalID == externalID);
            var saved = Statuses.Get(true).Entries.Single(s => s.ExternalID == externalID);
            Assert.Equal("Open", saved.EntryTexts["en-US"].DescShort);
            Assert.Equal("פתוח", saved.EntryTexts["he-IL"].DescShort);

            status.ID = status.ID + 1000;
            // An ID that matches no stored status makes the save throw ExceptionDataAdminSaveData
            // rather than add a new row.
            Assert.Throws<ExceptionDataAdminSaveData>(() => new DataHandler(org).Save(new Statuses { Entries = new List<AlveNia.SystemTables.Status> { status } }));
        }

        [Fact]
        public void CatalogIsSavedWithTheFieldsItsRecordsShowInAnItem()
        {
            CyleFen.Field site;
            using (var context = new TopContractsV01Entities())
            {
                var catalog = new CyleFen.ContractType { OrganizationIdentifier = org, ExternalID = "PREMISES" + org, IsCatalog = true, DateCreated = DateTime.Now };
                catalog.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "en-US", DescShort = "Premises", OrganizationIdentifier = org });
                // The test organization's group gets ContractTypeVisibility 2 and a map row to the
                // catalogue, so the catalogue's records carry the name field.
                context.FieldGroups.Find(groupID).ContractTypeVisibility = 2;
                context.FieldGroupsContractTypesMAPs.Add(new FieldGroupsContractTypesMAP { ContractType = catalog, FieldGroupID = groupID, OrganizationIdentifier = org });
                context.SaveChanges();
                // The lease type shows a group with a reference field to the catalogue.
                var location = new CyleFen.FieldGroup { OrganizationIdentifier = org, RolesVisibility = 1, ContractTypeVisibility = 2 };
                location.FieldGroupsContractTypesMAPs.Add(new FieldGroupsContractTypesMAP { ContractTypeID = typeID, OrganizationIdentifier = org });
                // This reference field links the lease type to the catalogue through
                // LinkedEntityID. The catalogue's ID is already set because the first SaveChanges
                // has run.
                site = new CyleFen.Field { OrganizationIdentifier = org, FieldGroup = location, FieldType = (byte)FieldTypes.EntityLink, LinkedEntityID = catalog.ContractTypeID, DisplayOrder = 1 };
                context.Fields.Add(site);
                context.SaveChanges();
            }
            // A reference field to the catalogue gives the catalogue's group with its fields.
            Assert.Contains(nameFieldID, DataHandler.GetCatalogWithFields(site.FieldID, "en-US").GroupFields.Entries.Select(f => f.ID));

            AlveNia.SystemTables.ContractType saved = ContractTypes.GetCatalogByExternalID("PREMISES" + org).Entries.Single();
            // Each default field chosen here becomes a field to fill in the reference field's
            // group on a new item. This one is the name field, editable and in column 1.
            saved.DefaultEntityFields.Add(new AlveNia.ContractTypesFieldsToCreateDefault { ContractTypeID = saved.ID.Value, FieldID = nameFieldID, Editable = true, ColumnNumber = 1, New = true });
            new DataHandler(org).SaveEntities(new ContractTypes { Entries = new List<AlveNia.SystemTables.ContractType> { saved } });

            Assert.Equal(new[] { nameFieldID }, AlveNia.ContractTypesFieldsToCreateDefault.Get(saved.ID.Value).Select(f => f.FieldID));

            // A new item offers the reference field as an empty field for each of those, to fill.
            long id = new AlveNia.Contract(org, "Lease Acre", typeID, statusID, userID, roleID).Save((int)userID, false);
            var read = new AlveNia.Contract(id, new ContractSectionPaging().SetDontPage(), userID, ContractSections.Fields);
            // On a new lease, the reference group holds one empty field whose CatalogFieldID
            // points at the catalogue's name field.
            read.ContractFieldGroups.Single(g => g.EntryId == site.FieldGroupID).ContractFields.Single(f => f.CatalogFieldID == nameFieldID).FieldValue = "Old port";
            read.Save((int)userID, false);
            read = new AlveNia.Contract(id, new ContractSectionPaging().SetDontPage(), userID, ContractSections.Fields);
            Assert.Equal("Old port", read.ContractFieldGroups.Single(g => g.EntryId == site.FieldGroupID).ContractFields.Single().FieldValue);

            // A new record, stored first with its owner (as the record dialog's save does), then saved with its owner again, keeps one.
            var record = new AlveNia.Contract(org, "", saved.ID.Value, null, userID, 0, null);
            record.ID = new AlveNia.Contract(org, "", saved.ID.Value, null, userID, roleID).SaveEntityRecord((int)userID, false);
            // Clearing New makes the next Save update the stored record instead of inserting a
            // second one.
            record.New = false;
            record.ContractFieldGroups.Single().ContractFields.Single(f => f.EntryId == nameFieldID).FieldValue = "New port";
            record.Save((int)userID, false);
            read = new AlveNia.Contract(record.ID, new ContractSectionPaging().SetDontPage(), userID, ContractSections.Fields | ContractSections.AuthorizedEntities);
            // The record should hold one owner, the test user in the role from the first save,
            // even though this instance was built with role 0.
            Assert.Equal(new object[] { "New port", userID, roleID }, new object[] { read.ContractFieldGroups.Single().ContractFields.Single(f => f.EntryId == nameFieldID).FieldValue, read.ContractUsers.Single().EntryId, read.ContractUsers.Single().RoleID });
        }

        [Fact]
        public void ItemTypeIsExportedToXmlAndImportedBack()
        {
            using (var context = new TopContractsV01Entities())
            {
                var type = context.ContractTypes.Find(typeID);
                // Set to a value other than the stored one, so the check on the copy shows it went
                // through the XML.
                type.IsVisibleViewEvent = 1;
                // At this point the type has one text, its en-US text, and a he-IL text is added
                // next.
                type.ContractTypesLNGs.Single().DescLong = "Lease of premises";
                type.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "he-IL", DescShort = "שכירות", OrganizationIdentifier = org });
                context.SaveChanges();
            }

            var serializer = new XmlSerializer(typeof(ContractTypesXML));
            var xml = new StringWriter();
            serializer.Serialize(xml, ContractTypesXML.PrepareContractTypeXMLData(typeID));
            // Swapping the ExternalID makes the import create a new type instead of matching the
            // existing one. The replace is case-sensitive, so the en-US name "Lease " + org stays
            // as it is.
            var imported = (ContractTypesXML)serializer.Deserialize(new StringReader(xml.ToString().Replace("LEASE" + org, "LEASE2" + org)));
            var entries = ContractTypesXML.GetContractTypesToSave(imported).Cast<AlveNia.SystemTables.ContractType>().ToList();
            new DataHandler(org).Save(new ContractTypes { Entries = entries });

            using (var context = new TopContractsV01Entities())
            {
                var copy = context.ContractTypes.Single(ct => ct.ExternalID == "LEASE2" + org);
                Assert.NotEqual(typeID, copy.ContractTypeID);
                Assert.Equal(1, copy.IsVisibleViewEvent);
                // Ordered by CultureId, en-US comes before he-IL, so both texts are expected to
                // reach the copy unchanged.
                Assert.Equal(new[] { "Lease " + org, "שכירות" }, copy.ContractTypesLNGs.OrderBy(l => l.CultureId).Select(l => l.DescShort));
            }
        }
    }
}
