using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;
using BelneVio.Instrumentation;

namespace BelneVio
{
    #region Authentication

    public enum AppLanguages
    {
        /// <summary>
        /// The Description holds the culture name, so English maps to "en-US" and Hebrew to
        /// "he-IL".
        /// </summary>
        [Description("en-US")] English = 0 /*Default*/,
        [Description("he-IL")] Hebrew = 1
    }

    #endregion

    #region System Tables

    /// <summary>
    /// The numbers identify system tables, so existing values must not change.
    /// </summary>
    public enum SysTables
    {
        UserPrefs = 0,
        Users = 1,
        ContractTypes = 2,
        Currencies = 3,
        CurrencyRates = 4,
        EventTypes = 5,
        MsgTypes = 6,
        Organization = 7,
        Statuses = 8,
        Roles = 9,
        AppPrefs = 10,
        Fields = 11,
        Applications = 12,
        Languages = 13,
        MSOfficeInfo = 14,
        SavedSearches = 15,
        Units = 16,
        /// <summary>
        /// Tables the preferences page lists or hides by role and licence; none is read here
        /// </summary>
        KPIs = 17,
        Alerts = 18,
        ELibrary = 19,
        Bookmarks = 20,
        NotificationSubscriptions = 21,
        Regions = 22,
        KSIs = 23,
        SubscriptionRecipients = 24,
        ReportSubscriptions = 25
    }

    #endregion

    #region Entities

    public enum Entity
    {
        Default = -1
    }

    #endregion

    #region Recurrence Data

    /// <summary>
    /// The EntityTables enumeration
    /// </summary>
    public enum EntityTables
    {
        /// <summary>
        /// The entities table
        /// </summary>
        Entities = 0,
        /// <summary>
        /// The entity fields table
        /// </summary>
        EntityFields = 1,
        /// <summary>
        /// The entity records table
        /// </summary>
        EntityRecords = 2,
        /// <summary>
        /// The contract types an entity's records may be parented to
        /// </summary>
        EntityRecordParentContractTypes = 3,
        /// <summary>
        /// Another name the pages ask for the entities table by
        /// </summary>
        NotAssignedContractInstance = 4
    }

    public enum DefaultValues
    {
        /// <summary>
        /// A sentinel ID far outside the normal range of record IDs, standing for the single record
        /// of a table.
        /// </summary>
        SingleRecordID = -999999
    }

    /// <summary>
    /// The RecordKeyType enumeration
    /// </summary>
    public enum RecordKeyType
    {
        /// <summary>
        /// The record counter
        /// </summary>
        [XmlEnum("1")]
        RecordCounter = 1,
        /// <summary>
        /// The external ID
        /// </summary>
        [XmlEnum("2")]
        ExternalID = 2,
        /// <summary>
        /// The fields list
        /// </summary>
        [XmlEnum("3")]
        FieldsList = 3,
        // The names the catalogue sync (ObreVia's DataManager and SystemTables) uses.
        FieldSystemID = ExternalID,
        FieldsContainer = FieldsList,
        FieldType = FieldsList
    }

    /// <summary>
    /// The RecordCompareType enumeration
    /// </summary>
    public enum RecordCompareType
    {
        /// <summary>
        /// The update date
        /// </summary>
        [XmlEnum("1")]
        UpdateDate = 1,
        /// <summary>
        /// The external ID
        /// </summary>
        [XmlEnum("2")]
        ExternalID = 2,
        /// <summary>
        /// The fields list
        /// </summary>
        [XmlEnum("3")]
        FieldsList = 3,
        // The names the catalogue sync (ObreVia's DataManager) uses.
        DateFieldsContainer = UpdateDate,
        FieldSystemID = ExternalID,
        FieldsContainer = FieldsList
    }

    /// <summary>
    /// The RecordCounter enumeration
    /// </summary>
    public enum RecordCounter
    {
        /// <summary>
        /// The default
        /// </summary>
        Default = -999999,
        FieldNotDefined = Default,
        Deleted = -1
    }

    #endregion

    #region Contracts

