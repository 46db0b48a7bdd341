using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlbeRio;
using BelneVio;
using CyleFen;
using TopContractsBLBase;

namespace Tests
{
    /// <summary>
    /// Makes the database that App.config names (its SQLite file beside the test assembly) fresh
    /// from the schema script, once per run, and points the data layer at it. The test classes
    /// that run the upper layers each use their own, since those read whole tables across
    /// organizations; the data layer tests share TopContractsV01Entities.
    /// </summary>
    static class TestDatabase
    {
        static readonly HashSet<string> created = new HashSet<string>();

        static TestDatabase()
        {
            // The extension the tests compile, left behind by a run stopped midway, would run on
            // every later save.
            string extensions = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActionExtensions");
            if (Directory.Exists(extensions))
                Directory.Delete(extensions, true);
        }

        public static void Use(string name = "TopContractsV01Entities", string file = "TopContracts.db")
        {
            lock (created)
                if (created.Add(name))
                {
                    File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
                    TopContractsV01Entities.CreateDatabase("name=" + name);
                }
            BelneVio.Tests.SetConnectionString("name=" + name);
        }
    }

    /// <summary>
    /// A fresh organization in the database in use: English, its settings, an owner role, its user
    /// (every right, the role as default), an item type under a category, a status and a field
    /// group with a text field. The business layer finds item types and statuses by name across
    /// organizations, so their names end in the organization's ID.
    /// </summary>
    class TestOrganization
    {
        public readonly long UserID, RoleID, CategoryID, TypeID, StatusID, GroupID, FieldID;

        public TestOrganization(Guid org, string access, string firstName)
        {
            using (var context = new TopContractsV01Entities())
            {
                if (!context.Languages.Any(l => l.CultureId == "en-US"))
                    context.Languages.Add(new CyleFen.Language { CultureId = "en-US", OrganizationIdentifier = org, Locked = true, LanguageName = "English", LocationName = "US", LanguageNameAtLanguage = "English", LocationNameAtLanguage = "US" });
                context.AppSettings.Add(new AppSetting { OrganizationIdentifier = org, OrganizationName = "Org", LicenseKey = Guid.NewGuid(), DefaultCulture = "en-US" });
                var role = new CyleFen.Role { OrganizationIdentifier = org, EditFields = false, ViewProperties = true, EditProperties = true, ViewActivities = true, EditActivities = true, AddActivities = true, ViewTodos = true, EditTodos = true, AddTodos = true, DeleteTodos = true, ViewAuth = true, EditAuth = true, ViewDocs = true };
                var user = new CyleFen.User { OrganizationIdentifier = org, AccessIdentifier = access, FirstName = firstName, LastName = "Lee", UICutlture = "en-US", Unrestricted = true, AddContracts = true, DeleteContracts = true, SysAdmin = true, Role = role };
                var category = new CyleFen.ContractType { OrganizationIdentifier = org, ExternalID = "CAT" + org, DateCreated = DateTime.Now };
                var type = new CyleFen.ContractType { OrganizationIdentifier = org, ExternalID = "LEASE" + org, DateCreated = DateTime.Now, IsVisibleViewProperty = 1 };
                var status = new CyleFen.Status { OrganizationIdentifier = org, IsMappedToAll = true };
                var group = new CyleFen.FieldGroup { OrganizationIdentifier = org, RolesVisibility = 1, ContractTypeVisibility = 1 };
                var field = new CyleFen.Field { OrganizationIdentifier = org, FieldGroup = group, FieldType = (byte)FieldTypes.Text, DisplayOrder = 1, ExternalID = "PREMISES" + org };
                role.RolesLNGs.Add(new RolesLNG { CultureId = "en-US", DescShort = "Owner", OrganizationIdentifier = org });
                category.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "en-US", DescShort = "Leases " + org, NameInPlural = "Leases", OrganizationIdentifier = org });
                type.ContractTypesLNGs.Add(new ContractTypesLNG { CultureId = "en-US", DescShort = "Lease " + org, NameInPlural = "Leases", OrganizationIdentifier = org });
                status.StatusesLNGs.Add(new StatusesLNG { CultureId = "en-US", DescShort = "Open " + org, OrganizationIdentifier = org });
                group.FieldGroupsLNGs.Add(new FieldGroupsLNG { CultureId = "en-US", DescShort = "Terms", OrganizationIdentifier = org });
                field.FieldsLNGs.Add(new FieldsLNG { CultureId = "en-US", DescShort = "Premises", OrganizationIdentifier = org });
                context.ContractTypes.Add(category);
                context.SaveChanges();
                type.ParentContractTypeID = category.ContractTypeID;
                context.Users.Add(user);
                context.ContractTypes.Add(type);
                context.Statuses.Add(status);
                context.Fields.Add(field);
                context.SaveChanges();
                UserID = user.UserID; RoleID = role.RoleID; CategoryID = category.ContractTypeID; TypeID = type.ContractTypeID;
                StatusID = status.StatusID; GroupID = group.FieldGroupID; FieldID = field.FieldID;
            }
        }

        /// <summary>
        /// A lease the user creates and saves with its premises, as the contract pages do: the new
        /// item offers its type's field group, empty, to fill.
        /// </summary>
        public long SaveLease(InfoPipe infoPipe, string name, string premises)
        {
            long id = ContractManager.CreateContract(infoPipe, name, TypeID, StatusID);
            AlveNia.Contract contract = ContractManager.GetContract(id, infoPipe, new ContractSectionPaging().SetDontPage(), out var role, out var permissions);
            contract.ContractFieldGroups.Single(g => g.EntryId == GroupID).ContractFields.Single(f => f.EntryId == FieldID).FieldValue = premises;
            return ContractManager.SaveContract(contract, infoPipe);
        }
    }
}
