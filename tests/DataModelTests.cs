/*
 * Exercises the Entity Framework context against the test database. Each DbSet is read once, and
 * one contract with its fields and users goes through a save, a reload with includes, text
 * searches and a delete. The constructor runs before each test and calls TestDatabase.Use, which
 * creates the database only on its first call in a run and then points the data layer at it. Rows
 * from earlier tests therefore stay, so the second test keeps its rows apart under a fresh
 * organization Guid.
 */
using System;
using System.Collections;
using System.Data.Entity;
using System.Linq;
using CyleFen;
using Xunit;

namespace Tests
{
    public class DataModelTests
    {
        public DataModelTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void EveryEntitySetReadsFromTheSchema()
        {
            using (var context = new TopContractsV01Entities())
            {
                // Reflection picks every public DbSet<T> property, so a set added to the context
                // is covered without editing the test.
                foreach (var set in typeof(TopContractsV01Entities).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
                {
                    // Any() forces one query per set, and Record.Exception turns a mapping or
                    // column mismatch into a failure that names the first failing set and its root
                    // message.
                    var ex = Record.Exception(() => ((IEnumerable)set.GetValue(context)).Cast<object>().Any());
                    Assert.True(ex == null, set.Name + ": " + ex?.GetBaseException().Message);
                }
            }
        }

        [Fact]
        public void ContractIsSavedReadWithFieldsAndUserFoundByTextAndDeleted()
        {
            var org = Guid.NewGuid();
            long contractID;
            using (var context = new TopContractsV01Entities())
            {
                // The setting is keyed by the organization Guid, which is why Find(org) reads it
                // back later.
                context.AppSettings.Add(new AppSetting { OrganizationIdentifier = org, OrganizationName = "Org", LicenseKey = Guid.NewGuid(), DefaultCulture = "en-US" });
                var type = new ContractType { OrganizationIdentifier = org, ExternalID = "LEASE", Selectable = true, UnitsVisibility = 2, DateCreated = DateTime.Now };
                var user = new User { OrganizationIdentifier = org, AccessIdentifier = "ann", FirstName = "Ann", LastName = "Lee", UICutlture = "en-US", Unrestricted = true };
                // The new type is reached only through the navigation property; the single
                // SaveChanges inserts the whole graph.
                var contract = new Contract { OrganizationIdentifier = org, Name = "Office lease Haifa", ContractType = type, DateCreated = DateTime.Now };
                contract.ContractFields.Add(new ContractField { OrganizationIdentifier = org, FieldGroupID = 1, FieldID = 1, FieldValue = "1200", FieldValueNumeric = 1200.5f, User = user });
                contract.ContractFields.Add(new ContractField { OrganizationIdentifier = org, FieldGroupID = 1, FieldID = 2, FieldValue = "monthly", FieldValueDate = new DateTime(2024, 2, 29) });
                contract.ContractUsers.Add(new ContractUser { OrganizationIdentifier = org, User1 = user, User = user, RoleID = 1, UpdateDate = DateTime.Now });
                context.Contracts.Add(contract);
                context.SaveChanges();
                // The store-generated key is filled in only after SaveChanges, so it is read here
                // for the later contexts.
                contractID = contract.ContractID;
            }

            // A new context makes the reads come from the database rather than from objects the
            // first context still tracks.
            using (var context = new TopContractsV01Entities())
            {
                Assert.Equal("Org", context.AppSettings.Find(org).OrganizationName);
                var contract = context.Contracts.Include(c => c.ContractFields).Include(c => c.ContractUsers.Select(cu => cu.User1)).Single(c => c.ContractID == contractID);
                Assert.Equal("LEASE", contract.ContractType.ExternalID);
                // 1200.5 is exactly representable as a float, and 29 February 2024 is a leap day,
                // so both values must round-trip unchanged.
                Assert.Equal(new[] { "1200", "monthly" }, contract.ContractFields.OrderBy(f => f.FieldID).Select(f => f.FieldValue));
                Assert.Equal(1200.5f, contract.ContractFields.Single(f => f.FieldID == 1).FieldValueNumeric);
                Assert.Equal(new DateTime(2024, 2, 29), contract.ContractFields.Single(f => f.FieldID == 2).FieldValueDate);
                Assert.Equal("Lee", contract.ContractUsers.Single().User1.LastName);
                // Contains("lease") matches inside "Office lease Haifa", while the organization
                // filter keeps rows from other tests out.
                Assert.Equal(contractID, context.Contracts.Single(c => c.OrganizationIdentifier == org && c.Name.Contains("lease")).ContractID);
                Assert.Equal(1, context.Users.Count(u => u.OrganizationIdentifier == org && u.LastName.StartsWith("Le")));
                // StartsWith is anchored: "ee" occurs inside "Lee" but must not match.
                Assert.Equal(0, context.Users.Count(u => u.OrganizationIdentifier == org && u.LastName.StartsWith("ee")));

                // Only the contract is removed; the checks below require its fields and user links
                // to disappear with it.
                context.Contracts.Remove(contract);
                context.SaveChanges();
            }

            using (var context = new TopContractsV01Entities())
            {
                Assert.False(context.Contracts.Any(c => c.ContractID == contractID));
                Assert.False(context.ContractFields.Any(f => f.ContractID == contractID));
                Assert.False(context.ContractUsers.Any(u => u.ContractID == contractID));
            }
        }
    }
}