    /// <summary>
    /// Bit flags, so sections combine with | and are tested with &amp;.
    /// </summary>
    [Flags]
    public enum ContractSections
    {
        None = 0,
        Properties = 1 << 0,
        Events = 1 << 1,
        Alerts = 1 << 2,
        AuthorizedEntities = 1 << 3,
        Documents = 1 << 4,
        Fields = 1 << 5,
        Applications = 1 << 6,
        Gallery = 1 << 7,
        /// <summary>
        /// The spelling is part of the flag name, and renaming it breaks callers that refer to it.
        /// </summary>
        ParantContract = 1 << 8,
        ChildContract = 1 << 9,
        Basics = Properties | Fields | AuthorizedEntities,
        General = Properties,
        BasicInformation = Properties,
        PropertiesDetails = Fields,
        PropSheetCover = Properties | Fields,
        // The names ObreVia's services and Excel reports give the same sections.
        ContractProperties = Properties,
        Notes = Properties,
        Event = Events,
        EventLog = Events,
        Alert = Alerts,
        MajorTasks = Alerts,
        Authorization = AuthorizedEntities,
        Files = Documents,
        Artifacts = Documents,
        FieldGroup = Fields,
        Relations = ParantContract | ChildContract,
        /// <summary>
        /// All must be updated whenever a section flag is added, or the new section will be left
        /// out of All.
        /// </summary>
        All = Properties |
              Events |
              Alerts |
              AuthorizedEntities |
              Documents |
              Fields |
              Applications |
              Gallery |
              ParantContract |
              ChildContract,
    }

    public enum AppEdition
    {
        Basic = 1,
        Professional = 2,
        Enterprise = 3
    }

    public enum ContractEventTypes
    {
        ContractStart = 1,
        ContractEnd = 2,
        ItemEvent = 3
    }

    public enum FormulaRegion
    {
        MainGroup = 0,
        OtherGroup = 1,
        Parent = 2,
        Children = 3
    }

    #endregion

    #region Items

    public enum ItemCostTypes
    {
        ChargeFull = 1,
        DoNotCharge = 2
    }

    #endregion

    #region Activity Monitoring

    /// <summary>
    /// The ActivityTypes enumeration
    /// </summary>
    public enum ActivityTypes
    {
        /// <summary>
        /// The event from user
        /// </summary>
        EventFromUser = 1,
        /// <summary>
        /// The event from item
        /// </summary>
        EventFromItem = 2
    }

    #endregion

    #region Users And Roles

    public enum FieldGroupRoleVisibility
    {
        VisibleToAll = 1,
        VisibleToRoles = 2,
        HiddenFromRoles = 3,
        Custom = 4
    }

    public enum FieldGroupContractTypeVisibility
    {
        VisibleToAll = 1,
        VisibleToTypes = 2,
        HiddenFromTypes = 3,
        Custom = 4
    }

    public enum SpecialRoles
    {
        OwnerRoleID = 1,
        BEViewer = 2
    }

    public enum CustomizationLevel
    {
        None = 1,
        Customization = 2,
        FullCustomization = 3
    }

    /// <summary>
    /// Zero means the switch is allowed, and each non-zero value gives the mapping that blocks it.
    /// </summary>
    public enum ReasonForRoleLimitationSwitchNotAllowed
    {
        SwitchIsAllowed = 0,
        MappedToLimitedUser = 1,
        MappedToContractUser = 2,
        MappedToFgWithEdit = 3,
        NoReason = SwitchIsAllowed,
        AssignedToLimitedPermissionUserDefaultRoles = MappedToLimitedUser,
        AssignedToLimitedPermissionContractUsers = MappedToContractUser,
        AssignedToContractFieldGroupsInWhichItHasWritePermission = MappedToFgWithEdit
    }

    #endregion

    #region Dasboards

    /// <summary>
    /// The ElementType enumeration
    /// </summary>
    public enum ElementType
    {
        /// <summary>
        /// The pie3 d
        /// </summary>
        Pie3D = 1,
        /// <summary>
        /// The m s column3 d
        /// </summary>
        MSColumn3D = 2,
        /// <summary>
        /// The single number
        /// </summary>
        SingleNumber = 3,
        /// <summary>
        /// The column3 d
        /// </summary>
        Column3D = 5,
        /// <summary>
        /// The m s stacked column2 d
        /// </summary>
        MSStackedColumn2D = 7,
        /// <summary>
        /// The angular gauge
        /// </summary>
        AngularGauge = 8,
        /// <summary>
        /// The add record to group button
        /// </summary>
        AddRecordToGroupButton = 9,
        /// <summary>
        /// The create direct contract
        /// </summary>
        CreateDirectContract = 10,
        AddRecord = AddRecordToGroupButton,
        CreateItem = CreateDirectContract
    }

