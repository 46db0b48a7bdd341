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
        readonly Guid org = Guid.NewGuid();
        readonly long userID, roleID, typeID, statusID, groupID, nameFieldID, rentFieldID;

        public DataLayerTests()
        {
            TestDatabase.Use();
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            using (var context = new TopContractsV01Entities())
            {
                foreach (var culture in new[] { "en-US", "he-IL" }.Where(c => !context.Languages.Any(l => l.CultureId == c)))
                    context.Languages.Add(new CyleFen.Language { CultureId = culture, OrganizationIdentifier = org, Locked = culture == "en-US", LanguageName = culture, LocationName = culture, LanguageNameAtLanguage = culture, LocationNameAtLanguage = culture });
                context.AppSettings.Add(new AppSetting { OrganizationIdentifier = org, OrganizationName = "Org", LicenseKey = Guid.NewGuid(), DefaultCulture = "en-US" });
                var role = new CyleFen.Role { OrganizationIdentifier = org };
                var user = new CyleFen.User { OrganizationIdentifier = org, AccessIdentifier = "ann" + org, FirstName = "Ann", LastName = "Lee", UICutlture = "en-US", Unrestricted = true };
                var type = new CyleFen.ContractType { OrganizationIdentifier = org, ExternalID = "LEASE" + org, DateCreated = DateTime.Now };
                var status = new CyleFen.Status { OrganizationIdentifier = org, IsMappedToAll = true };
                var group = new CyleFen.FieldGroup { OrganizationIdentifier = org, RolesVisibility = 1, ContractTypeVisibility = 1 };
                var name = new CyleFen.Field { OrganizationIdentifier = org, FieldGroup = group, FieldType = (byte)FieldTypes.Text, DisplayOrder = 1 };
                var rent = new CyleFen.Field { OrganizationIdentifier = org, FieldGroup = group, FieldType = (byte)FieldTypes.Integer, DisplayOrder = 2 };
                foreach (var culture in new[] { "en-US", "he-IL" })
                {
                    group.FieldGroupsLNGs.Add(new FieldGroupsLNG { CultureId = culture, DescShort = "Terms", OrganizationIdentifier = org });
                    name.FieldsLNGs.Add(new FieldsLNG { CultureId = culture, DescShort = "Premises", OrganizationIdentifier = org });
                    rent.FieldsLNGs.Add(new FieldsLNG { CultureId = culture, DescShort = "Rent", OrganizationIdentifier = org });
                }
                context.Roles.Add(role);
                context.Users.Add(user);
                context.ContractTypes.Add(type);
                context.Statuses.Add(status);
                context.FieldGroups.Add(group);
                context.Fields.Add(name);
                context.Fields.Add(rent);
                context.SaveChanges();
                roleID = role.RoleID; userID = user.UserID; typeID = type.ContractTypeID; statusID = status.StatusID;
                groupID = group.FieldGroupID; nameFieldID = name.FieldID; rentFieldID = rent.FieldID;
            }
        }

        long SaveLease(string name, params AlveNia.ContractField[] moreFields)
        {
            var contract = new AlveNia.Contract(org, name, typeID, statusID, userID, roleID);
            var group = new ContractFieldGroup { New = true, EntryId = groupID };
            group.ContractFields.Add(new AlveNia.ContractField { New = true, EntryId = nameFieldID, FieldValue = "Haifa office" });
            group.ContractFields.Add(new AlveNia.ContractField { New = true, EntryId = rentFieldID, FieldValue = "1200" });
            group.ContractFields.AddRange(moreFields);
            contract.ContractFieldGroups.Add(group);
            return contract.Save((int)userID, false);
        }

        [Fact]
        public void ContractIsCreatedAndReadBackWithFieldsAndUsers()
        {
            long id = SaveLease("Lease Haifa");

            var read = new AlveNia.Contract(id, new ContractSectionPaging().SetDontPage(), userID, ContractSections.All);
            Assert.Equal("Lease Haifa", read.Properties.Name);
            Assert.Equal(typeID, read.Properties.ContractTypeID);
            Assert.Equal(new[] { "Haifa office", "1200" }, read.ContractFieldGroups.Single().ContractFields.Select(f => f.FieldValue));
            var user = read.ContractUsers.Single();
            Assert.Equal(userID, user.EntryId);
            Assert.Equal(roleID, user.RoleID);
            Assert.Contains(id, Contracts.GetAllContractsOfUser((int)userID));

            // Sections left out (here the users, as for a role that may not edit them) stay as stored.
            read.ContractFieldGroups.Single().ContractFields.Single(f => f.EntryId == rentFieldID).FieldValue = "1300";
            read.ContractUsers = null;
            read.Save((int)userID, false);
            var changed = new AlveNia.Contract(id, new ContractSectionPaging().SetDontPage(), userID, ContractSections.All);
            Assert.Equal(new[] { "Haifa office", "1300" }, changed.ContractFieldGroups.Single().ContractFields.Select(f => f.FieldValue));
            Assert.Equal(userID, changed.ContractUsers.Single().EntryId);

            Assert.Throws<ExceptionDataContractReadNoSuchContract>(() => new AlveNia.Contract(id + 1000, new ContractSectionPaging().SetDontPage(), userID, ContractSections.All));
        }

        [Fact]
        public void CalculatedFieldIsReadWithItsFormulaComputedFromTheContractsFields()
        {
            long yearlyFieldID;
            using (var context = new TopContractsV01Entities())
            {
                var yearly = new CyleFen.Field { OrganizationIdentifier = org, FieldGroupID = groupID, FieldType = (byte)FieldTypes.CalculatedRealNumber, DisplayOrder = 3, Formula = "{{{Field." + rentFieldID + "}}} * 12" };
                context.Fields.Add(yearly);
                context.SaveChanges();
                yearlyFieldID = yearly.FieldID;
            }

            long id = SaveLease("Lease with yearly rent", new AlveNia.ContractField { New = true, EntryId = yearlyFieldID });

            var read = new AlveNia.Contract(id, new ContractSectionPaging().SetDontPage(), userID, ContractSections.Fields);
            Assert.Equal("14400", read.ContractFieldGroups.Single().ContractFields.Single(f => f.EntryId == yearlyFieldID).FieldValue);
        }

        [Fact]
        public void StatusIsAddedRenamedInASecondLanguageDeactivatedAndListed()
        {
            string externalID = "OPEN" + org;
            var model = new StatusExportModel { ExternalID = externalID, IsMappedToAll = true };
            model.ListName.Add(new KeyVal<string, KeyVal<string, string>> { Key = "en-US", Value = new KeyVal<string, string> { Key = "Open", Value = "Open item" } });
            var repository = new StatusRepository();
            Assert.True(repository.Import(new List<StatusExportModel> { model }).Single().Key);
            Assert.Contains("Already exist", repository.Import(new List<StatusExportModel> { model }).Single().Value);

            Statuses statuses = Statuses.Get(true);
            AlveNia.SystemTables.Status status = statuses.Entries.Single(s => s.ExternalID == externalID);
            status.EntryTexts.Add("he-IL", new SysTableEntryText { DescShort = "פתוח" });
            status.Inactive = true;
            new DataHandler(org).Save(new Statuses { Entries = new List<AlveNia.SystemTables.Status> { status } });

            Assert.DoesNotContain(Statuses.Get(false).Entries, s => s.ExternalID == externalID);
            var saved = Statuses.Get(true).Entries.Single(s => s.ExternalID == externalID);
            Assert.Equal("Open", saved.EntryTexts["en-US"].DescShort);
            Assert.Equal("פתוח", saved.EntryTexts["he-IL"].DescShort);

            status.ID = status.ID + 1000;
            Assert.Throws<ExceptionDataAdminSaveData>(() => new DataHandler(org).Save(new Statuses { Entries = new List<AlveNia.SystemTables.Status> { status } }));
        }

        [Fact]
        public void CatalogIsSavedWithTheFieldsItsRecordsShowInAnItem()
        {
            using (var context = new TopContractsV01Entities())
            {
                var catalog = new CyleFen.ContractType { OrganizationIdentifier = org, ExternalID = "PREMISES" + org, IsCatalog = true, DateCreated = DateTime.Now };
                catalog.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "en-US", DescShort = "Premises", OrganizationIdentifier = org });
                context.FieldGroupsContractTypesMAPs.Add(new FieldGroupsContractTypesMAP { ContractType = catalog, FieldGroupID = groupID, OrganizationIdentifier = org });
                context.SaveChanges();
            }

            AlveNia.SystemTables.ContractType saved = ContractTypes.GetCatalogByExternalID("PREMISES" + org).Entries.Single();
            saved.DefaultEntityFields.Add(new AlveNia.ContractTypesFieldsToCreateDefault { ContractTypeID = saved.ID.Value, FieldID = nameFieldID, Editable = true, ColumnNumber = 1, New = true });
            new DataHandler(org).SaveEntities(new ContractTypes { Entries = new List<AlveNia.SystemTables.ContractType> { saved } });

            Assert.Equal(new[] { nameFieldID }, AlveNia.ContractTypesFieldsToCreateDefault.Get(saved.ID.Value).Select(f => f.FieldID));
        }

        [Fact]
        public void ItemTypeIsExportedToXmlAndImportedBack()
        {
            using (var context = new TopContractsV01Entities())
            {
                var type = context.ContractTypes.Find(typeID);
                type.IsVisibleViewEvent = 1;
                type.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "en-US", DescShort = "Lease", DescLong = "Lease of premises", OrganizationIdentifier = org });
                type.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "he-IL", DescShort = "שכירות", OrganizationIdentifier = org });
                context.SaveChanges();
            }

            var serializer = new XmlSerializer(typeof(ContractTypesXML));
            var xml = new StringWriter();
            serializer.Serialize(xml, ContractTypesXML.PrepareContractTypeXMLData(typeID));
            var imported = (ContractTypesXML)serializer.Deserialize(new StringReader(xml.ToString().Replace("LEASE" + org, "LEASE2" + org)));
            var entries = ContractTypesXML.GetContractTypesToSave(imported).Cast<AlveNia.SystemTables.ContractType>().ToList();
            new DataHandler(org).Save(new ContractTypes { Entries = entries });

            using (var context = new TopContractsV01Entities())
            {
                var copy = context.ContractTypes.Single(ct => ct.ExternalID == "LEASE2" + org);
                Assert.NotEqual(typeID, copy.ContractTypeID);
                Assert.Equal(1, copy.IsVisibleViewEvent);
                Assert.Equal(new[] { "Lease", "שכירות" }, copy.ContractTypesLNGs.OrderBy(l => l.CultureId).Select(l => l.DescShort));
            }
        }
    }
}
