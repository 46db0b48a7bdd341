/*
 * Opens an Entity Framework 6 context over a SQLite database and, through CreateDatabase, builds a
 * fresh database's tables from a SQL script embedded in the assembly. Every constructor passes its
 * argument through NameOrConnectionString, which turns a string, another context, a test
 * environment or nothing into the name or connection string given to DbContext. The static
 * constructor turns off database initialization before the first instance exists, so the tables
 * must come from CreateDatabase before any DbSet is queried.
 */
namespace CyleFen
{
    using System.Data.Entity;
    using System.IO;
    using BelneVio;

    /// <summary>
    /// The application's database (one organization's data). Constructed with no argument it uses
    /// the connection named by BelneVio.Tests.DefualtConnectionStringNameForMain
    /// ("name=TopContractsV01Entities"); a string is a connection name ("name=...") or a SQLite
    /// connection string; a TestsEnvironments value picks that environment's named connection; a
    /// context gives a new context on the same database.
    /// </summary>
    [DbConfigurationType(typeof(SqliteEf6Compat.SqliteDbConfiguration))]
    public partial class TopContractsV01Entities : DbContext
    {
        /// <summary>
        /// Runs once per process before the first context is built. Even the context created inside
        /// CreateDatabase on an empty file therefore skips Entity Framework's default initializer,
        /// which would otherwise check for or create the database from the model on first use.
        /// </summary>
        static TopContractsV01Entities()
        {
            // The schema comes from Database/schema.sql (CreateDatabase), never from Entity Framework.
            Database.SetInitializer<TopContractsV01Entities>(null);
        }

        /// <summary>
        /// Passes null, which matches none of the type tests in NameOrConnectionString and so
        /// resolves to Tests.DefualtConnectionStringNameForMain.
        /// </summary>
        public TopContractsV01Entities()
            : this(null)
        {
        }

        /// <summary>
        /// The parameter is object, so the choice is made by run-time type in
        /// NameOrConnectionString. An argument of an unlisted type compiles and silently yields the
        /// default connection.
        /// </summary>
        public TopContractsV01Entities(object testEnvironmentOrConnection)
            : base(NameOrConnectionString(testEnvironmentOrConnection))
        {
        }

        /// <summary>
        /// The tests run in order and the first match wins. For example, passing an existing
        /// TopContractsV01Entities fails the string test, matches DbContext because the class
        /// derives from it, and returns that context's connection string.
        /// </summary>
        static string NameOrConnectionString(object testEnvironmentOrConnection)
        {
            if (testEnvironmentOrConnection is string)
                return (string)testEnvironmentOrConnection;
            // Only the connection string is taken, not the connection object. The new context
            // therefore opens and owns its own connection to the same database.
            if (testEnvironmentOrConnection is DbContext)
                return ((DbContext)testEnvironmentOrConnection).Database.Connection.ConnectionString;
            // Tests.ConnectionStringNameForMain may return null for an environment. In that case
            // the ?? falls back to the default name instead of handing null to DbContext.
            if (testEnvironmentOrConnection is TestsEnvironments)
                return Tests.ConnectionStringNameForMain((TestsEnvironments)testEnvironmentOrConnection) ?? Tests.DefualtConnectionStringNameForMain;
            // Reached for null and for any argument that is not a string, a DbContext or a
            // TestsEnvironments value.
            return Tests.DefualtConnectionStringNameForMain;
        }

        /// <summary>
        /// Creates the tables of a fresh database (a new SQLite file) from Database/schema.sql.
        /// </summary>
        public static void CreateDatabase(string nameOrConnectionString)
        {
            string script;
            // The resource name is the namespace plus the Database folder path, joined by dots. If
            // the script is not embedded under that name, GetManifestResourceStream returns null
            // and the StreamReader constructor throws ArgumentNullException before any context is
            // opened. The reader is disposed before the context is built, so the stream is not
            // held open while the script runs.
            using (var reader = new StreamReader(typeof(TopContractsV01Entities).Assembly.GetManifestResourceStream("CyleFen.Database.schema.sql")))
                script = reader.ReadToEnd();
            // The argument goes through the string branch of NameOrConnectionString, so it may be
            // a connection name or a SQLite connection string. The whole script is sent as a
            // single ExecuteSqlCommand call, and disposing the context afterwards closes its
            // connection.
            using (var context = new TopContractsV01Entities(nameOrConnectionString))
                context.Database.ExecuteSqlCommand(script);
        }