    #endregion

    #region Interface

    public enum DashboardElementType
    {
        /// <summary>
        /// The dashboard element
        /// </summary>
        DashboardElement = 1,
        /// <summary>
        /// The dashboard button
        /// </summary>
        DashboardButton = 2
    }

    public enum DisplaySeriesType
    {
        /// <summary>
        /// Holds a single value.  The element will display only this value.  This is displayed as text, probably in a
        /// <code>Label</code> element.
        /// </summary>
        SingleValue = 1,
        /// <summary>
        /// Holds a series of values.  The element can draw one or more of these values.  These are displayed as charts.
        /// </summary>
        SingleSeriesOfValues = 2,
        /// <summary>
        /// Holds several series' of values.  The element can draw one series, as well as allowing the user to select one
        /// from a list.  These are displayed as charts.
        /// </summary>
        MultipleSeriesOfValues = 3,

        /// <summary>
        /// Used for buttons, not for data values, which sets it apart from the three series kinds
        /// above it.
        /// </summary>
        ActionButton = 4,
    }

    #endregion

    #region Preferences

    public enum CalcFieldContractTypeKeys
    {
        CurrentContract = 1,
        ParentContract = 2,
        ChildContract = 3
    }

    #endregion

    #region Saved Tests

    public enum TestsEnvironments
    {
        None = 0,
        EE_Dev = 1,
        PE_Dev = 2,
        BE_Dev = 3,
        Custom = 4,
        ME_Dev = 5,
        General = 6,
        Debug = 7,
        PERSONAL_TO_RUNNER = 8,
    }

    #endregion



    public enum ApplicationUIPages
    {
        None = 0,
        DashboardContract = 1,
        SearchSimple = 2,
        SearchAdvance = 3,
        AlertContract = 4,
        Preferences = 5
    }

    /// <summary>
    /// Values after SpecificDate are numbered implicitly from 1 upward, so inserting a member
    /// renumbers every member after it and breaks any value already stored as a number.
    /// </summary>
    public enum DateSlidingValues
    {
        SpecificDate = 0,
        HasNoValue,
        HasValue,
        Yesterday,
        BeginningOfPreviousWeek,
        BeginningOfPreviousMonth,
        BeginningOfPreviousQuarter,
        BeginningOfPreviousYear,
        Today,
        BeginningOfCurrentWeek,
        BeginningOfCurrentMonth,
        BeginningOfCurrentQuarter,
        BeginningOfCurrentYear,
        Tomorrow,
        BeginningOfNextWeek,
        BeginningOfNextMonth,
        BeginningOfNextQuarter,
        BeginningOfNextYear,
        EndOfPreviousWeek,
        EndOfPreviousMonth,
        EndOfPreviousQuarter,
        EndOfPreviousYear,
        EndOfCurrentDay,
        EndOfCurrentWeek,
        EndOfCurrentMonth,
        EndOfCurrentQuarter,
        EndOfCurrentYear,
        EndOfNextWeek,
        EndOfNextMonth,
        EndOfNextQuarter,
        EndOfNextYear
    }


    public enum FormulaPriorities{
         NoLevel = 0,
         Low = 1,
         Medium = 2,
         High = 3,
         NoFormula = NoLevel,
         AsAttribute = Low,
         AsValue = Medium,
         Complex = High

    }
    /// <summary>
    /// Implicitly numbered from 0, so members must only be appended.
    /// </summary>
    public enum SlidingValues
    {
        HasValue = 0,
        HasNoValue,
        ThisValue
    }

    /// <summary>
    /// Implicitly numbered, with EqualTo = 0 and HasNoValue = 10; reordering changes stored
    /// operator values.
    /// </summary>
    public enum NumericTypeOperators
    {
        EqualTo = 0,
        LessThan,
        LessThanEqualTo,
        GreaterThan,
        GreaterThanEqualto,
        GreaterThanLessThan,
        GreaterThanLessThanEqualTo,
        GreaterThanEqualToLessThan,
        LessThanEqualToGreaterThanEqualTo,
        HasValue,
        HasNoValue
    }

    public enum PagingParameter
    {
        UseDatabaseValues = 1,
        DontPage = 2,
        OverrideDatabaseValues = 3
    }

