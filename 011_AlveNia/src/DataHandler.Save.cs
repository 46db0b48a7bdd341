/*
 * Writes changes from business-layer tables back to the database through an Entity Framework
 * context, and answers lookups about fields, groups and catalogs. The saves share one pattern: a
 * New entry gets a fresh row unless it is also Deleted, a stored entry is loaded by its ID and is
 * either removed with its dependent rows or overwritten, and a SaveChanges call at the end commits
 * everything staged. Most return the row count SaveChanges gives. saveEntries serves tables with
 * texts in several languages, rowToSave the tables without texts, and the remaining saves walk
 * their child collections themselves. The static lookups each open a context through newContext
 * instead of GetContext.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using BelneVio;
using CyleFen;

namespace AlveNia
{
    /// <summary>
    /// The saves of the other system tables, field groups and catalogs, and the lookups on field
    /// mappings, that the business layer calls.
    /// </summary>
    public partial class DataHandler
    {
        /// <summary>
        /// Adds the new entries of a table with texts in several languages, updates the others
        /// (common fields, texts, and what copy sets) and removes the deleted ones with their texts.
        /// </summary>
        private int saveEntries<TEf, TLng>(TopContractsV01Entities context, IEnumerable<SysTableEntryBase> entries, DbSet<TEf> set, DbSet<TLng> lngSet,
                                           Func<TEf, ICollection<TLng>> lngs, Action<TEf, SysTableEntryBase> copy)
            where TEf : SysTableEntryExtension<TLng>, new() where TLng : LngEntryExtension
        {
            // Entries are only staged in the context until the SaveChanges call at the end, so an
            // exception on a later entry means none of the earlier ones is committed by this call.
            foreach (SysTableEntryBase entry in entries)
            {
                TEf efEntry;
                if (entry.New)
                {
                    // An entry that is new and deleted has no row to remove, so it is skipped.
                    if (entry.Deleted)
                        continue;
                    efEntry = new TEf();
                    // The row is added before its fields are set; it is tracked, so the values set
                    // below are still written at SaveChanges.
                    set.Add(efEntry);
                }
                else
                {
                    // Find matches the primary key and looks at rows the context already tracks
                    // before it queries the database.
                    efEntry = set.Find(entry.ID);
                    if (efEntry == null)
                        throw new ExceptionDataAdminSaveData("No entry with ID " + entry.ID);
                    if (entry.Deleted)
                    {
                        // The language rows go with the entry, so none are left pointing at a
                        // removed row.
                        efEntry.DeleteLanguageEntries(efEntry, lngSet, lngs(efEntry));
                        set.Remove(efEntry);
                        continue;
                    }
                }
                // Sets the common fields and texts from the business entry and stamps the
                // handler's organization on them.
                efEntry.InitCommonFields(efEntry, entry, lngs(efEntry), OrganizationIdentifier);
                // Then copies the table's own columns; for tables with none the delegate does
                // nothing.
                copy(efEntry, entry);
            }
            // The result counts every row written, language rows included, so it can exceed the
            // number of entries.
            return context.SaveChanges();
        }

        /// <summary>
        /// The row an entry of a table without texts is written to: a new row for a new entry, else
        /// the stored one, removed when the entry is deleted. Null when nothing is left to write.
        /// </summary>
        private static TEf rowToSave<TEf>(DbSet<TEf> set, SysTableEntryBaseOfBase entry, Func<TEf> create, Expression<Func<TEf, bool>> stored)
            where TEf : class
        {
            // A new and deleted entry gives null. Otherwise DbSet.Add returns the entity it was
            // given, so a new row comes back already tracked.
            if (entry.New)
                return entry.Deleted ? null : set.Add(create());
            // Single throws when no stored row matches the predicate, or when more than one does.
            TEf efEntry = set.Single(stored);
            if (!entry.Deleted)
                return efEntry;
            // The removal is only staged; the caller's SaveChanges commits it, and null tells the
            // caller to skip copying fields.
            set.Remove(efEntry);
            return null;
        }

        public int Save(SystemTables.Currencies currencies)
        {
            TopContractsV01Entities context = GetContext();
            // Currencies have no columns beyond the common ones, so the copy delegate is empty.
            return saveEntries(context, currencies.Entries, context.Currencies, context.CurrenciesLNGs, c => c.CurrenciesLNGs, (c, e) => { });
        }

        public int Save(SystemTables.EventTypes eventTypes)
        {
            TopContractsV01Entities context = GetContext();
            // Event types likewise need only the common fields and texts.
            return saveEntries(context, eventTypes.Entries, context.EventTypes, context.EventTypesLNGs, t => t.EventTypesLNGs, (t, e) => { });
        }

        public int Save(SystemTables.MsgTypes msgTypes)
        {
            TopContractsV01Entities context = GetContext();
            return saveEntries(context, msgTypes.Entries, context.MsgTypes, context.MsgTypesLNGs, t => t.MsgTypesLNGs, (t, e) =>
            {
                // The cast throws InvalidCastException if the table holds an entry that is not a
                // MsgType.
                SystemTables.MsgType entry = (SystemTables.MsgType)e;
                t.ContractTypesVisibility = entry.ContractTypesVisibility;
                t.IncludeSysCodeSubject = entry.IncludeSysCodeSubject;
                t.IncludeSysCodeBody = entry.IncludeSysCodeBody;
                t.IncludeNameSubject = entry.IncludeNameSubject;
                t.IncludeNameBody = entry.IncludeNameBody;
                t.LinkInSubject = entry.LinkInSubject;
                t.LinkInBody = entry.LinkInBody;
                t.MsgSubjectPrefix = entry.MsgSubjectPrefix;
                t.MsgBodyPrefix = entry.MsgBodyPrefix;
            });
        }

        public int Save(SystemTables.Roles roles)
        {
            TopContractsV01Entities context = GetContext();
            return saveEntries(context, roles.Entries, context.Roles, context.RolesLNGs, r => r.RolesLNGs, (r, e) =>
            {
                // Each entry must be a Role; the flags below are copied one to one, apart from
                // EditFields.
                SystemTables.Role entry = (SystemTables.Role)e;
                r.ViewProperties = entry.ViewProperties;
                r.EditProperties = entry.EditProperties;
                r.ViewActivities = entry.ViewActivities;
                r.EditActivities = entry.EditActivities;
                r.AddActivities = entry.AddActivities;
                r.DeleteActivities = entry.DeleteActivities;
                r.ViewTodos = entry.ViewTodos;
                r.EditTodos = entry.EditTodos;
                r.AddTodos = entry.AddTodos;
                r.DeleteTodos = entry.DeleteTodos;
                r.ViewAuth = entry.ViewAuth;
                r.EditAuth = entry.EditAuth;
                r.ViewDocs = entry.ViewDocs;
                r.EditDocs = entry.EditDocs;
                r.AddDocs = entry.AddDocs;
                r.DeleteDocs = entry.DeleteDocs;
                r.ViewApps = entry.ViewApps;
                r.EditApps = entry.EditApps;
                // The EditFields column carries the limited-role flag.
                r.EditFields = entry.LimitedRole;
                r.ViewGallery = entry.ViewGallery;
                r.EditGallery = entry.EditGallery;
                r.AddGallery = entry.AddGallery;
                r.DeleteGallery = entry.DeleteGallery;
            });
        }

        /// <summary>
        /// Saves the unit tree: each unit with its texts, level and parent, then its child units.
        /// </summary>
        public int Save(SystemTables.Organization organization)
        {
            TopContractsV01Entities context = GetContext();
            List<SystemTables.Unit> units = new List<SystemTables.Unit>();
            // Declared null first so the lambda can refer to itself and recurse into child units.
            Action<IEnumerable<SystemTables.Unit>> flatten = null;
            flatten = list =>
            {
                foreach (SystemTables.Unit unit in list)
                {
                    // Each unit is added before its children, so parents come first. Example: root
                    // A with children B and C, where B has child D, gives A, B, D, C.
                    units.Add(unit);
                    if (unit.Units != null)
                        flatten(unit.Units);
                }
            };
            flatten(organization.Entries);
            // The flattened list goes through saveEntries as a flat table and the tree survives
            // only through ParentUnitID. Each unit follows its own flags, so the children of a
            // deleted unit are kept unless they are marked too.
            return saveEntries(context, units, context.Organizations, context.OrganizationLNGs, o => o.OrganizationLNGs, (o, e) =>
            {
                SystemTables.Unit entry = (SystemTables.Unit)e;
                o.UnitLevel = entry.UnitLevel;
                o.ParentUnitID = entry.ParentUnitID;
            });
        }

        public int Save(Applications applications)
        {
            TopContractsV01Entities context = GetContext();
            foreach (Application entry in applications.Entries)
            {
                // Stored rows are matched on ApplicationID, not on the entry's ID; new rows take
                // the handler's organization.
                CyleFen.Application efApplication = rowToSave(context.Applications, entry, () => new CyleFen.Application() { OrganizationIdentifier = OrganizationIdentifier },
                                                              a => a.ApplicationID == entry.ApplicationID);
                // Null means the entry was deleted, or was new and deleted, so there is nothing to
                // copy.
                if (efApplication == null)
                    continue;
                efApplication.ApplicationName = entry.ApplicationName;
                efApplication.URLContract = entry.URLContract;
                efApplication.URLContractActivity = entry.URLContractActivity;
                efApplication.URLContractDoc = entry.URLContractDoc;
                efApplication.URLContractField = entry.URLContractField;
                efApplication.URLContractTodo = entry.URLContractTodo;
                efApplication.URLContractUser = entry.URLContractUser;
            }
            return context.SaveChanges();
        }

        public int Save(SystemTables.CurrencyRates currencyRates)
        {
            TopContractsV01Entities context = GetContext();
            foreach (SystemTables.CurrencyRate entry in currencyRates.Entries)
            {
                // DateCreated is set only when a row is created; UpdateDate below is set on every
                // kept row.
                CyleFen.CurrencyConversionRate efRate = rowToSave(context.CurrencyConversionRates, entry, () => new CyleFen.CurrencyConversionRate() { OrganizationIdentifier = OrganizationIdentifier, DateCreated = DateTime.Now },
                                                                  r => r.CurrencyConversionRatesID == entry.ID);
                if (efRate == null)
                    continue;
                efRate.CurrencyID = entry.CurrencyID;
                efRate.Rate = entry.Rate;
                // A rate given without a date is dated now.
                efRate.RateDate = entry.RateDate ?? DateTime.Now;
                efRate.UpdateDate = DateTime.Now;
            }
            return context.SaveChanges();
        }

        /// <summary>
        /// Saves the users. For every kept user whose access identifier changed, updatedUsernames
        /// gets (old identifier, new identifier, full name).
        /// </summary>
        public int Save(SystemTables.Users users, bool IsWebHosted, ref List<Tuple<string, string, string>> updatedUsernames)
        {
            TopContractsV01Entities context = GetContext();
            foreach (SystemTables.User entry in users.Entries)
            {
                // New users take the handler's organization and a creation date; stored users are
                // matched on UserID.
                CyleFen.User efUser = rowToSave(context.Users, entry, () => new CyleFen.User() { OrganizationIdentifier = OrganizationIdentifier, DateCreated = DateTime.Now },
                                                u => u.UserID == entry.ID);
                if (efUser == null)
                    continue;
                // Compared before the next line overwrites the stored value. New users are skipped
                // because they have no earlier identifier. Example: stored a1, entry a2 adds (a1,
                // a2, the entry's full name). The list must already exist, since entries are only
                // added to it.
                if (!entry.New && efUser.AccessIdentifier != entry.AccessIdentifier)
                    updatedUsernames.Add(new Tuple<string, string, string>(efUser.AccessIdentifier, entry.AccessIdentifier, entry.FullName));
                efUser.AccessIdentifier = entry.AccessIdentifier;
                efUser.eMail1 = entry.eMail1;
                efUser.eMail2 = entry.eMail2;
                efUser.FirstName = entry.FirstName;
                efUser.MiddleName = entry.MiddleName;
                efUser.LastName = entry.LastName;
                efUser.Phone1 = entry.Phone1;
                efUser.Phone2 = entry.Phone2;
                efUser.SysAdmin = entry.SysAdmin;
                efUser.SuperAdmin = entry.SuperAdmin;
                efUser.Unrestricted = entry.Unrestricted;
                efUser.Title = entry.Title;
                // The UICutlture column takes the user's default culture.
                efUser.UICutlture = entry.DefaultCultureIdentifier;
                efUser.UnitID = entry.UnitID;
                efUser.AddContracts = entry.AddContracts;
                efUser.DeleteContracts = entry.DeleteContracts;
                efUser.DefaultRoleID = entry.DefaultRoleID;
                efUser.ExternalID = entry.ExternalID;
                efUser.IsRobot = entry.IsRobot;
                efUser.UpdateDate = DateTime.Now;
            }
            return context.SaveChanges();
        }

        /// <summary>
        /// Saves the user's templates with the contract types each is mapped to.
        /// </summary>
        public int Save(MSOfficeTemplates templates, long UserID, string CultureIdentifier)
        {
            TopContractsV01Entities context = GetContext();
            foreach (MSOfficeTemplate entry in templates.Entries)
            {
                CyleFen.MSOfficeTemplate efTemplate;
                if (entry.New)
                {
                    if (entry.Deleted)
                        continue;
                    // A new template takes the UserID and culture passed in and a creation time;
                    // these are not changed for stored templates.
                    efTemplate = new CyleFen.MSOfficeTemplate() { OrganizationIdentifier = OrganizationIdentifier, UserID = UserID, CultureID = CultureIdentifier, Created = DateTime.Now };
                    context.MSOfficeTemplates.Add(efTemplate);
                }
                else
                {
                    efTemplate = context.MSOfficeTemplates.Single(t => t.ID == entry.ID);
                    // A stored template's contract-type mappings are always cleared. A kept
                    // template gets them rebuilt below from its entry, so the stored set always
                    // ends equal to the entry's list; a deleted one loses them together with the
                    // template.
                    context.MSOfficeTemplateContractTypes.RemoveRange(efTemplate.MSOfficeTemplateContractTypes);
                    if (entry.Deleted)
                    {
                        context.MSOfficeTemplates.Remove(efTemplate);
                        continue;
                    }
                }
                efTemplate.Name = entry.Name;
                efTemplate.Description = entry.Description;
                efTemplate.MSOfficeTemplateType = entry.MSOfficeTemplateType;
                efTemplate.IsShared = entry.IsShared;
                efTemplate.FilePath = entry.FilePath;
                efTemplate.ExternalID = entry.ExternalID;
                efTemplate.IsMappedToAll = entry.IsMappedToAll;
                efTemplate.Updated = DateTime.Now;
                // A template mapped to all contract types keeps no mapping rows, and a null list
                // leaves none either.
                if (!entry.IsMappedToAll && entry.ContractTypeIDsVisible != null)
                    foreach (long contractTypeID in entry.ContractTypeIDsVisible)
                        efTemplate.MSOfficeTemplateContractTypes.Add(new CyleFen.MSOfficeTemplateContractType() { ContractTypeID = contractTypeID, OrganizationIdentifier = OrganizationIdentifier });
            }
            return context.SaveChanges();
        }

        /// <summary>
        /// Saves the name, description, sharing and deletion of the user's saved searches.
        /// </summary>
        public int Save(DasboardTables.SaveSearchs saveSearchs, int UserID)
        {
            TopContractsV01Entities context = GetContext();
            // New entries are skipped; new searches are written through the single-search save.
            // Only the fields set below change, while the query, culture and found contracts stay
            // as stored.
            foreach (DasboardTables.SaveSearch entry in saveSearchs.Entries.Where(s => !s.New))
            {
                CyleFen.SaveSearch efSearch = context.SaveSearches.Single(s => s.SearchId == entry.ID);
                if (entry.Deleted)
                {
                    // The found-contract rows are removed together with the search.
                    context.SearchResultsContracts.RemoveRange(efSearch.SearchResultsContracts);
                    context.SaveSearches.Remove(efSearch);
                    continue;
                }
                efSearch.Name = entry.Name;
                efSearch.Description = entry.Description;
                efSearch.Shared = entry.Shared;
                efSearch.UpdateDate = DateTime.Now;
                efSearch.UpdateUserID = UserID;
            }
            return context.SaveChanges();
        }

        /// <summary>
        /// Stores a search under its name with the contracts it found. With overwrite the search
        /// of the given ID is replaced; otherwise a new one is added. Returns the search's ID.
        /// </summary>
        public long Save(DasboardTables.SaveSearch saveSearch, bool overwrite, long searchID)
        {
            TopContractsV01Entities context = GetContext();
            // Without overwrite no lookup is made. An overwrite whose ID matches nothing also
            // falls through to adding a new search, so the caller gets a fresh ID rather than an
            // error.
            CyleFen.SaveSearch efSearch = overwrite ? context.SaveSearches.SingleOrDefault(s => s.SearchId == searchID) : null;
            // A replaced search keeps its row and ID but drops its old found-contract rows, which
            // are rebuilt from the given list below.
            if (efSearch == null)
            {
                efSearch = new CyleFen.SaveSearch() { OrganizationIdentifier = OrganizationIdentifier, DateCreated = DateTime.Now };
                context.SaveSearches.Add(efSearch);
            }
            else
                context.SearchResultsContracts.RemoveRange(efSearch.SearchResultsContracts);
            efSearch.Name = saveSearch.Name;
            efSearch.Description = saveSearch.Description;
            efSearch.SearchQuery = saveSearch.SearchQuery;
            efSearch.UserId = saveSearch.UserId;
            efSearch.CultureId = saveSearch.CultureId;
            efSearch.Shared = saveSearch.Shared;
            efSearch.RootEntityTypeID = saveSearch.RootEntityTypeID;
            efSearch.UpdateDate = DateTime.Now;
            // The search's owner is also recorded as its last updater.
            efSearch.UpdateUserID = saveSearch.UserId;
            // One row per found contract, added through the search's collection so that Entity
            // Framework links each row to this search at SaveChanges.
            foreach (DasboardTables.SearchResultsContract result in saveSearch.SearchResultsContracts)
                efSearch.SearchResultsContracts.Add(new CyleFen.SearchResultsContract() { ContractId = result.ContractId, OrganizationIdentifier = OrganizationIdentifier, UpdateDate = DateTime.Now, UpdateUserID = saveSearch.UserId });
            context.SaveChanges();
            // Read after SaveChanges, which fills in the key of a newly added row.
            return efSearch.SearchId;
        }

        /// <summary>
        /// Adds a dashboard of the user for the category and returns its ID.
        /// </summary>
        public long Save(DasboardTables.DashboardC dashboard, long rootEntityTypeID)
        {
            TopContractsV01Entities context = GetContext();
            // The dashboard's owner is also recorded as its updater, and the root entity type is
            // stored in the ContractTypeID column.
            CyleFen.Dashboard efDashboard = new CyleFen.Dashboard()
            {
                OrganizationIdentifier = OrganizationIdentifier,
                UserId = dashboard.UserId,
                Name = dashboard.Name,
                Description = dashboard.Description,
                UpdateDate = DateTime.Now,
                UpdateUserID = dashboard.UserId,
                DateCreated = DateTime.Now,
                ContractTypeID = rootEntityTypeID
            };
            context.Dashboards.Add(efDashboard);
            context.SaveChanges();
            // Read after SaveChanges, which fills in the key of the newly added row.
            return efDashboard.DashBoardId;
        }

        /// <summary>
        /// Saves the name, description and deletion of dashboards, and adds, changes and removes
        /// their elements with their display values.
        /// </summary>
        public int Save(DasboardTables.DashboardCs dashboards, int UserID)
        {
            TopContractsV01Entities context = GetContext();
            // New dashboards are skipped here; they are added through the single-dashboard save.
            foreach (DasboardTables.DashboardC entry in dashboards.Entries.Where(d => !d.New))
            {
                CyleFen.Dashboard efDashboard = context.Dashboards.Single(d => d.DashBoardId == entry.ID);
                if (entry.Deleted)
                {
                    // The elements are removed together with the dashboard.
                    context.DashboardElements.RemoveRange(efDashboard.DashboardElements);
                    context.Dashboards.Remove(efDashboard);
                    continue;
                }
                efDashboard.Name = entry.Name;
                efDashboard.Description = entry.Description;
                efDashboard.Inactive = entry.Inactive;
                efDashboard.UpdateDate = DateTime.Now;
                efDashboard.UpdateUserID = UserID;
                // A null element table leaves the stored elements untouched.
                if (entry.DashboardElement == null)
                    continue;
                foreach (DasboardTables.DashboardElement element in entry.DashboardElement.Entries)
                {
                    // A new element is tied to efDashboard through its navigation property, so it
                    // needs no dashboard ID here. Stored elements are matched on
                    // DashboardElementId.
                    CyleFen.DashboardElement efElement = rowToSave(context.DashboardElements, element, () => new CyleFen.DashboardElement() { Dashboard = efDashboard, OrganizationIdentifier = OrganizationIdentifier, DateCreated = DateTime.Now },
                                                                   el => el.DashboardElementId == element.ID);
                    if (efElement == null)
                        continue;
                    // Copied column for column, with this call's UserID as updater.
                    efElement.SearchId = element.SearchId;
                    efElement.DisplaySeriesType = element.DisplaySeriesType;
                    efElement.ElementType = element.ElementType;
                    efElement.DisplaySizeHeight = element.DisplaySizeHeight;
                    efElement.DisplaySizeWidth = element.DisplaySizeWidth;
                    efElement.XAxis = element.XAxis;
                    efElement.YAxis = element.YAxis;
                    efElement.ScaleFormula = element.ScaleFormula;
                    efElement.ScaleName = element.ScaleName;
                    efElement.ChartTitle = element.ChartTitle;
                    efElement.UpdateDate = DateTime.Now;
                    efElement.UpdateUserID = UserID;
                    // A new value is attached to efElement, which also works when the element is
                    // itself new and has no ID yet. Stored values are matched on
                    // DashboardElementDisplayId.
                    foreach (DasboardTables.DashboardElementDisplayValue value in element.DashboardElementDisplayValues.Entries)
                    {
                        CyleFen.DashboardElementDisplayValue efValue = rowToSave(context.DashboardElementDisplayValues, value, () => new CyleFen.DashboardElementDisplayValue() { DashboardElement = efElement, OrganizationIdentifier = OrganizationIdentifier, DateCreated = DateTime.Now },
                                                                                 v => v.DashboardElementDisplayId == value.ID);
                        if (efValue == null)
                            continue;
                        efValue.Name = value.Name;
                        efValue.Description = value.Description;
                        efValue.Formula = value.Formula;
                        efValue.DisplayOrder = value.DisplayOrder;
                        efValue.UpdateDate = DateTime.Now;
                        efValue.UpdateUserID = UserID;
                    }
                }
            }
            // One SaveChanges commits every dashboard, element and value staged above.
            return context.SaveChanges();
        }

        /// <summary>
        /// Saves field groups with their texts, visibility to contract types and roles, and
        /// fields (with texts and list items). New fields come with temporary negative IDs;
        /// newFieldIDs maps each to the ID it was saved under.
        /// </summary>
        public int SaveFields(SystemTables.FieldGroups fieldGroups, bool AllowChangeAuditing, int UserID, bool cascadeDelete, ref Dictionary<int, long> newFieldIDs)
        {
            TopContractsV01Entities context = GetContext();
            int count = 0;
            // Pairs each new business field with its new row so that, after SaveChanges, its
            // temporary ID can be mapped to the assigned one.
            List<Tuple<SystemTables.Field, CyleFen.Field>> newFields = new List<Tuple<SystemTables.Field, CyleFen.Field>>();
            foreach (SystemTables.FieldGroup group in fieldGroups.Entries)
            {
                CyleFen.FieldGroup efGroup;
                if (group.New)
                {
                    if (group.Deleted)
                        continue;
                    efGroup = new CyleFen.FieldGroup() { DateCreated = DateTime.Now };
                    context.FieldGroups.Add(efGroup);
                }
                else
                {
                    // Single throws when the group ID is not stored.
                    efGroup = context.FieldGroups.Single(g => g.FieldGroupID == group.ID);
                    if (group.Deleted)
                    {
                        // ToList takes a copy first, because deleteField removes fields that
                        // Entity Framework also drops from efGroup.Fields, which would break
                        // enumeration of the live collection.
                        foreach (CyleFen.Field efField in efGroup.Fields.ToList())
                            deleteField(context, efField, cascadeDelete);
                        context.FieldGroupsContractTypesMAPs.RemoveRange(efGroup.FieldGroupsContractTypesMAPs);
                        context.FieldGroupsRolesMAPs.RemoveRange(efGroup.FieldGroupsRolesMAPs);
                        efGroup.DeleteLanguageEntries(efGroup, context.FieldGroupsLNGs, efGroup.FieldGroupsLNGs);
                        context.FieldGroups.Remove(efGroup);
                        continue;
                    }
                }
                efGroup.InitCommonFields(efGroup, group, efGroup.FieldGroupsLNGs, OrganizationIdentifier);
                // 1 stands for visible to all, 2 for visible only to what the map rows list. The
                // lookups further down read 1 the same way.
                efGroup.ContractTypeVisibility = (byte)(group.VisibleToAllContractTypes ? 1 : 2);
                efGroup.RolesVisibility = (byte)(group.VisibleToAllRoles ? 1 : 2);
                efGroup.SingleRecord = group.SingleRecord;
                efGroup.DisplayIndependent = group.DisplayIndependent;
                efGroup.UpdateDate = DateTime.Now;
                efGroup.UpdateUserID = UserID;

                // Removes the unwanted contract-type rows: all of them when the group is visible
                // to all types, otherwise those whose type is missing from ContractTypeIDsVisible.
                // Example: stored types {3, 4} with visible {4, 5} removes 3 here, adds 5 below
                // and keeps 4. ToList fixes the set before removal.
                context.FieldGroupsContractTypesMAPs.RemoveRange(efGroup.FieldGroupsContractTypesMAPs.Where(m => group.VisibleToAllContractTypes || !group.ContractTypeIDsVisible.Contains(m.ContractTypeID)).ToList());
                // Adds only types that have no row yet, so rows that are kept keep their
                // DateCreated.
                if (!group.VisibleToAllContractTypes)
                    foreach (long contractTypeID in group.ContractTypeIDsVisible.Where(id => !efGroup.FieldGroupsContractTypesMAPs.Any(m => m.ContractTypeID == id)).ToList())
                        efGroup.FieldGroupsContractTypesMAPs.Add(new FieldGroupsContractTypesMAP() { ContractTypeID = contractTypeID, OrganizationIdentifier = OrganizationIdentifier, DateCreated = DateTime.Now });

                // Unlike the contract-type rows, the role rows are always removed and rebuilt
                // whole.
                context.FieldGroupsRolesMAPs.RemoveRange(efGroup.FieldGroupsRolesMAPs.ToList());
                if (!group.VisibleToAllRoles)
                    foreach (long roleID in group.RoleIDsVisible.Union(group.RoleIDsEditable).Distinct())
                        efGroup.FieldGroupsRolesMAPs.Add(new FieldGroupsRolesMAP() { RoleID = roleID, AllowView = group.RoleIDsVisible.Contains(roleID), AllowEdit = group.RoleIDsEditable.Contains(roleID), OrganizationIdentifier = OrganizationIdentifier, DateCreated = DateTime.Now });

                // A null field table leaves the group's fields untouched.
                if (group.GroupFields == null)
                    continue;
                foreach (SystemTables.Field field in group.GroupFields.Entries)
                {
                    CyleFen.Field efField;
                    // A field also counts as new when its ID is missing or 0 or less, so fields
                    // with temporary IDs are inserted even if New is not set.
                    if (field.New || field.ID == null || field.ID <= 0)
                    {
                        if (field.Deleted)
                            continue;
                        efField = new CyleFen.Field() { DateCreated = DateTime.Now };
                        // Added through the group, so the link is made at SaveChanges even when
                        // the group is new as well.
                        efGroup.Fields.Add(efField);
                        newFields.Add(new Tuple<SystemTables.Field, CyleFen.Field>(field, efField));
                    }
                    else
                    {
                        efField = context.Fields.Single(f => f.FieldID == field.ID);
                        if (field.Deleted)
                        {
                            // Fields are removed through the same path as for a deleted group.
                            deleteField(context, efField, cascadeDelete);
                            continue;
                        }
                    }
                    efField.InitCommonFields(efField, field, efField.FieldsLNGs, OrganizationIdentifier);
                    efField.FieldType = field.FieldType;
                    efField.FieldLength = field.FieldLength;
                    efField.UseFirstAsDefault = field.UseFirstAsDefault;
                    efField.Mandatory = field.Mandatory;
                    efField.AllowMultipleSelection = field.AllowMultipleSelection;
                    efField.MandatoryCurrencyID = field.MandatoryCurrencyID;
                    efField.DisplayFormat = field.DisplayFormat;
                    efField.MandatoryEventTypeID = field.MandatoryEventTypeID;
                    efField.Formula = field.Formula;
                    efField.IsCalculatedCurrency = field.IsCalculatedCurrency;
                    efField.FieldIDForCurrency = field.FieldIDForCurrency;
                    efField.AllowUnauthorizedUsers = field.AllowUnauthorizedUsers;
                    efField.LinkedFieldID = field.LinkedFieldID;
                    efField.LinkedEntityID = field.LinkedEntityID;
                    efField.DefaultValue = field.DefaultValue;
                    efField.IsWholeNumber = field.IsWholeNumber;
                    efField.MinimumNumericValue = field.MinimumNumericValue;
                    efField.MaximumNumericValue = field.MaximumNumericValue;
                    efField.UpdateDate = DateTime.Now;
                    efField.UpdateUserID = UserID;

                    // A null item table leaves the field's list items untouched.
                    if (field.FieldListItems == null)
                        continue;
                    foreach (SystemTables.FieldListItem item in field.FieldListItems.Entries)
                    {
                        CyleFen.FieldListItem efItem;
                        // List items follow the same rule: an ID missing or 0 or less means
                        // insert.
                        if (item.New || item.ID == null || item.ID <= 0)
                        {
                            if (item.Deleted)
                                continue;
                            efItem = new CyleFen.FieldListItem();
                            efField.FieldListItems.Add(efItem);
                        }
                        else
                        {
                            efItem = context.FieldListItems.Single(i => i.FieldListItemID == item.ID);
                            if (item.Deleted)
                            {
                                efItem.DeleteLanguageEntries(efItem, context.FieldListItemsLNGs, efItem.FieldListItemsLNGs);
                                context.FieldListItems.Remove(efItem);
                                continue;
                            }
                        }
                        efItem.InitCommonFields(efItem, item, efItem.FieldListItemsLNGs, OrganizationIdentifier);
                    }
                }
            }
            // A single SaveChanges for every group; the count covers all rows written, texts and
            // mappings included.
            count = context.SaveChanges();
            // Only fields that arrived with a negative temporary ID get an entry, keyed by that ID
            // and holding the saved FieldID. Example: a field sent as -2 and saved as 57 sets
            // newFieldIDs[-2] = 57. The indexer overwrites any key already present.
            foreach (var newField in newFields.Where(f => f.Item1.ID != null && f.Item1.ID < 0))
                newFieldIDs[(int)newField.Item1.ID.Value] = newField.Item2.FieldID;
            return count;
        }

        private void deleteField(TopContractsV01Entities context, CyleFen.Field efField, bool cascadeDelete)
        {
            // Only with cascadeDelete are the values that contracts hold for the field removed;
            // without it they are left in place.
            if (cascadeDelete)
                context.ContractFields.RemoveRange(context.ContractFields.Where(cf => cf.FieldID == efField.FieldID));
            // ToList copies the items before they are removed, as for the group's fields.
            foreach (CyleFen.FieldListItem efItem in efField.FieldListItems.ToList())
            {
                efItem.DeleteLanguageEntries(efItem, context.FieldListItemsLNGs, efItem.FieldListItemsLNGs);
                context.FieldListItems.Remove(efItem);
            }
            // The field's texts and the field itself are only staged; the caller's SaveChanges
            // commits them.
            efField.DeleteLanguageEntries(efField, context.FieldsLNGs, efField.FieldsLNGs);
            context.Fields.Remove(efField);
        }

        /// <summary>
        /// Saves catalogs (the entities): as contract types flagged IsCatalog (a new one with its
        /// field group), with their selector field and, for stored catalogs, the default fields
        /// their records show in an item.
        /// </summary>
        public int SaveEntities(SystemTables.ContractTypes entities)
        {
            TopContractsV01Entities context = GetContext();
            // The highest ID before saving, or 0 for an empty table; rows above it afterwards are
            // the catalogs this save created. Example: last ID 40 and new catalogs 41 and 42 means
            // both get a field group below.
            long lastID = context.ContractTypes.Select(ct => (long?)ct.ContractTypeID).Max() ?? 0;
            // The contract-type rows themselves are written by the Save overload for
            // ContractTypes, and its count is what this method returns.
            int count = Save(entities);
            // IDs of kept entries that have one; new catalogs without an ID are found through
            // lastID instead.
            List<long> ids = entities.Entries.Where(e => !e.Deleted && e.ID != null).Select(e => e.ID.Value).ToList();
            foreach (CyleFen.ContractType efCatalog in context.ContractTypes.Where(ct => ct.ContractTypeID > lastID || ids.Contains(ct.ContractTypeID)).ToList())
            {
                // Every catalog in this save is flagged, new or stored; only new ones go on to get
                // a group.
                efCatalog.IsCatalog = true;
                if (efCatalog.ContractTypeID <= lastID)
                    continue;
                // A new catalog's group is a single-record group visible to all roles (1) and only
                // to the types it is mapped to (2). It copies the catalog's text in each culture
                // and is mapped to that catalog alone.
                CyleFen.FieldGroup efGroup = new CyleFen.FieldGroup() { OrganizationIdentifier = OrganizationIdentifier, ContractTypeVisibility = 2, RolesVisibility = 1, DisplayOrder = 1, SingleRecord = true, DateCreated = DateTime.Now };
                foreach (CyleFen.ContractTypesLNG efText in efCatalog.ContractTypesLNGs)
                    efGroup.FieldGroupsLNGs.Add(new FieldGroupsLNG() { CultureId = efText.CultureId, DescShort = efText.DescShort, DescLong = efText.DescLong, OrganizationIdentifier = OrganizationIdentifier });
                efGroup.FieldGroupsContractTypesMAPs.Add(new FieldGroupsContractTypesMAP() { ContractType = efCatalog, OrganizationIdentifier = OrganizationIdentifier, DateCreated = DateTime.Now });
                context.FieldGroups.Add(efGroup);
            }
            foreach (SystemTables.ContractType entry in entities.Entries.Where(e => !e.Deleted && e.ID != null && e.DefaultEntityFields != null))
                foreach (ContractTypesFieldsToCreateDefault field in entry.DefaultEntityFields)
                {
                    long catalogID = entry.ID.Value;
                    // A catalog's default field is the row matching its catalog and field pair, or
                    // null when none is stored yet.
                    CyleFen.ContractTypesFieldsToCreateDefault efField = context.ContractTypesFieldsToCreateDefaults.FirstOrDefault(d => d.ContractTypeID == catalogID && d.FieldID == field.FieldID);
                    if (field.Deleted)
                    {
                        if (efField != null)
                            context.ContractTypesFieldsToCreateDefaults.Remove(efField);
                        continue;
                    }
                    // A missing row is added; new or stored, it then takes the entry's Editable
                    // and ColumnNumber.
                    if (efField == null)
                        context.ContractTypesFieldsToCreateDefaults.Add(efField = new CyleFen.ContractTypesFieldsToCreateDefault() { ContractTypeID = catalogID, FieldID = field.FieldID, OrganizationIdentifier = OrganizationIdentifier, DateCreated = DateTime.Now });
                    efField.Editable = field.Editable;
                    efField.ColumnNumber = field.ColumnNumber;
                }
            // Commits the flags, groups and default fields; these rows are not in the returned
            // count.
            context.SaveChanges();
            return count;
        }

        /// <summary>
        /// Gives every record of a catalog a row for each catalog field it has no value for yet,
        /// so fields added to a catalog appear in its existing records.
        /// </summary>
        public void AddEntityRecordsForNewEntityFields()
        {
            TopContractsV01Entities context = GetContext();
            // Gives one (catalog, group, field) triple for each field of each group mapped to a
            // catalog.
            var catalogFields = context.FieldGroupsContractTypesMAPs.Where(m => m.ContractType.IsCatalog == true)
                .SelectMany(m => m.FieldGroup.Fields.Select(f => new { m.ContractTypeID, f.FieldGroupID, f.FieldID })).ToList();
            foreach (var catalogField in catalogFields)
            {
                // Only records of that catalog with no row yet for the field get one, holding no
                // value and RecordCounter 1. Example: catalog with fields 10 and 11, record 100
                // holding field 10 and record 101 holding none adds (100, 11), (101, 10) and (101,
                // 11).
                foreach (long recordID in context.Contracts.Where(c => c.ContractTypeID == catalogField.ContractTypeID && !c.ContractFields.Any(cf => cf.FieldID == catalogField.FieldID)).Select(c => c.ContractID).ToList())
                    context.ContractFields.Add(new CyleFen.ContractField() { ContractID = recordID, FieldGroupID = catalogField.FieldGroupID, FieldID = catalogField.FieldID, RecordCounter = 1, OrganizationIdentifier = OrganizationIdentifier, UpdateDate = DateTime.Now });
            }
            // Nothing is committed until every missing row is staged.
            context.SaveChanges();
        }

        /// <summary>
        /// A catalog's selector field is the field that holds a record's name; a catalog with
        /// fields and no selector gets its first field as the selector.
        /// </summary>
        public void CreateFieldsCopiedFromCatalogTypeField(SystemTables.ContractTypes entities)
        {
            TopContractsV01Entities context = GetContext();
            // A selector counts as missing when it is null or 0 or less.
            foreach (CyleFen.ContractType efCatalog in context.ContractTypes.Where(ct => ct.IsCatalog == true && (ct.SelectorFieldID == null || ct.SelectorFieldID <= 0)).ToList())
            {
                // The field with the lowest DisplayOrder across all groups mapped to the catalog;
                // a catalog without fields keeps no selector.
                CyleFen.Field first = efCatalog.FieldGroupsContractTypesMAPs.SelectMany(m => m.FieldGroup.Fields).OrderBy(f => f.DisplayOrder).FirstOrDefault();
                if (first != null)
                    efCatalog.SelectorFieldID = first.FieldID;
            }
            context.SaveChanges();
        }

        public void CreateLinkBetweenItems(long sourceItemID, long targetItemID)
        {
            TopContractsV01Entities context = GetContext();
            // Both directions are checked, so an existing link stored as (B, A) also counts for
            // (A, B). The pair is stored once, in the order given.
            if (!context.ContractRelations.Any(r => (r.ContractID == sourceItemID && r.RelatedContractID == targetItemID) || (r.ContractID == targetItemID && r.RelatedContractID == sourceItemID)))
            {
                context.ContractRelations.Add(new CyleFen.ContractRelation() { ContractID = sourceItemID, RelatedContractID = targetItemID, OrganizationIdentifier = OrganizationIdentifier, Created = DateTime.Now });
                context.SaveChanges();
            }
        }

        public void RemoveLinksBetweenItems(long sourceItemID, long targetItemID)
        {
            TopContractsV01Entities context = GetContext();
            // Removes the pair in both directions; SaveChanges is called even when nothing
            // matched.
            context.ContractRelations.RemoveRange(context.ContractRelations.Where(r => (r.ContractID == sourceItemID && r.RelatedContractID == targetItemID) || (r.ContractID == targetItemID && r.RelatedContractID == sourceItemID)));
            context.SaveChanges();
        }

        private static TopContractsV01Entities newContext()
        {
            // Every call gives a new context, so each static lookup below works on its own.
            return new TopContractsV01Entities(Utilities.getTestEnvName(null));
        }

        /// <summary>True when some contract holds a value of the field.</summary>
        public static bool CheckFieldMappingWithContract(long FieldID)
        {
            return newContext().ContractFields.Any(cf => cf.FieldID == FieldID);
        }

        /// <summary>True when some contract holds a value of the group.</summary>
        public static bool CheckFieldGroupMappingWithContract(long FieldGroupID)
        {
            return newContext().ContractFields.Any(cf => cf.FieldGroupID == FieldGroupID);
        }

        /// <summary>True when some contract of the type holds a value of the group.</summary>
        public static bool CheckFieldGroupContractTypeMapping(long FieldGroupID, long ContractTypeID)
        {
            return newContext().ContractFields.Any(cf => cf.FieldGroupID == FieldGroupID && cf.Contract.ContractTypeID == ContractTypeID);
        }

        /// <summary>The field group mapped to the catalog, or 0 when it has none.</summary>
        public static long GetFieldGroupIDMappedToCatalog(long CatalogID)
        {
            // FirstOrDefault on a long gives 0 when the catalog has no map row; with several rows,
            // which one is taken is not fixed by any order.
            return newContext().FieldGroupsContractTypesMAPs.Where(m => m.ContractTypeID == CatalogID).Select(m => m.FieldGroupID).FirstOrDefault();
        }

        public static bool IsCatalogMappedWithFields(long CatalogID)
        {
            // True when some field links to the catalog.
            return newContext().Fields.Any(f => f.LinkedEntityID == CatalogID);
        }

        /// <summary>True when any of the catalog records is chosen in a field of an item.</summary>
        public static bool IsCatalogRecordIsMappedWithItems(List<long> CatalogRecordIDs)
        {
            // Contract fields hold a record's ID as text, so the IDs are turned into strings and
            // compared as strings. Example: IDs 12 and 30 match the values "12" and "30". Any
            // linked field counts, whichever catalog it links to.
            List<string> values = CatalogRecordIDs.Select(id => id.ToString()).ToList();
            return newContext().ContractFields.Any(cf => cf.Field.LinkedEntityID != null && values.Contains(cf.FieldValue));
        }

        /// <summary>
        /// The selector value of every record of the catalog that the field's group is mapped to.
        /// </summary>
        public static List<EntityRecordValues> GetSelectorFieldValues(long FieldID, string CultureIdentifier)
        {
            TopContractsV01Entities context = newContext();
            // Only rows of records whose type is a catalog are kept.
            return context.ContractFields.Where(cf => cf.FieldID == FieldID && cf.Contract.ContractType.IsCatalog == true)
                .Select(cf => new EntityRecordValues() { ContractID = cf.ContractID, FieldGroupID = cf.FieldGroupID, FieldID = cf.FieldID, FieldValue = cf.FieldValue, FieldCurrencyID = cf.FieldCurrencyID })
                .ToList();
        }

        /// <summary>The values of one catalog record in one field group.</summary>
        public static List<EntityRecordValues> GetSelectorEntityFieldValues(long ContractID, long FieldGroupID)
        {
            return newContext().ContractFields.Where(cf => cf.ContractID == ContractID && cf.FieldGroupID == FieldGroupID)
                .Select(cf => new EntityRecordValues() { ContractID = cf.ContractID, FieldGroupID = cf.FieldGroupID, FieldID = cf.FieldID, FieldValue = cf.FieldValue, FieldCurrencyID = cf.FieldCurrencyID })
                .ToList();
        }

        /// <summary>The field group (with its fields) of the catalog a reference field links to.</summary>
        public static SystemTables.FieldGroup GetCatalogWithFields(long FieldID, string CultureIdentifier)
        {
            TopContractsV01Entities context = newContext();
            // Null when the field is missing or links to no catalog.
            long? catalogID = context.Fields.Where(f => f.FieldID == FieldID).Select(f => f.LinkedEntityID).FirstOrDefault();
            long groupID = context.FieldGroupsContractTypesMAPs.Where(m => m.ContractTypeID == catalogID).Select(m => m.FieldGroupID).FirstOrDefault();
            // Loads the catalog groups through the same context; FirstOrDefault gives null when
            // none of them has groupID.
            return SystemTables.FieldGroups.GetFieldGroupsOfCatalogs(true, true, false, CultureIdentifier, context).Entries.FirstOrDefault(g => g.ID == groupID);
        }

        /// <summary>
        /// The groups the user may see in a search: groups open to all roles or mapped with view
        /// rights to the user's default role, that the category's types show (all categories for
        /// a category ID of 0 or less).
        /// </summary>
        public static List<long> GetFilteredGroupsForSearch(long UserID, long categoryID)
        {
            TopContractsV01Entities context = newContext();
            // Only the user's default role is used in the role test below.
            long? roleID = context.Users.Where(u => u.UserID == UserID).Select(u => u.DefaultRoleID).FirstOrDefault();
            // A group passes the role test when open to all roles (1) or mapped with AllowView to
            // the default role. It passes the category test when the category is 0 or less, when
            // it is visible to all types, or when it is mapped to a type whose parent is the
            // category. Example: category 5 keeps a group mapped to type 8 whose parent is 5, but
            // not one mapped only to type 5.
            return context.FieldGroups.Where(g => (g.RolesVisibility == 1 || g.FieldGroupsRolesMAPs.Any(m => m.RoleID == roleID && m.AllowView))
                    && (categoryID <= 0 || g.ContractTypeVisibility == 1 || g.FieldGroupsContractTypesMAPs.Any(m => m.ContractType.ParentContractTypeID == categoryID)))
                .Select(g => g.FieldGroupID).ToList();
        }

        public static List<long> GetFieldGroupsMappedToAllContractTypes()
        {
            // Visibility 1 is the value SaveFields writes for groups visible to all contract
            // types.
            return newContext().FieldGroups.Where(g => g.ContractTypeVisibility == 1).Select(g => g.FieldGroupID).ToList();
        }

        public static List<long> GetFieldGroupIDsMappedToContractTypeID(long ContractTypeID)
        {
            return newContext().FieldGroupsContractTypesMAPs.Where(m => m.ContractTypeID == ContractTypeID).Select(m => m.FieldGroupID).ToList();
        }

        /// <summary>
        /// Checks that every contract field points at a field of its own group and every contract
        /// user at a role; with system tables, that every field group has a text in the culture.
        /// Returns the problems found, one per line, or an empty string.
        /// </summary>
        public static string ValidateDatabase(string CultureIdentifier, bool ProcessSystemTables)
        {
            TopContractsV01Entities context = newContext();
            List<string> problems = new List<string>();
            // Contract fields whose field belongs to a different group than the row names, with
            // each contract reported once.
            problems.AddRange(context.ContractFields.Where(cf => cf.Field.FieldGroupID != cf.FieldGroupID).Select(cf => cf.ContractID).Distinct().ToList()
                .Select(id => "Contract " + id + " holds a field outside its group"));
            // Contract users whose Role is null.
            problems.AddRange(context.ContractUsers.Where(cu => cu.Role == null).Select(cu => cu.ContractID).Distinct().ToList()
                .Select(id => "Contract " + id + " has a user with no role"));
            if (ProcessSystemTables)
                problems.AddRange(context.FieldGroups.Where(g => !g.FieldGroupsLNGs.Any(l => l.CultureId.Trim() == CultureIdentifier)).Select(g => g.FieldGroupID).ToList()
                    .Select(id => "Field group " + id + " has no text in " + CultureIdentifier));
            // One problem per line with Environment.NewLine; no problems gives an empty string.
            return string.Join(Environment.NewLine, problems);
        }
    }
}
