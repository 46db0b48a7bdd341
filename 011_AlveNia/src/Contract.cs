using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using BelneVio;
using BelneVio.Diagnostics;

namespace AlveNia
{
    /// <summary>
    /// A contract (item) with the sections clients read and send back: properties, field groups,
    /// users, events, documents, alerts, galleries, applications, parent and child links.
    /// Save writes every section through the entries' UpdateEntity.
    /// </summary>
    public partial class Contract
    {
        public long ID { get; set; }
        public bool New { get; set; }
        public bool Deleted { get; set; }

        public ContractProperties Properties { get; set; }
        public List<ContractFieldGroup> ContractFieldGroups { get; set; }
        public List<ContractUser> ContractUsers { get; set; }
        public List<ContractActivity> ContractActivities { get; set; }
        public List<ContractDoc> ContractDocs { get; set; }
        public List<ContractTodo> ContractTodos { get; set; }
        public List<ContractGallery> ContractGalleries { get; set; }
        public List<ContractApplication> ContractApplications { get; set; }
        public List<ChildContract> ChildContracts { get; set; }
        public List<ContractRelation> ContractRelations { get; set; }

        public Contract()
        {
            Properties = new ContractProperties();
            ContractFieldGroups = new List<ContractFieldGroup>();
            ContractUsers = new List<ContractUser>();
            ContractActivities = new List<ContractActivity>();
            ContractDocs = new List<ContractDoc>();
            ContractTodos = new List<ContractTodo>();
            ContractGalleries = new List<ContractGallery>();
            ContractApplications = new List<ContractApplication>();
        }

        /// <summary>
        /// A new contract of the given type, owned by the given user in the given role. It gets
        /// an ID when saved.
        /// </summary>
        public Contract(Guid OrganizationIdentifier, string Name, long ContractTypeID, long? StatusID, long UserID, long RoleID)
            : this()
        {
            New = true;
            Properties.OrganizationIdentifier = OrganizationIdentifier;
            Properties.Name = Name;
            Properties.ContractTypeID = ContractTypeID;
            Properties.StatusID = (int?)StatusID;
            Properties.DateCreated = DateTime.Now;
            Properties.UpdateUserID = UserID;
            ContractUsers.Add(new ContractUser() { New = true, EntryId = UserID, RoleID = RoleID });
        }

        /// <summary>
        /// A new record of a catalogue (as the catalogue import, sync and record dialog make one):
        /// of the catalogue's type, owned by the given user, with the catalogue's field groups
        /// holding an empty field each, to be filled. The access identifier and preferences are
        /// not read.
        /// </summary>
        public Contract(Guid organizationID, string accessIdentifier, long contractTypeID, long? statusID, long ownerID, long id, object userPrefs)
            : this(organizationID, null, contractTypeID, statusID, ownerID, 0)
        {
            ID = id;
            CyleFen.TopContractsV01Entities context = getContext(null);
            ContractFieldGroups.AddRange(context.FieldGroupsContractTypesMAPs.Where(m => m.ContractTypeID == contractTypeID).ToList()
                .Select(m => new ContractFieldGroup(new SystemTables.FieldGroup(m.FieldGroup, context), context)));
        }

        /// <summary>
        /// Reads a stored contract with the requested sections. Sections left out stay empty.
        /// </summary>
        public Contract(long ContractID, ContractSectionPaging Paging, long? UserID, ContractSections Sections, string CultureIdentifier = null, object contextOrConnectionString = null)
            : this()
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);

            CyleFen.Contract efContract = context.Contracts.SingleOrDefault(c => c.ContractID == ContractID);
            if (efContract == null)
                throw new ExceptionDataContractReadNoSuchContract();

            ID = ContractID;
            Properties = new ContractProperties(ContractID, UserID, context);