    #region Fields

    /// <summary>
    /// Numbers are grouped by kind: basic types 1 to 14, calculated types 20 to 26, and link types
    /// from 30. Code may test these ranges, so new members should stay in the matching range.
    /// </summary>
    public enum FieldTypes
    {
        // String fields
        Text = 1,
        TextArea = 2,
        // Time / Date Fields
        Date = 3,
        Time = 4,
        // Number Fields
        Integer = 5,
        Real = 6,
        // Specialized Text Fields
        Email = 7,
        Phone = 8,
        URL = 9,
        ListSingle = 10,
        ListMultiple = 11,
        // Fields with preset values
        Boolean = 12,
        Autonumber = 13,
        Currency = 14,
        // Formula Tupes Starts At 20
        CalculatedRealNumber = 20,
        CalculatedInteger = 21,
        CalculatedCurrency = 22,
        CalculatedTextual = 23,
        CalculatedDate = 24,
        CalculatedBoolean = 25,
        CalculatedURL = 26,
        // Link fields
        EventLink = 30,
        UserLink = 31,
        DocumentLink = 32,
        EntityLink = 40,
        // Set only in code: a catalog sub-field (it has no type of its own), and no known type
        CatalogSingleSelect = 41,
        Other = 0
    }

    #endregion

    #region Rules
    /// <summary>
    /// NoError is 0 and the rest follow implicitly, so a new error must be appended.
    /// </summary>
    public enum formulaParseError
    {
        NoError = 0,
        UnexpectedError,
        ParenthesesDontMatch,
        FieldNotFound,
        FormulaIsMissing,
        MultipleFieldsWithNoAggregate,
        MultipleValueFieldsWithNoValidOperator,
        MultipleValueFieldsWithdifferentCount,
        OK = NoError,
        None = NoError,
        Syntax = UnexpectedError,
        Brackets = ParenthesesDontMatch,
        MissingParentheses = ParenthesesDontMatch,
        NoFieldFoundInContract = FieldNotFound,
        LayoutMismatch = MultipleValueFieldsWithdifferentCount,
        MultipleIterationWithoutWithEmbracedFunction = MultipleFieldsWithNoAggregate
    }
    #endregion

    #region Search
    public enum SearchType
    {
        Simple = 1,
        Advanced = 2
    }
    #endregion

    #region Languages

    /// <summary>
    /// The values are Windows locale IDs: 1033 is en-US and 1037 is he-IL, matching AppLanguages.
    /// </summary>
    public enum LanguagesLocaleCode
    {
        [Description("English")] English = 1033,
        [Description("Hebrew")] Hebrew = 1037
    }


    #endregion Languages

    #region Reports

    public enum ReportType
    {
        TableType = 1,
        PageType = 2,
        CustomType = 3,
        PartialType = 4
    }

    public enum ReportTypePartial
    {
        /// <summary>
        /// The member name must match the CodeName value used by pages.aspx, so renaming it breaks
        /// that lookup.
        /// </summary>
        Events = 0 // Must equal pages.aspx?CodeName
    }

    public enum ScaleType
    {
        ContractId = 1,
        Type = 2,
        Status = 3
    }

    #endregion

    /// <summary>
    /// DataAlreadyExist and RequiredDataNotExists mark a well-formed import that still conflicts
    /// with current data.
    /// </summary>
    public enum XMLImportValidationResult
    {
        Valid = 1,
        Invalid = 2,
        DataAlreadyExist = 3,
        RequiredDataNotExists = 4
    }


}

namespace BelneVio.Diagnostics
{
    #region Logging

    /// <summary>
    /// The LogCategory enumeration
    /// </summary>
    public enum LogCategory
    {
        /// <summary>
        /// The general
        /// </summary>
        [StringValue("General")]
        General = 0,

        /// <summary>
        /// The exception
        /// </summary>
        [StringValue("Exception")]
        Exception = 1,

        /// <summary>
        /// The mail
        /// </summary>
        [StringValue("Mail")]
        Mail = 2,

        [StringValue("Activity")]
        Activity = 3,

        [StringValue("DataAccess")]
        DataAccess = 4,

        [StringValue("Database")]
        Database = 5,

        [StringValue("Error")]
        Error = 6,

        [StringValue("Tracing")]
        Tracing = 7,

        [StringValue("Warning")]
        Warning = 8
    }

    #endregion
}