        /// <summary>
        /// The base DbContext constructor assigns each of these settable DbSet properties, so a new
        /// context can query any of them without further setup. Their queries need tables that
        /// already exist, because the disabled initializer never creates them.
        /// </summary>
        public virtual DbSet<Application> Applications { get; set; }
        public virtual DbSet<AppSetting> AppSettings { get; set; }
        public virtual DbSet<AutoEvent> AutoEvents { get; set; }
        public virtual DbSet<AutoUser> AutoUsers { get; set; }
        public virtual DbSet<CategoryChildMap> CategoryChildMaps { get; set; }
        public virtual DbSet<Contract> Contracts { get; set; }
        public virtual DbSet<ContractActivity> ContractActivities { get; set; }
        public virtual DbSet<ContractActivityUser> ContractActivityUsers { get; set; }
        public virtual DbSet<ContractApplication> ContractApplications { get; set; }
        public virtual DbSet<ContractDoc> ContractDocs { get; set; }
        public virtual DbSet<ContractField> ContractFields { get; set; }
        public virtual DbSet<ContractFieldsRecord> ContractFieldsRecords { get; set; }
        public virtual DbSet<ContractGallery> ContractGalleries { get; set; }
        public virtual DbSet<ContractGalleryImage> ContractGalleryImages { get; set; }
        public virtual DbSet<ContractRelation> ContractRelations { get; set; }
        public virtual DbSet<ContractTodo> ContractTodos { get; set; }
        public virtual DbSet<ContractTodoRecipient> ContractTodoRecipients { get; set; }
        public virtual DbSet<ContractTodoUnit> ContractTodoUnits { get; set; }
        public virtual DbSet<ContractType> ContractTypes { get; set; }
        public virtual DbSet<ContractTypesFieldGroupsMapForCloning> ContractTypesFieldGroupsMapForClonings { get; set; }
        public virtual DbSet<ContractTypesFieldsToCreateDefault> ContractTypesFieldsToCreateDefaults { get; set; }
        public virtual DbSet<ContractTypesLNG> ContractTypesLNGs { get; set; }
        public virtual DbSet<ContractTypesMapForCloning> ContractTypesMapForClonings { get; set; }
        public virtual DbSet<ContractTypesObligatoryParent> ContractTypesObligatoryParents { get; set; }
        public virtual DbSet<ContractTypesUnitsMAP> ContractTypesUnitsMAPs { get; set; }
        public virtual DbSet<ContractUnit> ContractUnits { get; set; }
        public virtual DbSet<ContractUpdateDetail> ContractUpdateDetails { get; set; }
        public virtual DbSet<ContractUser> ContractUsers { get; set; }
        public virtual DbSet<Currency> Currencies { get; set; }
        public virtual DbSet<CurrenciesLNG> CurrenciesLNGs { get; set; }
        public virtual DbSet<CurrencyConversionRate> CurrencyConversionRates { get; set; }
        public virtual DbSet<Dashboard> Dashboards { get; set; }
        public virtual DbSet<DashboardElement> DashboardElements { get; set; }
        public virtual DbSet<DashboardElementDisplayValue> DashboardElementDisplayValues { get; set; }
        public virtual DbSet<DoneTodo> DoneTodos { get; set; }
        public virtual DbSet<EventType> EventTypes { get; set; }
        public virtual DbSet<EventTypesAutoAlert> EventTypesAutoAlerts { get; set; }
        public virtual DbSet<EventTypesAutoAlertUnit> EventTypesAutoAlertUnits { get; set; }
        public virtual DbSet<EventTypesAutoAlertUser> EventTypesAutoAlertUsers { get; set; }
        public virtual DbSet<EventTypesLNG> EventTypesLNGs { get; set; }
        public virtual DbSet<Field> Fields { get; set; }
        public virtual DbSet<FieldGroup> FieldGroups { get; set; }
        public virtual DbSet<FieldGroupUniqueIndex> FieldGroupUniqueIndexes { get; set; }
        public virtual DbSet<FieldGroupUniqueIndexField> FieldGroupUniqueIndexFields { get; set; }
        public virtual DbSet<FieldGroupUniqueIndexesLNG> FieldGroupUniqueIndexesLNGs { get; set; }
        public virtual DbSet<FieldGroupsContractTypesMAP> FieldGroupsContractTypesMAPs { get; set; }
        public virtual DbSet<FieldGroupsLNG> FieldGroupsLNGs { get; set; }
        public virtual DbSet<FieldGroupsRolesMAP> FieldGroupsRolesMAPs { get; set; }
        public virtual DbSet<FieldListItem> FieldListItems { get; set; }
        public virtual DbSet<FieldListItemsLNG> FieldListItemsLNGs { get; set; }
        public virtual DbSet<FieldUICondition> FieldUIConditions { get; set; }
        public virtual DbSet<FieldUIConditionAction> FieldUIConditionActions { get; set; }
        public virtual DbSet<FieldUIConditionsLNG> FieldUIConditionsLNGs { get; set; }
        public virtual DbSet<FieldsFieldsToCreate> FieldsFieldsToCreates { get; set; }
        public virtual DbSet<FieldsLNG> FieldsLNGs { get; set; }
        public virtual DbSet<GroupListFieldsOrder> GroupListFieldsOrders { get; set; }
        public virtual DbSet<IndexType> IndexTypes { get; set; }
        public virtual DbSet<Language> Languages { get; set; }
        public virtual DbSet<MSOfficeTemplate> MSOfficeTemplates { get; set; }
        public virtual DbSet<MSOfficeTemplateContractType> MSOfficeTemplateContractTypes { get; set; }
        public virtual DbSet<MsgType> MsgTypes { get; set; }
        public virtual DbSet<MsgTypesContractTypesMAP> MsgTypesContractTypesMAPs { get; set; }
        public virtual DbSet<MsgTypesLNG> MsgTypesLNGs { get; set; }
        public virtual DbSet<Organization> Organizations { get; set; }
        public virtual DbSet<OrganizationLNG> OrganizationLNGs { get; set; }
        public virtual DbSet<ReoprtDist> ReoprtDists { get; set; }
        public virtual DbSet<ReoprtDistsUnit> ReoprtDistsUnits { get; set; }
        public virtual DbSet<ReoprtDistsUser> ReoprtDistsUsers { get; set; }
        public virtual DbSet<ReprotsInfo> ReprotsInfoes { get; set; }
        public virtual DbSet<Role> Roles { get; set; }
        public virtual DbSet<RolesLNG> RolesLNGs { get; set; }
        public virtual DbSet<SaveSearch> SaveSearches { get; set; }
        public virtual DbSet<SearchResultsContract> SearchResultsContracts { get; set; }
        public virtual DbSet<ServiceTrigger> ServiceTriggers { get; set; }
        public virtual DbSet<Status> Statuses { get; set; }
        public virtual DbSet<StatusesCategoryMap> StatusesCategoryMaps { get; set; }
        public virtual DbSet<StatusesLNG> StatusesLNGs { get; set; }
        public virtual DbSet<TemplateContractsFieldGroupsMapForCloning> TemplateContractsFieldGroupsMapForClonings { get; set; }
        public virtual DbSet<TemplateContractsInfo> TemplateContractsInfoes { get; set; }
        public virtual DbSet<TodoType> TodoTypes { get; set; }
        public virtual DbSet<TodoTypesLNG> TodoTypesLNGs { get; set; }
        public virtual DbSet<UnitsAllowCreateContractType> UnitsAllowCreateContractTypes { get; set; }
        public virtual DbSet<User> Users { get; set; }
        /// <summary>
        /// As with every set here, added or changed entities reach the database only when
        /// SaveChanges is called on this context.
        /// </summary>
        public virtual DbSet<UserUiPref> UserUiPrefs { get; set; }
    }
}