            if ((Sections & ContractSections.Fields) != 0)
            {
                List<CyleFen.FieldGroup> storedGroups = efContract.ContractFields.Select(f => f.FieldGroup).Distinct().ToList();
                foreach (CyleFen.FieldGroup efGroup in storedGroups)
                    ContractFieldGroups.Add(new ContractFieldGroup(context, efGroup, ContractID));
                // The groups of the item's type that hold no value yet come with an empty field each
                // (the organization's groups open to all types count for items, not for catalogue records).
                long contractTypeID = efContract.ContractTypeID;
                Guid organization = efContract.OrganizationIdentifier;
                bool allTypesGroups = efContract.ContractType.IsCatalog != true;
                foreach (CyleFen.FieldGroup efGroup in context.FieldGroups.Where(g => (allTypesGroups && g.ContractTypeVisibility == 1 && g.OrganizationIdentifier == organization)
                                                                                    || g.FieldGroupsContractTypesMAPs.Any(m => m.ContractTypeID == contractTypeID))
                                                                          .ToList().Except(storedGroups))
                    ContractFieldGroups.Add(emptyGroup(efGroup, context));
            }
            if ((Sections & ContractSections.AuthorizedEntities) != 0)
                ContractUsers.AddRange(efContract.ContractUsers.ToList().Select(u => new ContractUser(u, context)));
            if ((Sections & ContractSections.Events) != 0)
                ContractActivities.AddRange(efContract.ContractActivities.ToList().Select(a => new ContractActivity(a, context)));
            if ((Sections & ContractSections.Documents) != 0)
                ContractDocs.AddRange(efContract.ContractDocs.ToList().Select(d => new ContractDoc(d, context)));
            if ((Sections & ContractSections.Alerts) != 0)
                ContractTodos.AddRange(efContract.ContractTodos.ToList().Select(t => new ContractTodo(t, context)));
            if ((Sections & ContractSections.Gallery) != 0)
                ContractGalleries.AddRange(efContract.ContractGalleries.ToList().Select(g => new ContractGallery(g, context)));
            if ((Sections & ContractSections.Applications) != 0)
                ContractApplications.AddRange(efContract.ContractApplications.ToList().Select(a => new ContractApplication(a, context)));
            if ((Sections & ContractSections.ChildContract) != 0)
                ChildContracts = context.Contracts.Where(c => c.ParentContractID == ContractID).ToList()
                                                  .Select(c => new ChildContract(ref context, c, new List<long>() { ContractID })).ToList();
            if ((Sections & ContractSections.ParantContract) != 0)
            {
                // The parent first, then the items linked to this one in either direction.
                ContractRelations = new ContractRelation(ref context, efContract).ContractRelations ?? new List<ContractRelation>();
                if (efContract.ParentContractID != null)
                    ContractRelations.Insert(0, new ContractRelation(ref context, efContract.Contract1));
            }
        }

        /// <summary>
        /// A group holding no value: an empty field for each of its fields, and for a reference
        /// field one for each default field of its catalogue (as a stored reference field is read).
        /// </summary>
        private static ContractFieldGroup emptyGroup(CyleFen.FieldGroup efGroup, CyleFen.TopContractsV01Entities context)
        {
            ContractFieldGroup group = new ContractFieldGroup(new SystemTables.FieldGroup(efGroup, context), context);
            foreach (ContractField link in group.ContractFields.Where(f => f.FieldType == FieldTypes.EntityLink).ToList())
            {
                long? catalogID = efGroup.Fields.Single(f => f.FieldID == link.EntryId).LinkedEntityID;
                foreach (CyleFen.Field catalogField in context.ContractTypesFieldsToCreateDefaults.Where(d => d.ContractTypeID == catalogID).Select(d => d.Field).OrderBy(f => f.DisplayOrder).ToList())
                {
                    ContractField field = new ContractField() { EntryId = link.EntryId, FieldGroupID = link.FieldGroupID, FieldType = link.FieldType, RecordCounter = link.RecordCounter,
                                                                CatalogFieldID = catalogField.FieldID, CatalogFieldType = (FieldTypes)catalogField.FieldType };
                    if (field.CatalogFieldType == FieldTypes.ListSingle || field.CatalogFieldType == FieldTypes.ListMultiple)
                        field.InitListOptions(catalogField, ref field);
                    group.ContractFields.Insert(group.ContractFields.IndexOf(link), field);
                }
                group.ContractFields.Remove(link);
            }
            return group;
        }

        /// <summary>
        /// Writes the contract and its sections and returns its ID. A deleted contract is removed
        /// with its rows.
        /// </summary>
        public long Save(int UserID, bool AllowChangeAuditing, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);

            CyleFen.Contract efContract;
            if (New)
            {
                efContract = new CyleFen.Contract();
                efContract.ContractUpdateDetail = new CyleFen.ContractUpdateDetail();
                context.Contracts.Add(efContract);
            }
            else
            {
                efContract = context.Contracts.SingleOrDefault(c => c.ContractID == ID);
                if (efContract == null)
                    throw new ExceptionDataContractReadNoSuchContract();
            }

            if (Deleted)
            {
                context.ContractFields.RemoveRange(efContract.ContractFields);
                context.ContractUsers.RemoveRange(efContract.ContractUsers);
                context.ContractTodos.RemoveRange(efContract.ContractTodos);
                context.ContractActivities.RemoveRange(efContract.ContractActivities);
                context.ContractDocs.RemoveRange(efContract.ContractDocs);
                context.SearchResultsContracts.RemoveRange(context.SearchResultsContracts.Where(r => r.ContractId == ID));
                context.ContractUpdateDetails.RemoveRange(context.ContractUpdateDetails.Where(d => d.ContractID == ID));
                // Its children no longer name it as their parent.
                foreach (CyleFen.Contract child in efContract.Contracts1.ToList())
                    child.ParentContractID = null;
                context.Contracts.Remove(efContract);
                context.SaveChanges();
                return ID;
            }

            Properties.UpdateDate = DateTime.Now;
            Properties.UpdateUserID = UserID;
            Properties.updateEfFields(ref efContract);
            if (New)
            {
                context.SaveChanges();
                ID = efContract.ContractID;
                Properties.ContractID = ID;
            }

            // A section left null (not read, or not the user's to change) stays as stored.
            Guid organization = Properties.OrganizationIdentifier;
            Exception e;
            if (ContractFieldGroups != null)
                foreach (ContractFieldGroup group in ContractFieldGroups)
                    if ((e = group.UpdateEntity(ref context, efContract.ContractFields, context.ContractFields, ID, organization)) != null)
                        throw e;
            // A new entry of a user the item already lists (a new catalogue record's owner, stored
            // when the record was created) adds no second row.
            if (ContractUsers != null)
                foreach (ContractUser user in ContractUsers.Where(u => !(u.New && efContract.ContractUsers.Any(s => s.UserID == u.EntryId))))
                    if ((e = user.UpdateEntity(ref context, efContract.ContractUsers, context.ContractUsers, ID, organization)) != null)
                        throw e;
            if (ContractActivities != null)
                foreach (ContractActivity activity in ContractActivities)
                    if ((e = activity.UpdateEntity(ref context, efContract.ContractActivities, context.ContractActivities, ID, organization)) != null)
                        throw e;
            // A new document or gallery takes the ID its row is stored under (the business layer
            // names its file or folder by it).
            List<Action> takeNewIDs = new List<Action>();
            if (ContractDocs != null)
                foreach (ContractDoc doc in ContractDocs)
                    if ((e = saveNewWithID(doc, ref context, efContract.ContractDocs, context.ContractDocs, ID, organization, takeNewIDs)) != null)
                        throw e;
            if (ContractTodos != null)
                foreach (ContractTodo todo in ContractTodos)
                    if ((e = todo.UpdateEntity(ref context, efContract.ContractTodos, context.ContractTodos, ID, organization)) != null)
                        throw e;
            if (ContractGalleries != null)
                foreach (ContractGallery gallery in ContractGalleries)
                    if ((e = saveNewWithID(gallery, ref context, efContract.ContractGalleries, context.ContractGalleries, ID, organization, takeNewIDs)) != null)
                        throw e;
            if (ContractApplications != null)
                foreach (ContractApplication application in ContractApplications)
                    if ((e = application.UpdateEntity(ref context, efContract.ContractApplications, context.ContractApplications, ID, organization)) != null)
                        throw e;

            // Every row added or changed carries the saving user and time.
            foreach (DbEntityEntry<CyleFen.EFContractRelatedEntryWithUpdate> entry in context.ChangeTracker.Entries<CyleFen.EFContractRelatedEntryWithUpdate>()
                                                                                     .Where(en => en.State == EntityState.Added || en.State == EntityState.Modified).ToList())
            {
                entry.Entity.UpdatingUserID = UserID;
                entry.Entity.UpdatingDate = DateTime.Now;
            }
            context.SaveChanges();
            takeNewIDs.ForEach(takeNewID => takeNewID());
            New = false;
            Logger.WriteGeneralVerbose("Contract class - Save", "Contract #{0} saved by user {1}", ID, UserID);
            return ID;
        }

        /// <summary>
        /// Saves an entry into the contract's rows; a row it adds gets, once stored, its ID passed
        /// back to the entry by the action added to takeNewIDs.
        /// </summary>
        private static Exception saveNewWithID<T>(ContractRelatedEntryOneToMany<T> entry, ref CyleFen.TopContractsV01Entities context, ICollection<T> rows, DbSet<T> contextRows,
                                                  long ID, Guid organization, List<Action> takeNewIDs) where T : CyleFen.EFContractRelatedEntry
        {
            List<T> stored = rows.ToList();
            Exception e = entry.UpdateEntity(ref context, rows, contextRows, ID, organization);
            foreach (T row in rows.Except(stored).ToList())
                takeNewIDs.Add(() => entry.EntryId = row.EntryIdentifier.Value);
            return e;
        }

        /// <summary>
        /// Every record (contract) of a catalog type, with its fields and users.
        /// </summary>
        public static IEnumerable<Contract> GetRecordsOfCatalogType(long ContractTypeID, Guid OrganizationIdentifier, int UserID, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);
            List<long> ids = context.Contracts.Where(c => c.ContractTypeID == ContractTypeID && c.OrganizationIdentifier == OrganizationIdentifier)
                                              .Select(c => c.ContractID).ToList();
            return ids.Select(id => new Contract(id, new ContractSectionPaging().SetDontPage(), UserID, ContractSections.Properties | ContractSections.Fields | ContractSections.AuthorizedEntities, null, context)).ToList();
        }

        /// <summary>
        /// The catalog records (contracts) of the given IDs, with their fields and users.
        /// </summary>
        public static IEnumerable<Contract> GetCatalogRecordsFromIDs(string CultureIdentifier, Guid OrganizationIdentifier, List<long> ContractIDs, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);
            List<long> ids = context.Contracts.Where(c => ContractIDs.Contains(c.ContractID) && c.OrganizationIdentifier == OrganizationIdentifier)
                                              .Select(c => c.ContractID).ToList();
            return ids.Select(id => new Contract(id, new ContractSectionPaging().SetDontPage(), null, ContractSections.Properties | ContractSections.Fields | ContractSections.AuthorizedEntities, CultureIdentifier, context)).ToList();
        }
    }
}
