-- The tables of TopContractsV01Entities on SQLite, one per entity set, as the mapping in
-- src/TopContractsV01Entities.Mapping.cs has them. TopContractsV01Entities.CreateDatabase runs this
-- script on a fresh database file. Guids are stored as text (BinaryGUID=False in the connection
-- string), dates as ISO-8601 text, booleans as 0/1; TS columns are plain blobs.
CREATE TABLE Applications (
    ApplicationID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    ApplicationName TEXT,
    URLContract TEXT,
    URLContractActivity TEXT,
    URLContractDoc TEXT,
    URLContractField TEXT,
    URLContractItem TEXT,
    URLContractStakeholder TEXT,
    URLContractTodo TEXT,
    URLContractUser TEXT,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    ImageName TEXT,
    ForeColorCaption INTEGER,
    BackColorCaption INTEGER,
    ForeColorValue INTEGER,
    BackColorValue INTEGER
);
CREATE TABLE AppSettings (
    OrganizationIdentifier TEXT NOT NULL,
    OrganizationName TEXT,
    LicenseKey TEXT NOT NULL,
    DefaultCulture TEXT,
    DefaultCurrencyId INTEGER,
    HasLogo INTEGER NOT NULL,
    TS BLOB,
    K1 TEXT,
    K2 TEXT,
    K3 TEXT,
    K4 TEXT,
    K5 TEXT,
    K6 TEXT,
    K7 TEXT,
    K8 TEXT,
    K9 TEXT,
    K10 TEXT,
    K11 TEXT,
    K12 TEXT,
    MaxPageSizeEvents INTEGER,
    MaxPageSizeDocs INTEGER,
    MaxPageSizeUsers INTEGER,
    MaxPageSizeGalleries INTEGER,
    PRIMARY KEY (OrganizationIdentifier)
);
CREATE TABLE AutoEvents (
    AutoEventsID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    ContractTypeID INTEGER,
    UnitID INTEGER,
    StatusID INTEGER,
    UseCreationDateAsBaseDate INTEGER NOT NULL,
    DaysAfterBaseDate INTEGER,
    WeeksAfterBaseDate INTEGER,
    MonthsAfterBaseDate INTEGER,
    YearsAfterBaseDate INTEGER,
    SlidingDateAfterBaseDate INTEGER,
    EventTypeID INTEGER NOT NULL,
    ActivityName TEXT,
    ActivityDescription TEXT,
    RecurringDaily INTEGER,
    RecurringWeekly INTEGER,
    RecurringMonthly INTEGER,
    RecurringYearly INTEGER,
    RecurringEvery INTEGER,
    RecurringWeeklySunday INTEGER,
    RecurringWeeklyMonday INTEGER,
    RecurringWeeklyTuesday INTEGER,
    RecurringWeeklyWednesday INTEGER,
    RecurringWeeklyThursday INTEGER,
    RecurringWeeklyFriday INTEGER,
    RecurringWeeklySaturday INTEGER,
    RecurringMonthlyDay INTEGER,
    RecurringWeekIndex INTEGER,
    RecurringWeekDay INTEGER,
    RecurringYearlyMonth INTEGER,
    RecurringYearlyDay INTEGER,
    RecurringNumOccurances INTEGER,
    RecurringEndDate DATETIME
);
CREATE TABLE AutoUsers (
    AutoUsersID INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    ContractTypeID INTEGER,
    UnitID INTEGER,
    StatusID INTEGER,
    PRIMARY KEY (AutoUsersID)
);
CREATE TABLE CategoryChildMaps (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    SourceCategoryID INTEGER NOT NULL,
    TargetCategoryID INTEGER NOT NULL,
    IsAutoDeleteChildren INTEGER NOT NULL,
    IsAutoSuggestChildren INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL
);
CREATE TABLE ContractActivities (
    ActivityID INTEGER PRIMARY KEY AUTOINCREMENT,
    ContractID INTEGER NOT NULL,
    ActivityName TEXT,
    ActivityDescription TEXT,
    ActivityTypeID INTEGER,
    EventTypeID INTEGER,
    ActivityStart DATETIME NOT NULL,
    ActivityEnd DATETIME,
    Outbound INTEGER,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    RecurringDaily INTEGER,
    RecurringWeekly INTEGER,
    RecurringMonthly INTEGER,
    RecurringYearly INTEGER,
    RecurringEvery INTEGER,
    RecurringWeeklySunday INTEGER,
    RecurringWeeklyMonday INTEGER,
    RecurringWeeklyTuesday INTEGER,
    RecurringWeeklyWednesday INTEGER,
    RecurringWeeklyThursday INTEGER,
    RecurringWeeklyFriday INTEGER,
    RecurringWeeklySaturday INTEGER,
    RecurringMonthlyDay INTEGER,
    RecurringWeekIndex INTEGER,
    RecurringWeekDay INTEGER,
    RecurringYearlyMonth INTEGER,
    RecurringYearlyDay INTEGER,
    RecurringNumOccurances INTEGER,
    RecurringEndDate DATETIME,
    OrganizationIdentifier TEXT NOT NULL,
    SourceContractFieldGroupFieldID INTEGER
);
CREATE TABLE ContractActivityUsers (
    ActivityID INTEGER NOT NULL,
    UserID INTEGER NOT NULL,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (ActivityID, UserID)
);
CREATE TABLE ContractApplications (
    ContractAppID INTEGER PRIMARY KEY AUTOINCREMENT,
    ApplicationID INTEGER NOT NULL,
    ContractID INTEGER NOT NULL,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL
);
CREATE TABLE ContractDocs (
    DocumentID INTEGER PRIMARY KEY AUTOINCREMENT,
    ContractID INTEGER NOT NULL,
    DocName TEXT,
    DocDescription TEXT,
    FileType TEXT,
    DocText TEXT,
    FileName TEXT,
    FileDirectory TEXT,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL,
    SourceContractFieldGroupFieldID INTEGER
);
CREATE TABLE ContractFields (
    ContractFieldGroupFieldID INTEGER PRIMARY KEY AUTOINCREMENT,
    ContractID INTEGER NOT NULL,
    FieldGroupID INTEGER NOT NULL,
    FieldID INTEGER NOT NULL,
    FieldValue TEXT,
    Remarks TEXT,
    ExternalID TEXT,
    TS BLOB,
    RecordCounter INTEGER,
    FieldValueNumeric REAL,
    FieldValueDate DATETIME,
    FieldValueTime DATETIME,
    FieldCurrencyID INTEGER,
    LinkedEventID INTEGER,
    LinkedUserID INTEGER,
    LinkedDocumentID INTEGER,
    LinkedContractID INTEGER,
    LinkedContractFieldID INTEGER,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    IsGroupSummary INTEGER,
    IsContractSummary INTEGER,
    FieldColumNumber INTEGER,
    CatalogFieldID INTEGER,
    OrganizationIdentifier TEXT NOT NULL,
    CurrencyBaseRate REAL,
    CurrencyBaseDate DATETIME,
    FieldIndexTypeID INTEGER,
    IndexTypeBaseRate REAL,
    IndexTypeBaseDate DATETIME,
    CultureId TEXT,
    ContractFieldsRecordsID INTEGER,
    TreatAsSingleRecord INTEGER
);
CREATE TABLE ContractFieldsRecords (
    ContractFieldsRecordsID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    ContractID INTEGER NOT NULL,
    FieldGroupID INTEGER NOT NULL,
    FieldID INTEGER NOT NULL,
    RecordCounter INTEGER NOT NULL,
    CultureId TEXT,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    ImageName TEXT,
    ForeColor INTEGER,
    BackColor INTEGER
);
CREATE TABLE ContractGalleries (
    GalleryID INTEGER PRIMARY KEY AUTOINCREMENT,
    ContractID INTEGER NOT NULL,
    GalleryName TEXT,
    GalleryDescription TEXT,
    ExternalID TEXT,
    CreatedOn DATETIME NOT NULL,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL
);
CREATE TABLE ContractGalleryImages (
    GalleryImageID INTEGER PRIMARY KEY AUTOINCREMENT,
    GalleryID INTEGER NOT NULL,
    ImageTitle TEXT,
    ImageDescription TEXT,
    FileName TEXT,
    FileDirectory TEXT,
    AddedOn DATETIME NOT NULL,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL
);
CREATE TABLE ContractRelations (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    ContractID INTEGER NOT NULL,
    RelatedContractID INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    Created DATETIME NOT NULL
);
CREATE TABLE Contracts (
    ContractID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    Name TEXT,
    Description TEXT,
    ParentContractID INTEGER,
    ContractTypeID INTEGER NOT NULL,
    StatusID INTEGER,
    DisplayCurrencyID INTEGER,
    ExternalID TEXT,
    TS BLOB,
    CustomType INTEGER,
    IsTemplate INTEGER,
    DateCreated DATETIME,
    OwnerUnitID INTEGER
);
CREATE TABLE ContractTodoRecipients (
    TodoRecipientID INTEGER PRIMARY KEY AUTOINCREMENT,
    TodoID INTEGER NOT NULL,
    UserID INTEGER NOT NULL,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL
);
CREATE TABLE ContractTodos (
    TodoID INTEGER PRIMARY KEY AUTOINCREMENT,
    ContractID INTEGER NOT NULL,
    ActivityID INTEGER,
    TodoTypeID INTEGER,
    CustomAlertGUID TEXT,
    MsgTypeID INTEGER NOT NULL,
    TodoDate DATETIME,
    TodoTime DATETIME,
    Done INTEGER NOT NULL,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL,
    TodoCronTrigger TEXT,
    SourceContractFieldGroupFieldID INTEGER,
    AlertTitle TEXT,
    AlertDescription TEXT
);
CREATE TABLE ContractTodoUnits (
    TodoUnitID INTEGER PRIMARY KEY AUTOINCREMENT,
    TodoID INTEGER NOT NULL,
    UnitID INTEGER NOT NULL,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL
);
CREATE TABLE ContractTypes (
    ContractTypeID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    ParentContractTypeID INTEGER,
    Selectable INTEGER,
    UnitsVisibility INTEGER,
    SelectorFieldID INTEGER,
    OnCloneAllowCopyDocuments INTEGER,
    OnCloneEnforceCopyDocuments INTEGER,
    OnCloneAllowCopyUsers INTEGER,
    OnCloneEnforceCopyUsers INTEGER,
    OnCloneAllowCopyEvents INTEGER,
    OnCloneEnforceCopyEvents INTEGER,
    OnCloneDefaultEventTypeForBaseEvent INTEGER,
    OnCloneEnforceEventTypeAsBase INTEGER,
    OnCloneAllowCopyAllFieldGroups INTEGER,
    OnCloneEnforceCopyAllFieldGroups INTEGER,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    IsCatalog INTEGER,
    MustHaveParent INTEGER,
    ImageName TEXT,
    ForeColor INTEGER,
    BackColor INTEGER,
    IsVisibleViewSummary INTEGER NOT NULL,
    IsVisibleEditSummary INTEGER NOT NULL,
    IsVisibleViewProperty INTEGER NOT NULL,
    IsVisibleEditProperty INTEGER NOT NULL,
    IsVisibleSummaryProperty INTEGER NOT NULL,
    IsVisibleViewEvent INTEGER NOT NULL,
    IsVisibleEditEvent INTEGER NOT NULL,
    IsVisibleSummaryEvent INTEGER NOT NULL,
    IsVisibleViewAlert INTEGER NOT NULL,
    IsVisibleEditAlert INTEGER NOT NULL,
    IsVisibleSummaryAlert INTEGER NOT NULL,
    IsVisibleViewAuthorization INTEGER NOT NULL,
    IsVisibleEditAuthorization INTEGER NOT NULL,
    IsVisibleSummaryAuthorization INTEGER NOT NULL,
    IsVisibleViewDocument INTEGER NOT NULL,
    IsVisibleEditDocument INTEGER NOT NULL,
    IsVisibleSummaryDocument INTEGER NOT NULL,
    IsVisibleViewSpecialField INTEGER NOT NULL,
    IsVisibleEditSpecialField INTEGER NOT NULL,
    IsVisibleSummarySpecialField INTEGER NOT NULL,
    IsVisibleViewGallery INTEGER NOT NULL,
    IsVisibleEditGallery INTEGER NOT NULL,
    IsVisibleSummaryGallery INTEGER NOT NULL,
    IsVisibleViewApplication INTEGER NOT NULL,
    IsVisibleEditApplication INTEGER NOT NULL,
    IsVisibleSummaryApplication INTEGER NOT NULL,
    HasChildOfAllCategory INTEGER,
    IsAutoDeleteCategoryChild INTEGER
);
CREATE TABLE ContractTypesFieldGroupsMapForClonings (
    PK_ContractTypesFieldGroupsMapForCloning INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    ContractTypeID INTEGER NOT NULL,
    FromFieldGroupID INTEGER NOT NULL,
    ToFieldGroupID INTEGER NOT NULL,
    OnCloneAllowCopy INTEGER NOT NULL,
    OnCloneEnforceCopy INTEGER NOT NULL,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE ContractTypesFieldsToCreateDefaults (
    PK_FieldsToCreate INTEGER PRIMARY KEY AUTOINCREMENT,
    ContractTypeID INTEGER NOT NULL,
    FieldID INTEGER NOT NULL,
    Editable INTEGER NOT NULL,
    ColumnNumber INTEGER,
    OrganizationIdentifier TEXT NOT NULL,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE ContractTypesLNGs (
    CultureId TEXT NOT NULL,
    ContractTypeID INTEGER NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    NameInPlural TEXT,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (CultureId, ContractTypeID)
);
CREATE TABLE ContractTypesMapForClonings (
    PK_ContractTypesMapForCloning INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    FromContractTypeID INTEGER NOT NULL,
    ToContractTypeID INTEGER,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE ContractTypesObligatoryParents (
    PK_ContractTypesObligatoryParents INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    ContractTypeID INTEGER NOT NULL,
    ParentContractTypeID INTEGER NOT NULL,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE ContractTypesUnitsMAPs (
    PK_ContractTypesUnits INTEGER PRIMARY KEY AUTOINCREMENT,
    ContractTypeID INTEGER NOT NULL,
    UnitID INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE ContractUnits (
    ContractID INTEGER NOT NULL,
    UnitID INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    TS BLOB,
    IsOwner INTEGER,
    PRIMARY KEY (ContractID, UnitID)
);
CREATE TABLE ContractUpdateDetails (
    ContractID INTEGER NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    UpdateDate DATETIME NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (ContractID)
);
CREATE TABLE ContractUsers (
    ContractID INTEGER NOT NULL,
    UserID INTEGER NOT NULL,
    RoleID INTEGER NOT NULL,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL,
    SourceContractFieldGroupFieldID INTEGER,
    IsOwner INTEGER,
    PRIMARY KEY (ContractID, UserID)
);
CREATE TABLE Currencies (
    CurrencyID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    Rate REAL,
    RateDate DATETIME,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    ImageName TEXT,
    ForeColor INTEGER,
    BackColor INTEGER
);
CREATE TABLE CurrenciesLNGs (
    CultureId TEXT NOT NULL,
    CurrencyID INTEGER NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    NameInPlural TEXT,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (CultureId, CurrencyID)
);
CREATE TABLE CurrencyConversionRates (
    CurrencyConversionRatesID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    CurrencyID INTEGER NOT NULL,
    RateDate DATETIME NOT NULL,
    Rate REAL,
    TS BLOB,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE DashboardElementDisplayValues (
    DashboardElementDisplayId INTEGER PRIMARY KEY AUTOINCREMENT,
    DashboardElementId INTEGER NOT NULL,
    Name TEXT,
    Description TEXT,
    Formula TEXT,
    DisplayOrder INTEGER,
    OrganizationIdentifier TEXT NOT NULL,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE DashboardElements (
    DashboardElementId INTEGER PRIMARY KEY AUTOINCREMENT,
    SearchId INTEGER,
    DashboardId INTEGER NOT NULL,
    DisplaySeriesType INTEGER NOT NULL,
    ElementType INTEGER NOT NULL,
    DisplaySizeHeight INTEGER NOT NULL,
    DisplaySizeWidth INTEGER NOT NULL,
    XAxis INTEGER NOT NULL,
    YAxis INTEGER NOT NULL,
    DisplayProperties TEXT,
    ScaleFormula TEXT,
    ScaleName TEXT,
    ChartTitle TEXT,
    UpdateUserID INTEGER NOT NULL,
    UpdateDate DATETIME NOT NULL,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL,
    DateCreated DATETIME
);
CREATE TABLE Dashboards (
    DashBoardId INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    UserId INTEGER,
    Name TEXT,
    Description TEXT,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER NOT NULL,
    TS BLOB,
    DateCreated DATETIME,
    ImageName TEXT,
    ForeColor INTEGER,
    BackColor INTEGER,
    ContractTypeID INTEGER NOT NULL
);
CREATE TABLE DoneTodos (
    DoneTodoID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    OriginalTodoID INTEGER NOT NULL,
    TodoTypeID INTEGER NOT NULL,
    ActivityID INTEGER,
    CustomAlertGUID TEXT,
    MsgTypeID INTEGER NOT NULL,
    TodoDate DATETIME,
    TodoTime DATETIME,
    DoneDate DATETIME,
    DoneTime DATETIME,
    UserID INTEGER NOT NULL,
    Dismissed INTEGER NOT NULL,
    DismissDescription TEXT,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    ExternalID TEXT,
    TS BLOB,
    ActionsTakenDescription TEXT
);
CREATE TABLE EventTypes (
    EventTypeID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    Selectable INTEGER,
    CanRoll INTEGER,
    ParentEventTypeID INTEGER,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    ImageName TEXT,
    ForeColor INTEGER,
    BackColor INTEGER
);
CREATE TABLE EventTypesAutoAlerts (
    EventTypesAutoAlertsID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    EventTypeID INTEGER NOT NULL,
    ContractTypeID INTEGER,
    UnitID INTEGER,
    StatusID INTEGER,
    MsgTypeID INTEGER,
    DaysBefore INTEGER,
    WeeksBefore INTEGER,
    MonthsBefore INTEGER,
    YearsBefore INTEGER
);
CREATE TABLE EventTypesAutoAlertUnits (
    EventTypesAutoAlertUnitsID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    EventTypesAutoAlertsID INTEGER NOT NULL,
    UnitID INTEGER NOT NULL,
    UseOwnerUnitIDOfContract INTEGER NOT NULL
);
CREATE TABLE EventTypesAutoAlertUsers (
    EventTypesAutoAlertUsersID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    EventTypesAutoAlertsID INTEGER NOT NULL,
    UserID INTEGER NOT NULL,
    UseLoggedinUserID INTEGER NOT NULL
);
CREATE TABLE EventTypesLNGs (
    CultureId TEXT NOT NULL,
    EventTypeID INTEGER NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    NameInPlural TEXT,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (CultureId, EventTypeID)
);
CREATE TABLE FieldGroups (
    FieldGroupID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    ContractTypeVisibility INTEGER NOT NULL,
    RolesVisibility INTEGER NOT NULL,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    SingleRecord INTEGER,
    DisplayInDescendants INTEGER,
    ParentGroupID INTEGER,
    DisplayIndependent INTEGER,
    HideFromContractSummary INTEGER,
    HideFromContract INTEGER,
    ShowInSearchResults INTEGER,
    ShowInDashboardTable INTEGER,
    HideFromParentContractSummary INTEGER,
    HideFromParentContract INTEGER,
    MaxPageSize INTEGER,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    ImageName TEXT,
    ForeColor INTEGER,
    BackColor INTEGER
);
CREATE TABLE FieldGroupsContractTypesMAPs (
    FieldGroupContractTypeID INTEGER PRIMARY KEY AUTOINCREMENT,
    FieldGroupID INTEGER NOT NULL,
    ContractTypeID INTEGER NOT NULL,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL,
    DisplayOrder INTEGER,
    DisplayIndependent INTEGER,
    HideFromContractSummary INTEGER,
    HideFromContract INTEGER,
    MaxPageSize INTEGER,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE FieldGroupsLNGs (
    CultureId TEXT NOT NULL,
    FieldGroupID INTEGER NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    NameInPlural TEXT,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (CultureId, FieldGroupID)
);
CREATE TABLE FieldGroupsRolesMAPs (
    FieldGroupRoleID INTEGER PRIMARY KEY AUTOINCREMENT,
    FieldGroupID INTEGER NOT NULL,
    RoleID INTEGER NOT NULL,
    AllowView INTEGER NOT NULL,
    AllowEdit INTEGER NOT NULL,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE FieldGroupUniqueIndexes (
    PK_FieldGroupUniqueIndexes INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE FieldGroupUniqueIndexesLNGs (
    CultureId TEXT NOT NULL,
    FieldGroupUniqueIndexID INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    NameInPlural TEXT,
    PRIMARY KEY (CultureId, FieldGroupUniqueIndexID)
);
CREATE TABLE FieldGroupUniqueIndexFields (
    PK_FieldGroupUniqueIndexFields INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    FieldGroupUniqueIndexID INTEGER NOT NULL,
    FieldGroupID INTEGER NOT NULL,
    FieldID INTEGER NOT NULL
);
CREATE TABLE FieldListItems (
    FieldListItemID INTEGER PRIMARY KEY AUTOINCREMENT,
    FieldID INTEGER NOT NULL,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    ImageName TEXT,
    ForeColor INTEGER,
    BackColor INTEGER
);
CREATE TABLE FieldListItemsLNGs (
    CultureId TEXT NOT NULL,
    FieldListItemID INTEGER NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    NameInPlural TEXT,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (CultureId, FieldListItemID)
);
CREATE TABLE Fields (
    FieldID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    FieldGroupID INTEGER NOT NULL,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    FieldType INTEGER NOT NULL,
    FieldLength INTEGER,
    UseFirstAsDefault INTEGER,
    ExternalID TEXT,
    TS BLOB,
    Mandatory INTEGER,
    AllowMultipleSelection INTEGER,
    MandatoryCurrencyID INTEGER,
    DisplayFormat TEXT,
    MandatoryEventTypeID INTEGER,
    Formula TEXT,
    IsCalculatedCurrency INTEGER,
    FieldIDForCurrency INTEGER,
    AllowUnauthorizedUsers INTEGER,
    LinkedFieldID INTEGER,
    LinkedEntityID INTEGER,
    DefaultValue TEXT,
    IsWholeNumber INTEGER,
    MinimumNumericValue REAL,
    MaximumNumericValue REAL,
    HideFromContractSummaryTable INTEGER,
    HideFromContractFullTable INTEGER,
    HideFromParentContractSummaryTable INTEGER,
    HideFromParentContractFullTable INTEGER,
    HideFromContractViewDialog INTEGER,
    HideFromContractEditDialog INTEGER,
    ShowInSearchResults INTEGER,
    ShowInDashboardTable INTEGER,
    PreventLinkingToEvent INTEGER,
    PreventAddingNewEvent INTEGER,
    PreventLinkingToDocument INTEGER,
    PreventAddingNewDocument INTEGER,
    AutoAddUserAsAuthorized INTEGER,
    EnforceAddUserAsAuthorized INTEGER,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    HideDocumentName INTEGER,
    HideEventName INTEGER,
    ShowInCalendarView INTEGER,
    Hidden INTEGER,
    ImageName TEXT,
    ForeColorCaption INTEGER,
    BackColorCaption INTEGER,
    ForeColorValue INTEGER,
    BackColorValue INTEGER
);
CREATE TABLE FieldsFieldsToCreates (
    PK_FieldsFieldsToCreate INTEGER PRIMARY KEY AUTOINCREMENT,
    FieldIDCreator INTEGER NOT NULL,
    FieldID INTEGER NOT NULL,
    Editable INTEGER NOT NULL,
    ColumnNumber INTEGER,
    OrganizationIdentifier TEXT NOT NULL,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE FieldsLNGs (
    CultureId TEXT NOT NULL,
    FieldID INTEGER NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    NameInPlural TEXT,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (CultureId, FieldID)
);
CREATE TABLE FieldUIConditionActions (
    PK_FieldUIConditionAction TEXT NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    PK_FieldUICondition INTEGER NOT NULL,
    TriggerPropertyCode INTEGER,
    TriggerFieldGroupID INTEGER,
    TriggerFieldID INTEGER,
    TriggerFormula TEXT,
    ActionCode INTEGER,
    ActionFormula TEXT,
    ActionParameters TEXT,
    PRIMARY KEY (PK_FieldUIConditionAction)
);
CREATE TABLE FieldUIConditions (
    PK_FieldUICondition INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    FieldID INTEGER NOT NULL,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    ConditionFormula TEXT
);
CREATE TABLE FieldUIConditionsLNGs (
    CultureId TEXT NOT NULL,
    PK_FieldUICondition INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    NameInPlural TEXT,
    PRIMARY KEY (CultureId, PK_FieldUICondition)
);
CREATE TABLE GroupListFieldsOrders (
    PK_GroupListFieldsOrder INTEGER PRIMARY KEY AUTOINCREMENT,
    FieldGroupID INTEGER NOT NULL,
    FieldID INTEGER NOT NULL,
    FieldOrderIndex INTEGER NOT NULL,
    MapToGroup INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE IndexTypes (
    IndexTypeID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    TS BLOB
);
CREATE TABLE Languages (
    CultureId TEXT NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    LanguageName TEXT,
    LocationName TEXT,
    LanguageNameAtLanguage TEXT,
    LocationNameAtLanguage TEXT,
    Locked INTEGER NOT NULL,
    TS BLOB,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    PRIMARY KEY (CultureId)
);
CREATE TABLE MsgTypes (
    MsgTypeID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ContractTypesVisibility INTEGER NOT NULL,
    IncludeSysCodeSubject INTEGER,
    IncludeSysCodeBody INTEGER,
    IncludeID1Subject INTEGER,
    IncludeID1Body INTEGER,
    IncludeID2Subject INTEGER,
    IncludeID2Body INTEGER,
    IncludeNameSubject INTEGER,
    IncludeNameBody INTEGER,
    LinkInSubject INTEGER,
    LinkInBody INTEGER,
    MsgSubjectPrefix TEXT,
    MsgBodyPrefix TEXT,
    ExternalID TEXT,
    TS BLOB,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    ImageName TEXT,
    ForeColor INTEGER,
    BackColor INTEGER
);
CREATE TABLE MsgTypesContractTypesMAPs (
    MsgTypeID INTEGER NOT NULL,
    ContractTypeID INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    TS BLOB,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    PRIMARY KEY (MsgTypeID, ContractTypeID)
);
CREATE TABLE MsgTypesLNGs (
    CultureId TEXT NOT NULL,
    MsgTypeID INTEGER NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL,
    NameInPlural TEXT,
    PRIMARY KEY (CultureId, MsgTypeID)
);
CREATE TABLE MSOfficeTemplateContractTypes (
    MSOfficeTemplateID INTEGER NOT NULL,
    ContractTypeID INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (MSOfficeTemplateID, ContractTypeID)
);
CREATE TABLE MSOfficeTemplates (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    Name TEXT,
    Description TEXT,
    MSOfficeTemplateType INTEGER NOT NULL,
    MSOfficeFileType INTEGER NOT NULL,
    CultureID TEXT,
    IsShared INTEGER NOT NULL,
    UserID INTEGER NOT NULL,
    FilePath TEXT,
    ExternalID TEXT,
    IsMappedToAll INTEGER NOT NULL,
    Created DATETIME NOT NULL,
    CreatedBy INTEGER NOT NULL,
    Updated DATETIME NOT NULL,
    UpdatedBy INTEGER NOT NULL,
    TS BLOB
);
CREATE TABLE OrganizationLNGs (
    CultureId TEXT NOT NULL,
    UnitID INTEGER NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    NameInPlural TEXT,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (CultureId, UnitID)
);
CREATE TABLE Organizations (
    UnitID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    UnitLevel INTEGER NOT NULL,
    ParentUnitID INTEGER,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    Selectable INTEGER,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    ImageName TEXT,
    ForeColor INTEGER,
    BackColor INTEGER
);
CREATE TABLE ReoprtDists (
    ReportDistID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    ReportID TEXT NOT NULL,
    TS BLOB,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE ReoprtDistsUnits (
    ReportDistID INTEGER NOT NULL,
    UnitID INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    PRIMARY KEY (ReportDistID, UnitID)
);
CREATE TABLE ReoprtDistsUsers (
    ReportDistID INTEGER NOT NULL,
    UserID INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    PRIMARY KEY (ReportDistID, UserID)
);
CREATE TABLE ReprotsInfoes (
    ReportID TEXT NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    UserId INTEGER,
    Type INTEGER NOT NULL,
    Name TEXT,
    Data TEXT,
    UpdateDate DATETIME NOT NULL,
    UpdateUserID INTEGER,
    Shared INTEGER,
    Locked INTEGER,
    ExternalReport INTEGER,
    PRIMARY KEY (ReportID)
);
CREATE TABLE Roles (
    RoleID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ViewProperties INTEGER,
    EditProperties INTEGER,
    ViewActivities INTEGER,
    EditActivities INTEGER,
    AddActivities INTEGER,
    DeleteActivities INTEGER,
    ViewActivitiesOfOthers INTEGER,
    ModifyActivitiesOfOthers INTEGER,
    ViewTodos INTEGER,
    EditTodos INTEGER,
    AddTodos INTEGER,
    DeleteTodos INTEGER,
    ViewTodosOfOthers INTEGER,
    ModifyTodosOfOthers INTEGER,
    ViewAuth INTEGER,
    EditAuth INTEGER,
    ViewDocs INTEGER,
    EditDocs INTEGER,
    AddDocs INTEGER,
    DeleteDocs INTEGER,
    ViewDocsOfOthers INTEGER,
    ModifyDocsOfOthers INTEGER,
    ViewApps INTEGER,
    EditApps INTEGER,
    ExternalID TEXT,
    EditFields INTEGER,
    TS BLOB,
    ViewGallery INTEGER,
    EditGallery INTEGER,
    AddGallery INTEGER,
    DeleteGallery INTEGER,
    ViewGalleryOfOthers INTEGER,
    ModifyGalleryOfOthers INTEGER,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    ImageName TEXT,
    ForeColor INTEGER,
    BackColor INTEGER
);
CREATE TABLE RolesLNGs (
    CultureId TEXT NOT NULL,
    RoleID INTEGER NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    NameInPlural TEXT,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (CultureId, RoleID)
);
CREATE TABLE SaveSearches (
    SearchId INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    Name TEXT,
    Description TEXT,
    SearchQuery TEXT,
    UserId INTEGER,
    CultureId TEXT,
    Shared INTEGER,
    RootEntityTypeID INTEGER,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    TS BLOB
);
CREATE TABLE SearchResultsContracts (
    SearchContractId INTEGER PRIMARY KEY AUTOINCREMENT,
    SearchId INTEGER NOT NULL,
    ContractId INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE ServiceTriggers (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    JobKey TEXT
);
CREATE TABLE Statuses (
    StatusID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    ImageName TEXT,
    ForeColor INTEGER,
    BackColor INTEGER,
    IsMappedToAll INTEGER NOT NULL
);
CREATE TABLE StatusesCategoryMaps (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    StatusID INTEGER NOT NULL,
    CategoryID INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL
);
CREATE TABLE StatusesLNGs (
    CultureId TEXT NOT NULL,
    StatusID INTEGER NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    NameInPlural TEXT,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (CultureId, StatusID)
);
CREATE TABLE TemplateContractsFieldGroupsMapForClonings (
    PK_TemplateContractsFieldGroupsMapForCloning INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    ContractID INTEGER NOT NULL,
    FromFieldGroupID INTEGER NOT NULL,
    ToFieldGroupID INTEGER NOT NULL,
    OnCloneAllowCopy INTEGER NOT NULL,
    OnCloneEnforceCopy INTEGER NOT NULL,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE TemplateContractsInfoes (
    PK_TemplateContractsInfo INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    ContractID INTEGER NOT NULL,
    OnCloneAllowCopyDocuments INTEGER NOT NULL,
    OnCloneEnforceCopyDocuments INTEGER NOT NULL,
    OnCloneAllowCopyUsers INTEGER NOT NULL,
    OnCloneEnforceCopyUsers INTEGER NOT NULL,
    OnCloneAllowCopyEvents INTEGER NOT NULL,
    OnCloneEnforceCopyEvents INTEGER NOT NULL,
    OnCloneDefaultEventTypeForBaseEvent INTEGER,
    OnCloneEnforceEventTypeAsBase INTEGER NOT NULL,
    OnCloneAllowCopyAllFieldGroups INTEGER NOT NULL,
    OnCloneEnforceCopyAllFieldGroups INTEGER NOT NULL,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE TodoTypes (
    TodoTypeID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    DisplayOrder INTEGER,
    Inactive INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    TodoTypeCronTrigger TEXT,
    ImageName TEXT,
    ForeColor INTEGER,
    BackColor INTEGER
);
CREATE TABLE TodoTypesLNGs (
    CultureId TEXT NOT NULL,
    TodoTypeID INTEGER NOT NULL,
    DescShort TEXT,
    DescLong TEXT,
    TS BLOB,
    OrganizationIdentifier TEXT NOT NULL,
    PRIMARY KEY (CultureId, TodoTypeID)
);
CREATE TABLE UnitsAllowCreateContractTypes (
    PK_UnitsAllowCreateContractTypes INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    UnitID INTEGER NOT NULL,
    ContractTypeID INTEGER NOT NULL,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER
);
CREATE TABLE Users (
    UserID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrganizationIdentifier TEXT NOT NULL,
    AccessIdentifier TEXT,
    UnitID INTEGER NOT NULL,
    Title TEXT,
    FirstName TEXT,
    MiddleName TEXT,
    LastName TEXT,
    UICutlture TEXT,
    eMail1 TEXT,
    eMail2 TEXT,
    Phone1 TEXT,
    Phone2 TEXT,
    SysAdmin INTEGER NOT NULL,
    SuperAdmin INTEGER NOT NULL,
    Unrestricted INTEGER NOT NULL,
    ExternalID TEXT,
    TS BLOB,
    AddContracts INTEGER NOT NULL,
    DeleteContracts INTEGER NOT NULL,
    DefaultRoleID INTEGER,
    DateCreated DATETIME,
    UpdateDate DATETIME,
    UpdateUserID INTEGER,
    IsRobot INTEGER
);
CREATE TABLE UserUiPrefs (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    UserId INTEGER,
    Type INTEGER NOT NULL,
    Name TEXT,
    Data TEXT,
    UpdateDate DATETIME NOT NULL,
    Locked INTEGER NOT NULL,
    OrganizationIdentifier TEXT NOT NULL,
    UpdateUserID INTEGER
);
