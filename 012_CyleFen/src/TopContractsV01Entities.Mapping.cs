/*
 * Configures the Entity Framework code-first model while EF builds it. One convention names the
 * table of each entity type after the DbSet property that exposes it, and three type-wide rules
 * drop identifier properties inherited from shared base classes. Each entity then gets its key
 * where needed and one Fk call per navigation. Fk reads the CLR type of the foreign key to choose
 * between a required and an optional relation, so changing a key property between long and long?
 * changes the model. The builder passed in is the only shared state; the two one-to-one links are
 * set directly with WithOptional.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// The mapping of the entities to the tables of Database/schema.sql: every table is named as
    /// its set, keys that aren't ID or TypeName+ID are named here, and every navigation is tied
    /// to its foreign-key column. TS columns are plain binary: SQLite generates no row versions.
    /// </summary>
    public partial class TopContractsV01Entities
    {
        /// <summary>
        /// EF6 runs this once per context type and caches the model, so a mapping change takes
        /// effect only when the process starts again.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder mb)
        {
            // Maps each entity type to the name of its DbSet property: for example,
            // DbSet<StatusesCategoryMap> StatusesCategoryMaps maps StatusesCategoryMap to
            // "StatusesCategoryMaps". ToDictionary throws if two sets share an element type, so
            // each entity type must have exactly one set.
            var setNames = GetType().GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                .ToDictionary(p => p.PropertyType.GetGenericArguments()[0], p => p.Name);
            // Types() reaches every entity type in the model, including types found only through
            // navigations. Such a type with no DbSet has no entry, and the indexer throws
            // KeyNotFoundException while the model is built.
            mb.Types().Configure(t => t.ToTable(setNames[t.ClrType]));

            // The identifiers the common code reads and writes are not columns.
            mb.Types<SysTableEntryExtensionBaseOfBase>().Configure(t => t.Ignore(e => e.EntryIdentifier));
            // Types<T>() applies to every entity type deriving from the given base, so one line
            // per base class keeps these properties out of the model for all of its entities.
            mb.Types<EFContractRelatedEntry>().Configure(t => { t.Ignore(e => e.EntryIdentifier); t.Ignore(e => e.ParentIdentifier); t.Ignore(e => e.TheOrganizationIdentifier); });
            // The same applies to the updating user and date of entities built on
            // EFContractRelatedEntryWithUpdate.
            mb.Types<EFContractRelatedEntryWithUpdate>().Configure(t => { t.Ignore(e => e.UpdatingUserID); t.Ignore(e => e.UpdatingDate); });
            // ContractTodoUnit.Organization is the unit of UnitID, many to one: no single row stands behind this end.
            mb.Entity<Organization>().Ignore(e => e.ContractTodoUnit);

            // AppSetting holds one row per organization. Each Fk to AppSetting below joins on a
            // row's OrganizationIdentifier, and because Guid is not nullable every one of those
            // relations is required.
            mb.Entity<AppSetting>().HasKey(e => e.OrganizationIdentifier);
            mb.Entity<Application>().HasKey(e => e.ApplicationID);
            Fk(mb, (Application e) => e.AppSetting, p => p.Applications, e => e.OrganizationIdentifier);
            Fk(mb, (Application e) => e.User, p => p.Applications, e => e.UpdateUserID);

            mb.Entity<AutoEvent>().HasKey(e => e.AutoEventsID);
            Fk(mb, (AutoEvent e) => e.ContractType, p => p.AutoEvents, e => e.ContractTypeID);
            Fk(mb, (AutoEvent e) => e.EventType, p => p.AutoEvents, e => e.EventTypeID);
            // Organization stands for a unit and is keyed by UnitID, so navigations named
            // Organization join on a unit column, such as UnitID here or OwnerUnitID on Contract.
            Fk(mb, (AutoEvent e) => e.Organization, p => p.AutoEvents, e => e.UnitID);
            Fk(mb, (AutoEvent e) => e.Status, p => p.AutoEvents, e => e.StatusID);

            // An AutoUser row is keyed by the user it stands for.
            mb.Entity<AutoUser>().HasKey(e => e.AutoUsersID);
            // HasRequired followed by WithOptional is a one-to-one in which the dependent's key is
            // also the foreign key, so no HasForeignKey follows. AutoUsersID must equal the key of
            // an existing user, and a user has at most one AutoUser.
            mb.Entity<AutoUser>().HasRequired(e => e.User).WithOptional(p => p.AutoUser);
            Fk(mb, (AutoUser e) => e.ContractType, p => p.AutoUsers, e => e.ContractTypeID);
            Fk(mb, (AutoUser e) => e.Organization, p => p.AutoUsers, e => e.UnitID);
            Fk(mb, (AutoUser e) => e.Status, p => p.AutoUsers, e => e.StatusID);

            // CategoryChildMaps1 of a category are the maps whose source it is; ContractType is the target.
            Fk(mb, (CategoryChildMap e) => e.ContractType, p => p.CategoryChildMaps, e => e.TargetCategoryID);
            // Two relations between the same pair of types need their inverses named, as here, so
            // that EF pairs each navigation with the right key column.
            Fk(mb, (CategoryChildMap e) => e.ContractType1, p => p.CategoryChildMaps1, e => e.SourceCategoryID);

            Fk(mb, (Contract e) => e.AppSetting, p => p.Contracts, e => e.OrganizationIdentifier);
            // Self reference: Contract1 is the contract named by ParentContractID, and Contracts1
            // lists the contracts that name this one as their parent.
            Fk(mb, (Contract e) => e.Contract1, p => p.Contracts1, e => e.ParentContractID);
            Fk(mb, (Contract e) => e.ContractType, p => p.Contracts, e => e.ContractTypeID);
            Fk(mb, (Contract e) => e.Currency, p => p.Contracts, e => e.DisplayCurrencyID);
            Fk(mb, (Contract e) => e.Organization, p => p.Contracts, e => e.OwnerUnitID);
            Fk(mb, (Contract e) => e.Status, p => p.Contracts, e => e.StatusID);

            mb.Entity<ContractActivity>().HasKey(e => e.ActivityID);
            Fk(mb, (ContractActivity e) => e.ContractField, p => p.ContractActivities, e => e.SourceContractFieldGroupFieldID);
            Fk(mb, (ContractActivity e) => e.Contract, p => p.ContractActivities, e => e.ContractID);
            Fk(mb, (ContractActivity e) => e.EventType, p => p.ContractActivities, e => e.EventTypeID);
            Fk(mb, (ContractActivity e) => e.User, p => p.ContractActivities, e => e.UpdateUserID);

            // Composite key, so a user appears at most once per activity. UserID feeds User1 and
            // UpdateUserID feeds User, so the two user navigations read different columns.
            mb.Entity<ContractActivityUser>().HasKey(e => new { e.ActivityID, e.UserID });
            Fk(mb, (ContractActivityUser e) => e.ContractActivity, p => p.ContractActivityUsers, e => e.ActivityID);
            Fk(mb, (ContractActivityUser e) => e.User, p => p.ContractActivityUsers, e => e.UpdateUserID);
            Fk(mb, (ContractActivityUser e) => e.User1, p => p.ContractActivityUsers1, e => e.UserID);

            mb.Entity<ContractApplication>().HasKey(e => e.ContractAppID);
            Fk(mb, (ContractApplication e) => e.Application, p => p.ContractApplications, e => e.ApplicationID);
            Fk(mb, (ContractApplication e) => e.Contract, p => p.ContractApplications, e => e.ContractID);

            mb.Entity<ContractDoc>().HasKey(e => e.DocumentID);
            Fk(mb, (ContractDoc e) => e.ContractField, p => p.ContractDocs, e => e.SourceContractFieldGroupFieldID);
            Fk(mb, (ContractDoc e) => e.Contract, p => p.ContractDocs, e => e.ContractID);
            Fk(mb, (ContractDoc e) => e.User, p => p.ContractDocs, e => e.UpdateUserID);

            // Field is the field of the value, Field1 the catalog field it comes from.
            mb.Entity<ContractField>().HasKey(e => e.ContractFieldGroupFieldID);
            Fk(mb, (ContractField e) => e.ContractActivity, p => p.ContractFields, e => e.LinkedEventID);
            Fk(mb, (ContractField e) => e.ContractDoc, p => p.ContractFields, e => e.LinkedDocumentID);
            // LinkedContractFieldID points a value at another value row; ContractFields1 on the
            // target lists the rows that point at it.
            Fk(mb, (ContractField e) => e.ContractField1, p => p.ContractFields1, e => e.LinkedContractFieldID);
            Fk(mb, (ContractField e) => e.ContractFieldsRecord, p => p.ContractFields, e => e.ContractFieldsRecordsID);
            Fk(mb, (ContractField e) => e.Contract, p => p.ContractFields, e => e.ContractID);
            Fk(mb, (ContractField e) => e.Currency, p => p.ContractFields, e => e.FieldCurrencyID);
            Fk(mb, (ContractField e) => e.FieldGroup, p => p.ContractFields, e => e.FieldGroupID);
            Fk(mb, (ContractField e) => e.Field, p => p.ContractFields, e => e.FieldID);
            Fk(mb, (ContractField e) => e.Field1, p => p.ContractFields1, e => e.CatalogFieldID);
            // A null inverse calls WithMany() with no collection, so IndexType and Language have
            // no list of the values that use them.
            Fk(mb, (ContractField e) => e.IndexType, null, e => e.FieldIndexTypeID);
            // CultureId is a string, whose default is null, and required is not passed, so a
            // value's culture is optional; the LNG tables below pass true to make theirs required.
            Fk(mb, (ContractField e) => e.Language, null, e => e.CultureId);
            Fk(mb, (ContractField e) => e.User, p => p.ContractFields, e => e.UpdateUserID);
            // User1 is the user a value links to by LinkedUserID; ContractFields1 on User lists
            // those values, while ContractFields lists the ones the user last updated.
            Fk(mb, (ContractField e) => e.User1, p => p.ContractFields1, e => e.LinkedUserID);

            mb.Entity<ContractFieldsRecord>().HasKey(e => e.ContractFieldsRecordsID);

            mb.Entity<ContractGallery>().HasKey(e => e.GalleryID);
            Fk(mb, (ContractGallery e) => e.Contract, p => p.ContractGalleries, e => e.ContractID);
            Fk(mb, (ContractGallery e) => e.User, p => p.ContractGalleries, e => e.UpdateUserID);

            mb.Entity<ContractGalleryImage>().HasKey(e => e.GalleryImageID);
            Fk(mb, (ContractGalleryImage e) => e.ContractGallery, p => p.ContractGalleryImages, e => e.GalleryID);
            Fk(mb, (ContractGalleryImage e) => e.User, p => p.ContractGalleryImages, e => e.UpdateUserID);

            // A relation joins two contracts, Contract by ContractID and Contract1 by
            // RelatedContractID, each with its own collection on Contract.
            Fk(mb, (ContractRelation e) => e.AppSetting, p => p.ContractRelations, e => e.OrganizationIdentifier);
            Fk(mb, (ContractRelation e) => e.Contract, p => p.ContractRelations, e => e.ContractID);
            Fk(mb, (ContractRelation e) => e.Contract1, p => p.ContractRelations1, e => e.RelatedContractID);

            mb.Entity<ContractTodo>().HasKey(e => e.TodoID);
            Fk(mb, (ContractTodo e) => e.ContractActivity, p => p.ContractTodos, e => e.ActivityID);
            Fk(mb, (ContractTodo e) => e.ContractField, p => p.ContractTodos, e => e.SourceContractFieldGroupFieldID);
            Fk(mb, (ContractTodo e) => e.Contract, p => p.ContractTodos, e => e.ContractID);
            Fk(mb, (ContractTodo e) => e.MsgType, p => p.ContractTodos, e => e.MsgTypeID);
            Fk(mb, (ContractTodo e) => e.TodoType, p => p.ContractTodos, e => e.TodoTypeID);
            Fk(mb, (ContractTodo e) => e.User, p => p.ContractTodos, e => e.UpdateUserID);

            mb.Entity<ContractTodoRecipient>().HasKey(e => e.TodoRecipientID);
            Fk(mb, (ContractTodoRecipient e) => e.ContractTodo, p => p.ContractTodoRecipients, e => e.TodoID);
            Fk(mb, (ContractTodoRecipient e) => e.User, p => p.ContractTodoRecipients, e => e.UserID);
            Fk(mb, (ContractTodoRecipient e) => e.User1, p => p.ContractTodoRecipients1, e => e.UpdateUserID);

            mb.Entity<ContractTodoUnit>().HasKey(e => e.TodoUnitID);
            Fk(mb, (ContractTodoUnit e) => e.ContractTodo, p => p.ContractTodoUnits, e => e.TodoID);
            // The unit end is ignored on Organization near the top of this method, so this
            // relation is mapped with no inverse.
            Fk(mb, (ContractTodoUnit e) => e.Organization, null, e => e.UnitID);

            Fk(mb, (ContractType e) => e.AppSetting, p => p.ContractTypes, e => e.OrganizationIdentifier);
            // ParentContractTypeID builds the type tree: ContractType1 is the parent and
            // ContractTypes1 the children. ItemTypeRepository copies the same column into
            // ParentContractTypeID of its models.
            Fk(mb, (ContractType e) => e.ContractType1, p => p.ContractTypes1, e => e.ParentContractTypeID);
            // EventType here joins through OnCloneDefaultEventTypeForBaseEvent;
            // TemplateContractsInfo maps a column of the same name to its own EventType.
            Fk(mb, (ContractType e) => e.EventType, p => p.ContractTypes, e => e.OnCloneDefaultEventTypeForBaseEvent);
            Fk(mb, (ContractType e) => e.User, p => p.ContractTypes, e => e.UpdateUserID);
            // Keyed by culture and type together, so a type has at most one text row per culture;
            // GetNames and GetModels in ItemTypeRepository read these rows.
            mb.Entity<ContractTypesLNG>().HasKey(e => new { e.CultureId, e.ContractTypeID });
            Fk(mb, (ContractTypesLNG e) => e.ContractType, p => p.ContractTypesLNGs, e => e.ContractTypeID);
            // required is passed because the key is a string: without it, Fk would see a null
            // default and make the culture optional. Each text row must therefore point at an
            // existing Language.
            Fk(mb, (ContractTypesLNG e) => e.Language, null, e => e.CultureId, true);

            // These cloning and default-creation maps are keyed by their own PK_ columns rather
            // than by the IDs they join.
            mb.Entity<ContractTypesFieldGroupsMapForCloning>().HasKey(e => e.PK_ContractTypesFieldGroupsMapForCloning);
            Fk(mb, (ContractTypesFieldGroupsMapForCloning e) => e.ContractType, p => p.ContractTypesFieldGroupsMapForClonings, e => e.ContractTypeID);
            // FieldGroup joins by FromFieldGroupID and FieldGroup1 by ToFieldGroupID, each with
            // its own collection on FieldGroup.
            Fk(mb, (ContractTypesFieldGroupsMapForCloning e) => e.FieldGroup, p => p.ContractTypesFieldGroupsMapForClonings, e => e.FromFieldGroupID);
            Fk(mb, (ContractTypesFieldGroupsMapForCloning e) => e.FieldGroup1, p => p.ContractTypesFieldGroupsMapForClonings1, e => e.ToFieldGroupID);
            Fk(mb, (ContractTypesFieldGroupsMapForCloning e) => e.User, p => p.ContractTypesFieldGroupsMapForClonings, e => e.UpdateUserID);

            mb.Entity<ContractTypesFieldsToCreateDefault>().HasKey(e => e.PK_FieldsToCreate);
            Fk(mb, (ContractTypesFieldsToCreateDefault e) => e.ContractType, p => p.ContractTypesFieldsToCreateDefaults, e => e.ContractTypeID);
            Fk(mb, (ContractTypesFieldsToCreateDefault e) => e.Field, p => p.ContractTypesFieldsToCreateDefaults, e => e.FieldID);
            Fk(mb, (ContractTypesFieldsToCreateDefault e) => e.User, p => p.ContractTypesFieldsToCreateDefaults, e => e.UpdateUserID);

            mb.Entity<ContractTypesMapForCloning>().HasKey(e => e.PK_ContractTypesMapForCloning);
            Fk(mb, (ContractTypesMapForCloning e) => e.ContractType, p => p.ContractTypesMapForClonings, e => e.FromContractTypeID);
            Fk(mb, (ContractTypesMapForCloning e) => e.ContractType1, p => p.ContractTypesMapForClonings1, e => e.ToContractTypeID);
            Fk(mb, (ContractTypesMapForCloning e) => e.User, p => p.ContractTypesMapForClonings, e => e.UpdateUserID);

            mb.Entity<ContractTypesObligatoryParent>().HasKey(e => e.PK_ContractTypesObligatoryParents);
            Fk(mb, (ContractTypesObligatoryParent e) => e.ContractType, p => p.ContractTypesObligatoryParents, e => e.ContractTypeID);
            // ContractType1 is the type named by ParentContractTypeID;
            // ContractTypesObligatoryParents1 on a type lists the rows that name it there.
            Fk(mb, (ContractTypesObligatoryParent e) => e.ContractType1, p => p.ContractTypesObligatoryParents1, e => e.ParentContractTypeID);
            Fk(mb, (ContractTypesObligatoryParent e) => e.User, p => p.ContractTypesObligatoryParents, e => e.UpdateUserID);

            mb.Entity<ContractTypesUnitsMAP>().HasKey(e => e.PK_ContractTypesUnits);
            Fk(mb, (ContractTypesUnitsMAP e) => e.ContractType, p => p.ContractTypesUnitsMAPs, e => e.ContractTypeID);
            Fk(mb, (ContractTypesUnitsMAP e) => e.Organization, p => p.ContractTypesUnitsMAPs, e => e.UnitID);
            Fk(mb, (ContractTypesUnitsMAP e) => e.User, p => p.ContractTypesUnitsMAPs, e => e.UpdateUserID);

            // A contract is linked to a unit at most once.
            mb.Entity<ContractUnit>().HasKey(e => new { e.ContractID, e.UnitID });
            Fk(mb, (ContractUnit e) => e.Contract, p => p.ContractUnits, e => e.ContractID);
            Fk(mb, (ContractUnit e) => e.Organization, p => p.ContractUnits, e => e.UnitID);
            Fk(mb, (ContractUnit e) => e.User, p => p.ContractUnits, e => e.UpdateUserID);

            // One row per contract, keyed by it.
            mb.Entity<ContractUpdateDetail>().HasKey(e => e.ContractID);
            // The same shared-key one-to-one as AutoUser: ContractID is both key and foreign key,
            // so a contract has at most one update detail row.
            mb.Entity<ContractUpdateDetail>().HasRequired(e => e.Contract).WithOptional(p => p.ContractUpdateDetail);
            Fk(mb, (ContractUpdateDetail e) => e.User, p => p.ContractUpdateDetails, e => e.UpdateUserID);

            // User1 is the authorized user, User the one who last updated the row.
            mb.Entity<ContractUser>().HasKey(e => new { e.ContractID, e.UserID });
            Fk(mb, (ContractUser e) => e.ContractField, p => p.ContractUsers, e => e.SourceContractFieldGroupFieldID);
            Fk(mb, (ContractUser e) => e.Contract, p => p.ContractUsers, e => e.ContractID);
            Fk(mb, (ContractUser e) => e.Role, p => p.ContractUsers, e => e.RoleID);
            Fk(mb, (ContractUser e) => e.User, p => p.ContractUsers, e => e.UpdateUserID);
            Fk(mb, (ContractUser e) => e.User1, p => p.ContractUsers1, e => e.UserID);

            Fk(mb, (Currency e) => e.AppSetting, p => p.Currencies, e => e.OrganizationIdentifier);
            Fk(mb, (Currency e) => e.User, p => p.Currencies, e => e.UpdateUserID);
            // Currency texts follow the LNG pattern: a key of culture and currency ID, and a
            // required Language.
            mb.Entity<CurrenciesLNG>().HasKey(e => new { e.CultureId, e.CurrencyID });
            Fk(mb, (CurrenciesLNG e) => e.Currency, p => p.CurrenciesLNGs, e => e.CurrencyID);
            Fk(mb, (CurrenciesLNG e) => e.Language, null, e => e.CultureId, true);

            // Rates have their own key, so one currency can have many rate rows.
            mb.Entity<CurrencyConversionRate>().HasKey(e => e.CurrencyConversionRatesID);
            Fk(mb, (CurrencyConversionRate e) => e.AppSetting, p => p.CurrencyConversionRates, e => e.OrganizationIdentifier);
            Fk(mb, (CurrencyConversionRate e) => e.Currency, p => p.CurrencyConversionRates, e => e.CurrencyID);
            Fk(mb, (CurrencyConversionRate e) => e.User, p => p.CurrencyConversionRates, e => e.UpdateUserID);

            // Dashboards, saved searches, reports, done todos and UI preferences: User is the owner,
            // User1 the one who last updated the row.
            mb.Entity<Dashboard>().HasKey(e => e.DashBoardId);
            Fk(mb, (Dashboard e) => e.AppSetting, p => p.Dashboards, e => e.OrganizationIdentifier);
            // ContractTypeID ties a dashboard to a contract type, whose Dashboards collection
            // lists them.
            Fk(mb, (Dashboard e) => e.ContractType, p => p.Dashboards, e => e.ContractTypeID);
            Fk(mb, (Dashboard e) => e.User, p => p.Dashboards, e => e.UserId);
            Fk(mb, (Dashboard e) => e.User1, p => p.Dashboards1, e => e.UpdateUserID);

            mb.Entity<DashboardElement>().HasKey(e => e.DashboardElementId);
            Fk(mb, (DashboardElement e) => e.Dashboard, p => p.DashboardElements, e => e.DashboardId);
            // An element shows a saved search through SearchId, and SaveSearch.DashboardElements
            // is the inverse.
            Fk(mb, (DashboardElement e) => e.SaveSearch, p => p.DashboardElements, e => e.SearchId);
            Fk(mb, (DashboardElement e) => e.User, p => p.DashboardElements, e => e.UpdateUserID);

            mb.Entity<DashboardElementDisplayValue>().HasKey(e => e.DashboardElementDisplayId);
            Fk(mb, (DashboardElementDisplayValue e) => e.DashboardElement, p => p.DashboardElementDisplayValues, e => e.DashboardElementId);
            Fk(mb, (DashboardElementDisplayValue e) => e.User, p => p.DashboardElementDisplayValues, e => e.UpdateUserID);

            Fk(mb, (DoneTodo e) => e.AppSetting, p => p.DoneTodos, e => e.OrganizationIdentifier);
            Fk(mb, (DoneTodo e) => e.ContractActivity, p => p.DoneTodos, e => e.ActivityID);
            Fk(mb, (DoneTodo e) => e.ContractTodo, p => p.DoneTodos, e => e.OriginalTodoID);
            Fk(mb, (DoneTodo e) => e.MsgType, p => p.DoneTodos, e => e.MsgTypeID);
            Fk(mb, (DoneTodo e) => e.User, p => p.DoneTodos, e => e.UserID);
            Fk(mb, (DoneTodo e) => e.User1, p => p.DoneTodos1, e => e.UpdateUserID);

            Fk(mb, (EventType e) => e.AppSetting, p => p.EventTypes, e => e.OrganizationIdentifier);
            Fk(mb, (EventType e) => e.User, p => p.EventTypes, e => e.UpdateUserID);
            mb.Entity<EventTypesLNG>().HasKey(e => new { e.CultureId, e.EventTypeID });
            Fk(mb, (EventTypesLNG e) => e.EventType, p => p.EventTypesLNGs, e => e.EventTypeID);
            Fk(mb, (EventTypesLNG e) => e.Language, null, e => e.CultureId, true);

            mb.Entity<EventTypesAutoAlert>().HasKey(e => e.EventTypesAutoAlertsID);
            Fk(mb, (EventTypesAutoAlert e) => e.ContractType, p => p.EventTypesAutoAlerts, e => e.ContractTypeID);
            Fk(mb, (EventTypesAutoAlert e) => e.EventType, p => p.EventTypesAutoAlerts, e => e.EventTypeID);
            Fk(mb, (EventTypesAutoAlert e) => e.MsgType, p => p.EventTypesAutoAlerts, e => e.MsgTypeID);
            Fk(mb, (EventTypesAutoAlert e) => e.Organization, p => p.EventTypesAutoAlerts, e => e.UnitID);
            Fk(mb, (EventTypesAutoAlert e) => e.Status, p => p.EventTypesAutoAlerts, e => e.StatusID);

            mb.Entity<EventTypesAutoAlertUnit>().HasKey(e => e.EventTypesAutoAlertUnitsID);
            Fk(mb, (EventTypesAutoAlertUnit e) => e.EventTypesAutoAlert, p => p.EventTypesAutoAlertUnits, e => e.EventTypesAutoAlertsID);
            Fk(mb, (EventTypesAutoAlertUnit e) => e.Organization, p => p.EventTypesAutoAlertUnits, e => e.UnitID);

            mb.Entity<EventTypesAutoAlertUser>().HasKey(e => e.EventTypesAutoAlertUsersID);
            Fk(mb, (EventTypesAutoAlertUser e) => e.EventTypesAutoAlert, p => p.EventTypesAutoAlertUsers, e => e.EventTypesAutoAlertsID);
            Fk(mb, (EventTypesAutoAlertUser e) => e.User, p => p.EventTypesAutoAlertUsers, e => e.UserID);

            // ContractType is the entity a linking field points at; Field1 is the field whose
            // currency a calculated currency field takes, Field2 the field a linked field shows.
            Fk(mb, (Field e) => e.AppSetting, p => p.Fields, e => e.OrganizationIdentifier);
            // LinkedEntityID is the value that ItemTypeRepository.GetModels copies into the third
            // item of each FieldsStructure tuple.
            Fk(mb, (Field e) => e.ContractType, p => p.Fields, e => e.LinkedEntityID);
            Fk(mb, (Field e) => e.Currency, p => p.Fields, e => e.MandatoryCurrencyID);
            Fk(mb, (Field e) => e.EventType, p => p.Fields, e => e.MandatoryEventTypeID);
            // FieldGroupID places a field in its group; GetModels matches on it to pick the fields
            // of the groups a type shows.
            Fk(mb, (Field e) => e.FieldGroup, p => p.Fields, e => e.FieldGroupID);
            Fk(mb, (Field e) => e.Field1, p => p.Fields1, e => e.FieldIDForCurrency);
            // Both self references need separate collections on Field: Fields1 is the inverse of
            // Field1 and Fields11 the inverse of Field2.
            Fk(mb, (Field e) => e.Field2, p => p.Fields11, e => e.LinkedFieldID);
            Fk(mb, (Field e) => e.User, p => p.Fields, e => e.UpdateUserID);
            // Field texts: one row per culture per field.
            mb.Entity<FieldsLNG>().HasKey(e => new { e.CultureId, e.FieldID });
            Fk(mb, (FieldsLNG e) => e.Field, p => p.FieldsLNGs, e => e.FieldID);
            Fk(mb, (FieldsLNG e) => e.Language, null, e => e.CultureId, true);

            mb.Entity<FieldsFieldsToCreate>().HasKey(e => e.PK_FieldsFieldsToCreate);
            Fk(mb, (FieldsFieldsToCreate e) => e.Field, p => p.FieldsFieldsToCreates, e => e.FieldID);
            Fk(mb, (FieldsFieldsToCreate e) => e.Field1, p => p.FieldsFieldsToCreates1, e => e.FieldIDCreator);
            Fk(mb, (FieldsFieldsToCreate e) => e.User, p => p.FieldsFieldsToCreates, e => e.UpdateUserID);

            Fk(mb, (FieldGroup e) => e.AppSetting, p => p.FieldGroups, e => e.OrganizationIdentifier);
            Fk(mb, (FieldGroup e) => e.User, p => p.FieldGroups, e => e.UpdateUserID);
            mb.Entity<FieldGroupsLNG>().HasKey(e => new { e.CultureId, e.FieldGroupID });
            Fk(mb, (FieldGroupsLNG e) => e.FieldGroup, p => p.FieldGroupsLNGs, e => e.FieldGroupID);
            Fk(mb, (FieldGroupsLNG e) => e.Language, null, e => e.CultureId, true);

            // A unique index of field groups has texts and member rows; each
            // FieldGroupUniqueIndexField row joins an index to a group and a field.
            mb.Entity<FieldGroupUniqueIndex>().HasKey(e => e.PK_FieldGroupUniqueIndexes);
            Fk(mb, (FieldGroupUniqueIndex e) => e.AppSetting, p => p.FieldGroupUniqueIndexes, e => e.OrganizationIdentifier);
            Fk(mb, (FieldGroupUniqueIndex e) => e.User, p => p.FieldGroupUniqueIndexes, e => e.UpdateUserID);
            mb.Entity<FieldGroupUniqueIndexesLNG>().HasKey(e => new { e.CultureId, e.FieldGroupUniqueIndexID });
            Fk(mb, (FieldGroupUniqueIndexesLNG e) => e.FieldGroupUniqueIndex, p => p.FieldGroupUniqueIndexesLNGs, e => e.FieldGroupUniqueIndexID);
            Fk(mb, (FieldGroupUniqueIndexesLNG e) => e.Language, null, e => e.CultureId, true);

            mb.Entity<FieldGroupUniqueIndexField>().HasKey(e => e.PK_FieldGroupUniqueIndexFields);
            Fk(mb, (FieldGroupUniqueIndexField e) => e.FieldGroup, p => p.FieldGroupUniqueIndexFields, e => e.FieldGroupID);
            Fk(mb, (FieldGroupUniqueIndexField e) => e.FieldGroupUniqueIndex, p => p.FieldGroupUniqueIndexFields, e => e.FieldGroupUniqueIndexID);
            Fk(mb, (FieldGroupUniqueIndexField e) => e.Field, p => p.FieldGroupUniqueIndexFields, e => e.FieldID);

            // Each row maps a field group to a contract type. ItemTypeRepository.GetModels loads
            // all of these rows to decide which groups' fields a type shows, and for catalog types
            // they are the only way a group gets in.
            mb.Entity<FieldGroupsContractTypesMAP>().HasKey(e => e.FieldGroupContractTypeID);
            Fk(mb, (FieldGroupsContractTypesMAP e) => e.ContractType, p => p.FieldGroupsContractTypesMAPs, e => e.ContractTypeID);
            Fk(mb, (FieldGroupsContractTypesMAP e) => e.FieldGroup, p => p.FieldGroupsContractTypesMAPs, e => e.FieldGroupID);
            Fk(mb, (FieldGroupsContractTypesMAP e) => e.User, p => p.FieldGroupsContractTypesMAPs, e => e.UpdateUserID);

            // Roles map to field groups the same way, keyed by FieldGroupRoleID.
            mb.Entity<FieldGroupsRolesMAP>().HasKey(e => e.FieldGroupRoleID);
            Fk(mb, (FieldGroupsRolesMAP e) => e.FieldGroup, p => p.FieldGroupsRolesMAPs, e => e.FieldGroupID);
            Fk(mb, (FieldGroupsRolesMAP e) => e.Role, p => p.FieldGroupsRolesMAPs, e => e.RoleID);
            Fk(mb, (FieldGroupsRolesMAP e) => e.User, p => p.FieldGroupsRolesMAPs, e => e.UpdateUserID);

            Fk(mb, (FieldListItem e) => e.Field, p => p.FieldListItems, e => e.FieldID);
            Fk(mb, (FieldListItem e) => e.User, p => p.FieldListItems, e => e.UpdateUserID);
            mb.Entity<FieldListItemsLNG>().HasKey(e => new { e.CultureId, e.FieldListItemID });
            Fk(mb, (FieldListItemsLNG e) => e.FieldListItem, p => p.FieldListItemsLNGs, e => e.FieldListItemID);
            Fk(mb, (FieldListItemsLNG e) => e.Language, null, e => e.CultureId, true);

            mb.Entity<FieldUICondition>().HasKey(e => e.PK_FieldUICondition);
            Fk(mb, (FieldUICondition e) => e.Field, p => p.FieldUIConditions, e => e.FieldID);
            // Condition texts use PK_FieldUICondition both as part of their key and as the foreign
            // key to the condition.
            mb.Entity<FieldUIConditionsLNG>().HasKey(e => new { e.CultureId, e.PK_FieldUICondition });
            Fk(mb, (FieldUIConditionsLNG e) => e.FieldUICondition, p => p.FieldUIConditionsLNGs, e => e.PK_FieldUICondition);
            Fk(mb, (FieldUIConditionsLNG e) => e.Language, null, e => e.CultureId, true);

            mb.Entity<FieldUIConditionAction>().HasKey(e => e.PK_FieldUIConditionAction);
            // An action names the field group and the field that trigger it, by
            // TriggerFieldGroupID and TriggerFieldID, and the condition it belongs to, by
            // PK_FieldUICondition.
            Fk(mb, (FieldUIConditionAction e) => e.FieldGroup, p => p.FieldUIConditionActions, e => e.TriggerFieldGroupID);
            Fk(mb, (FieldUIConditionAction e) => e.Field, p => p.FieldUIConditionActions, e => e.TriggerFieldID);
            Fk(mb, (FieldUIConditionAction e) => e.FieldUICondition, p => p.FieldUIConditionActions, e => e.PK_FieldUICondition);

            mb.Entity<GroupListFieldsOrder>().HasKey(e => e.PK_GroupListFieldsOrder);
            Fk(mb, (GroupListFieldsOrder e) => e.FieldGroup, p => p.GroupListFieldsOrders, e => e.FieldGroupID);
            Fk(mb, (GroupListFieldsOrder e) => e.Field, p => p.GroupListFieldsOrders, e => e.FieldID);
            Fk(mb, (GroupListFieldsOrder e) => e.User, p => p.GroupListFieldsOrders, e => e.UpdateUserID);

            Fk(mb, (IndexType e) => e.AppSetting, p => p.IndexTypes, e => e.OrganizationIdentifier);

            // Language is keyed by CultureId alone, so a culture occurs once in the table whatever
            // its OrganizationIdentifier; the LNG texts, field values and users join here by a
            // culture string.
            mb.Entity<Language>().HasKey(e => e.CultureId);
            Fk(mb, (Language e) => e.AppSetting, p => p.Languages, e => e.OrganizationIdentifier);
            Fk(mb, (Language e) => e.User, p => p.Languages, e => e.UpdateUserID);

            // User is the owner, User1 the creator, User2 the last updater.
            Fk(mb, (MSOfficeTemplate e) => e.User, p => p.MSOfficeTemplates, e => e.UserID);
            Fk(mb, (MSOfficeTemplate e) => e.User1, p => p.MSOfficeTemplates1, e => e.CreatedBy);
            Fk(mb, (MSOfficeTemplate e) => e.User2, p => p.MSOfficeTemplates2, e => e.UpdatedBy);
            // A template is linked to a contract type at most once; these rows fill
            // MSOfficeTemplate.MSOfficeTemplateContractTypes.
            mb.Entity<MSOfficeTemplateContractType>().HasKey(e => new { e.MSOfficeTemplateID, e.ContractTypeID });
            Fk(mb, (MSOfficeTemplateContractType e) => e.ContractType, p => p.MSOfficeTemplateContractTypes, e => e.ContractTypeID);
            Fk(mb, (MSOfficeTemplateContractType e) => e.MSOfficeTemplate, p => p.MSOfficeTemplateContractTypes, e => e.MSOfficeTemplateID);

            Fk(mb, (MsgType e) => e.AppSetting, p => p.MsgTypes, e => e.OrganizationIdentifier);
            Fk(mb, (MsgType e) => e.User, p => p.MsgTypes, e => e.UpdateUserID);
            mb.Entity<MsgTypesLNG>().HasKey(e => new { e.CultureId, e.MsgTypeID });
            Fk(mb, (MsgTypesLNG e) => e.MsgType, p => p.MsgTypesLNGs, e => e.MsgTypeID);
            Fk(mb, (MsgTypesLNG e) => e.Language, null, e => e.CultureId, true);
            // Composite key, so a message type is tied to a contract type at most once.
            mb.Entity<MsgTypesContractTypesMAP>().HasKey(e => new { e.MsgTypeID, e.ContractTypeID });
            Fk(mb, (MsgTypesContractTypesMAP e) => e.ContractType, p => p.MsgTypesContractTypesMAPs, e => e.ContractTypeID);
            Fk(mb, (MsgTypesContractTypesMAP e) => e.MsgType, p => p.MsgTypesContractTypesMAPs, e => e.MsgTypeID);
            Fk(mb, (MsgTypesContractTypesMAP e) => e.User, p => p.MsgTypesContractTypesMAPs, e => e.UpdateUserID);

            // The organization units: Organization2 is the parent unit, Organization1 its children.
            mb.Entity<Organization>().HasKey(e => e.UnitID);
            Fk(mb, (Organization e) => e.AppSetting, p => p.Organizations, e => e.OrganizationIdentifier);
            Fk(mb, (Organization e) => e.Organization2, p => p.Organization1, e => e.ParentUnitID);
            Fk(mb, (Organization e) => e.User, p => p.Organizations, e => e.UpdateUserID);
            mb.Entity<OrganizationLNG>().HasKey(e => new { e.CultureId, e.UnitID });
            Fk(mb, (OrganizationLNG e) => e.Organization, p => p.OrganizationLNGs, e => e.UnitID);
            Fk(mb, (OrganizationLNG e) => e.Language, null, e => e.CultureId, true);

            // A distribution has its own key, while its unit and user rows are keyed by the
            // distribution plus the unit or the user, so each recipient appears at most once per
            // distribution.
            mb.Entity<ReoprtDist>().HasKey(e => e.ReportDistID);
            Fk(mb, (ReoprtDist e) => e.User, p => p.ReoprtDists, e => e.UpdateUserID);
            mb.Entity<ReoprtDistsUnit>().HasKey(e => new { e.ReportDistID, e.UnitID });
            Fk(mb, (ReoprtDistsUnit e) => e.ReoprtDist, p => p.ReoprtDistsUnits, e => e.ReportDistID);
            // Organization is the receiving unit, through UnitID, the same column that forms part
            // of the key.
            Fk(mb, (ReoprtDistsUnit e) => e.Organization, p => p.ReoprtDistsUnits, e => e.UnitID);
            Fk(mb, (ReoprtDistsUnit e) => e.User, p => p.ReoprtDistsUnits, e => e.UpdateUserID);
            mb.Entity<ReoprtDistsUser>().HasKey(e => new { e.ReportDistID, e.UserID });
            Fk(mb, (ReoprtDistsUser e) => e.ReoprtDist, p => p.ReoprtDistsUsers, e => e.ReportDistID);
            // User is the recipient and User1 the updater, each with its own collection on User.
            Fk(mb, (ReoprtDistsUser e) => e.User, p => p.ReoprtDistsUsers, e => e.UserID);
            Fk(mb, (ReoprtDistsUser e) => e.User1, p => p.ReoprtDistsUsers1, e => e.UpdateUserID);

            // Reports are keyed by a Guid; ReoprtDist.ReportID holds the same kind of value but
            // has no relation configured here.
            mb.Entity<ReprotsInfo>().HasKey(e => e.ReportID);
            Fk(mb, (ReprotsInfo e) => e.AppSetting, p => p.ReprotsInfoes, e => e.OrganizationIdentifier);
            Fk(mb, (ReprotsInfo e) => e.User, p => p.ReprotsInfoes, e => e.UserId);

            Fk(mb, (Role e) => e.AppSetting, p => p.Roles, e => e.OrganizationIdentifier);
            Fk(mb, (Role e) => e.User, p => p.Roles, e => e.UpdateUserID);
            mb.Entity<RolesLNG>().HasKey(e => new { e.CultureId, e.RoleID });
            Fk(mb, (RolesLNG e) => e.Role, p => p.RolesLNGs, e => e.RoleID);
            Fk(mb, (RolesLNG e) => e.Language, null, e => e.CultureId, true);

            mb.Entity<SaveSearch>().HasKey(e => e.SearchId);
            Fk(mb, (SaveSearch e) => e.AppSetting, p => p.SaveSearches, e => e.OrganizationIdentifier);
            // RootEntityTypeID is nullable, so a search with no root type has no ContractType.
            Fk(mb, (SaveSearch e) => e.ContractType, p => p.SaveSearches, e => e.RootEntityTypeID);
            Fk(mb, (SaveSearch e) => e.User, p => p.SaveSearches, e => e.UserId);
            Fk(mb, (SaveSearch e) => e.User1, p => p.SaveSearches1, e => e.UpdateUserID);
            mb.Entity<SearchResultsContract>().HasKey(e => e.SearchContractId);
            // No inverse: Contract has no collection of the saved search rows that name it.
            Fk(mb, (SearchResultsContract e) => e.Contract, null, e => e.ContractId);
            Fk(mb, (SearchResultsContract e) => e.SaveSearch, p => p.SearchResultsContracts, e => e.SearchId);
            Fk(mb, (SearchResultsContract e) => e.User, p => p.SearchResultsContracts, e => e.UpdateUserID);

            Fk(mb, (Status e) => e.AppSetting, p => p.Statuses, e => e.OrganizationIdentifier);
            Fk(mb, (Status e) => e.User, p => p.Statuses, e => e.UpdateUserID);
            mb.Entity<StatusesLNG>().HasKey(e => new { e.CultureId, e.StatusID });
            Fk(mb, (StatusesLNG e) => e.Status, p => p.StatusesLNGs, e => e.StatusID);
            Fk(mb, (StatusesLNG e) => e.Language, null, e => e.CultureId, true);
            // CategoryID joins a status map to a contract type. DataHandler.Save(Statuses) adds
            // and removes these rows through Status.StatusesCategoryMaps, the inverse on the next
            // line, and also deletes them by StatusID before a stored status is removed.
            Fk(mb, (StatusesCategoryMap e) => e.ContractType, p => p.StatusesCategoryMaps, e => e.CategoryID);
            Fk(mb, (StatusesCategoryMap e) => e.Status, p => p.StatusesCategoryMaps, e => e.StatusID);

            mb.Entity<TemplateContractsFieldGroupsMapForCloning>().HasKey(e => e.PK_TemplateContractsFieldGroupsMapForCloning);
            Fk(mb, (TemplateContractsFieldGroupsMapForCloning e) => e.Contract, p => p.TemplateContractsFieldGroupsMapForClonings, e => e.ContractID);
            Fk(mb, (TemplateContractsFieldGroupsMapForCloning e) => e.FieldGroup, p => p.TemplateContractsFieldGroupsMapForClonings, e => e.FromFieldGroupID);
            Fk(mb, (TemplateContractsFieldGroupsMapForCloning e) => e.FieldGroup1, p => p.TemplateContractsFieldGroupsMapForClonings1, e => e.ToFieldGroupID);
            Fk(mb, (TemplateContractsFieldGroupsMapForCloning e) => e.User, p => p.TemplateContractsFieldGroupsMapForClonings, e => e.UpdateUserID);

            // Keyed by its own PK_ column and tied to a contract by ContractID, so the model
            // allows more than one info row per contract.
            mb.Entity<TemplateContractsInfo>().HasKey(e => e.PK_TemplateContractsInfo);
            Fk(mb, (TemplateContractsInfo e) => e.Contract, p => p.TemplateContractsInfoes, e => e.ContractID);
            Fk(mb, (TemplateContractsInfo e) => e.EventType, p => p.TemplateContractsInfoes, e => e.OnCloneDefaultEventTypeForBaseEvent);
            Fk(mb, (TemplateContractsInfo e) => e.User, p => p.TemplateContractsInfoes, e => e.UpdateUserID);

            Fk(mb, (TodoType e) => e.AppSetting, p => p.TodoTypes, e => e.OrganizationIdentifier);
            mb.Entity<TodoTypesLNG>().HasKey(e => new { e.CultureId, e.TodoTypeID });
            Fk(mb, (TodoTypesLNG e) => e.TodoType, p => p.TodoTypesLNGs, e => e.TodoTypeID);
            Fk(mb, (TodoTypesLNG e) => e.Language, null, e => e.CultureId, true);

            // Joins a unit to a contract type by UnitID and ContractTypeID, with its own PK_ key.
            mb.Entity<UnitsAllowCreateContractType>().HasKey(e => e.PK_UnitsAllowCreateContractTypes);
            Fk(mb, (UnitsAllowCreateContractType e) => e.ContractType, p => p.UnitsAllowCreateContractTypes, e => e.ContractTypeID);
            Fk(mb, (UnitsAllowCreateContractType e) => e.Organization, p => p.UnitsAllowCreateContractTypes, e => e.UnitID);
            Fk(mb, (UnitsAllowCreateContractType e) => e.User, p => p.UnitsAllowCreateContractTypes, e => e.UpdateUserID);

            // User1 is the user who last updated this one, Users1 the users this one updated.
            Fk(mb, (User e) => e.AppSetting, p => p.Users, e => e.OrganizationIdentifier);
            // UICutlture is a string, so a user's culture is optional, and Language gets no
            // collection of users.
            Fk(mb, (User e) => e.Language, null, e => e.UICutlture);
            Fk(mb, (User e) => e.Organization, p => p.Users, e => e.UnitID);
            // DefaultRoleID ties a user to a role, whose Users collection is the inverse.
            Fk(mb, (User e) => e.Role, p => p.Users, e => e.DefaultRoleID);
            Fk(mb, (User e) => e.User1, p => p.Users1, e => e.UpdateUserID);

            // UserUiPref.Save in AlveNia writes the same user ID into UserId and UpdateUserID, so
            // for preferences saved there, User and User1 are the same row.
            Fk(mb, (UserUiPref e) => e.User, p => p.UserUiPrefs, e => e.UserId);
            Fk(mb, (UserUiPref e) => e.User1, p => p.UserUiPrefs1, e => e.UpdateUserID);
        }

        /// <summary>
        /// Ties a navigation to its foreign key and, when given, to the collection at the other
        /// end. A nullable key makes the relation optional; required forces it for a string key.
        /// </summary>
        static void Fk<TDependent, TPrincipal, TKey>(DbModelBuilder mb, Expression<Func<TDependent, TPrincipal>> navigation,
            Expression<Func<TPrincipal, ICollection<TDependent>>> inverse, Expression<Func<TDependent, TKey>> foreignKey, bool required = false)
            where TDependent : class
            where TPrincipal : class
        {
            // mb.Entity returns the configuration of the dependent type, and repeated calls for
            // one type add to the same configuration.
            var entity = mb.Entity<TDependent>();
            // default(TKey) is null only for reference and nullable types, so a long, Guid or int
            // key makes the relation required, while a long? or string key makes it optional
            // unless required is passed. Example: MsgTypesContractTypesMAP.ContractTypeID is long,
            // so its ContractType is required; its UpdateUserID is long?, so its User is optional.
            // Under EF6 conventions, required one-to-many relations also get cascade delete.
            if (required || default(TKey) != null)
                (inverse == null ? entity.HasRequired(navigation).WithMany() : entity.HasRequired(navigation).WithMany(inverse)).HasForeignKey(foreignKey);
            else
                (inverse == null ? entity.HasOptional(navigation).WithMany() : entity.HasOptional(navigation).WithMany(inverse)).HasForeignKey(foreignKey);
        }
    }
}
