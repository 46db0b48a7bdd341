/*
 * Defines Entity Framework entity classes and a reflection-based base-class chain that fills those
 * entities from system-table entries. A caller invokes InitCommonFields on the deepest class. Each
 * level first runs the level above it: the top sets OrganizationIdentifier, the middle copies
 * Inactive, DisplayOrder, ExternalID, Locked and the entry ID, and the generic level inserts or
 * updates one language row per culture in the entry's text dictionary. All property access goes
 * through reflection by name, so each entity and language class must declare exactly the property
 * names these methods look up. DeleteLanguageEntries removes a set of language rows through the
 * context's DbSet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Reflection;
using BelneVio;

namespace CyleFen
{
    /// <summary>
    /// Root of the extension hierarchy; every entity that derives from it exposes its own key as a
    /// long through EntryIdentifier, so code can treat all of them alike.
    /// </summary>
    public abstract class SysTableEntryExtensionBaseOfBase
    {
        /// <summary>
        /// Derived classes decide where this value lives: Application, ContractType and Currency
        /// map it onto their own ID column, while SysTableEntryExtensionBase keeps it in a private
        /// field.
        /// </summary>
        public abstract long EntryIdentifier { get; set; }

        /// <summary>
        /// Only the organization GUID is written here. The property is looked up on the runtime
        /// type of extendedEntry, which must declare a public settable Guid property named
        /// OrganizationIdentifier; otherwise GetProperty returns null and the SetValue call throws
        /// a NullReferenceException.
        /// </summary>
        public void InitCommonFields(SysTableEntryExtensionBaseOfBase extendedEntry, SysTableEntryBaseOfBase Entry, Guid OrganizationIdentifier) 
        {
            // The runtime type is used, not the static one, because the property is declared on
            // concrete entity classes rather than on this base.
            Type entryType = extendedEntry.GetType();
            entryType.GetProperty("OrganizationIdentifier").SetValue(extendedEntry, OrganizationIdentifier, null);
        }
    }
    /// <summary>
    /// Application derives straight from the root class, so only OrganizationIdentifier is set by
    /// reflection for it, not the Inactive, DisplayOrder, ExternalID, Locked or ID fields.
    /// </summary>
    public class Application : SysTableEntryExtensionBaseOfBase
    {
        /// <summary>
        /// The navigation collection starts as an empty HashSet so callers can add
        /// ContractApplication items before anything is loaded. The entities shown do not override
        /// Equals, so the set compares by reference, and adding the same instance twice keeps one
        /// copy.
        /// </summary>
        public Application()
        {
            this.ContractApplications = new HashSet<ContractApplication>();
        }
    
        public long ApplicationID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public string ApplicationName { get; set; }
        public string URLContract { get; set; }
        public string URLContractActivity { get; set; }
        public string URLContractDoc { get; set; }
        public string URLContractField { get; set; }
        public string URLContractItem { get; set; }
        public string URLContractStakeholder { get; set; }
        public string URLContractTodo { get; set; }
        public string URLContractUser { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public bool Inactive { get; set; }
        public bool Locked { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
        public string ImageName { get; set; }
        public Nullable<int> ForeColorCaption { get; set; }
        public Nullable<int> BackColorCaption { get; set; }
        public Nullable<int> ForeColorValue { get; set; }
        public Nullable<int> BackColorValue { get; set; }
    
        public virtual AppSetting AppSetting { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<ContractApplication> ContractApplications { get; set; }

        /// <summary>
        /// The getter and setter go straight through to ApplicationID, so setting EntryIdentifier
        /// changes the entity's key column.
        /// </summary>
        public override long EntryIdentifier
        {
            get
            {
                return this.ApplicationID;
            }
            set
            {
                this.ApplicationID = value;
            }
        }
    }
    /// <summary>
    /// Holds settings for one organization, keyed by OrganizationIdentifier, and acts as the parent
    /// of most other entities through the collections below.
    /// </summary>
    public class AppSetting
    {
        /// <summary>
        /// Each collection starts as an empty HashSet, so navigation properties are never null on a
        /// new instance and children can be attached before the object is saved.
        /// </summary>
        public AppSetting()
        {
            this.Applications = new HashSet<Application>();
            this.ContractRelations = new HashSet<ContractRelation>();
            this.Contracts = new HashSet<Contract>();
            this.ContractTypes = new HashSet<ContractType>();
            this.Currencies = new HashSet<Currency>();
            this.CurrencyConversionRates = new HashSet<CurrencyConversionRate>();
            this.Dashboards = new HashSet<Dashboard>();
            this.DoneTodos = new HashSet<DoneTodo>();
            this.EventTypes = new HashSet<EventType>();
            this.FieldGroups = new HashSet<FieldGroup>();
            this.FieldGroupUniqueIndexes = new HashSet<FieldGroupUniqueIndex>();
            this.Fields = new HashSet<Field>();
            this.IndexTypes = new HashSet<IndexType>();
            this.Languages = new HashSet<Language>();
            this.MsgTypes = new HashSet<MsgType>();
            this.Organizations = new HashSet<Organization>();
            this.ReprotsInfoes = new HashSet<ReprotsInfo>();
            this.Roles = new HashSet<Role>();
            this.SaveSearches = new HashSet<SaveSearch>();
            this.Statuses = new HashSet<Status>();
            this.TodoTypes = new HashSet<TodoType>();
            this.Users = new HashSet<User>();
        }
    
        public System.Guid OrganizationIdentifier { get; set; }
        public string OrganizationName { get; set; }
        public System.Guid LicenseKey { get; set; }
        public string DefaultCulture { get; set; }
        public Nullable<long> DefaultCurrencyId { get; set; }
        public bool HasLogo { get; set; }
        public byte[] TS { get; set; }
        public string K1 { get; set; }
        public string K2 { get; set; }
        public string K3 { get; set; }
        public string K4 { get; set; }
        public string K5 { get; set; }
        public string K6 { get; set; }
        public string K7 { get; set; }
        public string K8 { get; set; }
        public string K9 { get; set; }
        public string K10 { get; set; }
        public string K11 { get; set; }
        public string K12 { get; set; }
        /// <summary>
        /// These four nullable values are read by code outside this file; null means no value is
        /// stored for that limit.
        /// </summary>
        public Nullable<long> MaxPageSizeEvents { get; set; }
        public Nullable<long> MaxPageSizeDocs { get; set; }
        public Nullable<long> MaxPageSizeUsers { get; set; }
        public Nullable<long> MaxPageSizeGalleries { get; set; }
    
        public virtual ICollection<Application> Applications { get; set; }
        public virtual ICollection<ContractRelation> ContractRelations { get; set; }
        public virtual ICollection<Contract> Contracts { get; set; }
        public virtual ICollection<ContractType> ContractTypes { get; set; }
        public virtual ICollection<Currency> Currencies { get; set; }
        public virtual ICollection<CurrencyConversionRate> CurrencyConversionRates { get; set; }
        public virtual ICollection<Dashboard> Dashboards { get; set; }
        public virtual ICollection<DoneTodo> DoneTodos { get; set; }
        public virtual ICollection<EventType> EventTypes { get; set; }
        public virtual ICollection<FieldGroup> FieldGroups { get; set; }
        public virtual ICollection<FieldGroupUniqueIndex> FieldGroupUniqueIndexes { get; set; }
        public virtual ICollection<Field> Fields { get; set; }
        public virtual ICollection<IndexType> IndexTypes { get; set; }
        public virtual ICollection<Language> Languages { get; set; }
        public virtual ICollection<MsgType> MsgTypes { get; set; }
        public virtual ICollection<Organization> Organizations { get; set; }
        public virtual ICollection<ReprotsInfo> ReprotsInfoes { get; set; }
        public virtual ICollection<Role> Roles { get; set; }
        public virtual ICollection<SaveSearch> SaveSearches { get; set; }
        public virtual ICollection<Status> Statuses { get; set; }
        public virtual ICollection<TodoType> TodoTypes { get; set; }
        public virtual ICollection<User> Users { get; set; }
    }
    /// <summary>
    /// A plain entity with no base class, so the InitCommonFields chain never fills it. It holds a
    /// base-date offset in days, weeks, months or years, plus recurrence flags and counts.
    /// </summary>
    public class AutoEvent
    {
        public System.Guid OrganizationIdentifier { get; set; }
        public long AutoEventsID { get; set; }
        public Nullable<long> ContractTypeID { get; set; }
        public Nullable<long> UnitID { get; set; }
        public Nullable<long> StatusID { get; set; }
        public long UseCreationDateAsBaseDate { get; set; }
        public Nullable<int> DaysAfterBaseDate { get; set; }
        public Nullable<int> WeeksAfterBaseDate { get; set; }
        public Nullable<int> MonthsAfterBaseDate { get; set; }
        public Nullable<int> YearsAfterBaseDate { get; set; }
        public Nullable<int> SlidingDateAfterBaseDate { get; set; }
        public long EventTypeID { get; set; }
        public string ActivityName { get; set; }
        public string ActivityDescription { get; set; }
        public Nullable<bool> RecurringDaily { get; set; }
        public Nullable<bool> RecurringWeekly { get; set; }
        public Nullable<bool> RecurringMonthly { get; set; }
        public Nullable<bool> RecurringYearly { get; set; }
        public Nullable<int> RecurringEvery { get; set; }
        public Nullable<bool> RecurringWeeklySunday { get; set; }
        public Nullable<bool> RecurringWeeklyMonday { get; set; }
        public Nullable<bool> RecurringWeeklyTuesday { get; set; }
        public Nullable<bool> RecurringWeeklyWednesday { get; set; }
        public Nullable<bool> RecurringWeeklyThursday { get; set; }
        public Nullable<bool> RecurringWeeklyFriday { get; set; }
        public Nullable<bool> RecurringWeeklySaturday { get; set; }
        public Nullable<short> RecurringMonthlyDay { get; set; }
        public Nullable<short> RecurringWeekIndex { get; set; }
        public Nullable<short> RecurringWeekDay { get; set; }
        public Nullable<short> RecurringYearlyMonth { get; set; }
        public Nullable<short> RecurringYearlyDay { get; set; }
        public Nullable<int> RecurringNumOccurances { get; set; }
        public Nullable<System.DateTime> RecurringEndDate { get; set; }
    
        public virtual ContractType ContractType { get; set; }
        public virtual EventType EventType { get; set; }
        public virtual Organization Organization { get; set; }
        public virtual Status Status { get; set; }
    }
    /// <summary>
    /// A plain entity linking optional contract type, unit and status IDs to a User navigation
    /// property for one organization.
    /// </summary>
    public class AutoUser
    {
        public System.Guid OrganizationIdentifier { get; set; }
        public long AutoUsersID { get; set; }
        public Nullable<long> ContractTypeID { get; set; }
        public Nullable<long> UnitID { get; set; }
        public Nullable<long> StatusID { get; set; }
    
        public virtual ContractType ContractType { get; set; }
        public virtual Organization Organization { get; set; }
        public virtual Status Status { get; set; }
        public virtual User User { get; set; }
    }
    /// <summary>
    /// Links two ContractType rows through SourceCategoryID and TargetCategoryID. That is why it
    /// has two navigation properties of the same type and why ContractType holds two
    /// CategoryChildMap collections.
    /// </summary>
    public class CategoryChildMap
    {
        public int ID { get; set; }
        public long SourceCategoryID { get; set; }
        public long TargetCategoryID { get; set; }
        public bool IsAutoDeleteChildren { get; set; }
        public bool IsAutoSuggestChildren { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
    
        public virtual ContractType ContractType { get; set; }
        public virtual ContractType ContractType1 { get; set; }
    }


    /// <summary>
    /// The middle level of the chain. It adds copying of the shared bookkeeping fields and the
    /// entry ID, for entities whose key is not handled by a dedicated override.
    /// </summary>
    public class SysTableEntryExtensionBase : SysTableEntryExtensionBaseOfBase
    {
        /// <summary>
        /// Backing store for EntryIdentifier when a subclass does not redirect it. ContractType and
        /// Currency override the property, so for them this field is never read or written.
        /// </summary>
        private long entryIdentifier;

        /// <summary>
        /// The caller must pass an entity whose runtime type declares Inactive, DisplayOrder,
        /// ExternalID, Locked and an "&lt;EntryTypeName&gt;ID" property, each with a type that can
        /// accept the entry's value. A missing name makes GetProperty return null and the call
        /// throws partway through, leaving the earlier fields already written.
        /// </summary>
        public void InitCommonFields(SysTableEntryExtensionBase extendedEntry, SysTableEntryBaseWithCommonFields Entry, Guid OrganizationIdentifier)
        {
            // This runs first, so OrganizationIdentifier is set even if a later reflection lookup
            // fails.
            base.InitCommonFields(extendedEntry, Entry, OrganizationIdentifier);

            Type entryType = extendedEntry.GetType();
            entryType.GetProperty("Inactive").SetValue(extendedEntry, Entry.Inactive, null);
            entryType.GetProperty("DisplayOrder").SetValue(extendedEntry, Entry.DisplayOrder, null);
            entryType.GetProperty("ExternalID").SetValue(extendedEntry, Entry.ExternalID, null);
            entryType.GetProperty("Locked").SetValue(extendedEntry, Entry.Locked, null);
            // The target key property is named after the entry's runtime class, not the entity's.
            // For example, an entry whose class is named ContractType resolves to
            // "ContractTypeID", which ContractType declares.
            string idPropertyName = null;
            idPropertyName = Entry.GetType().Name + "ID";

            // With no ID on the entry, null is passed to the key property's setter rather than
            // leaving the previous key in place.
            if (!Entry.ID.HasValue)
            {
                entryType.GetProperty(idPropertyName).SetValue(extendedEntry, null, null);
            }
            else
            {
                // Calling GetType on a nullable that has a value boxes it and reports the
                // underlying type. So this branch runs when the ID holds an Int64, and that
                // unwrapped value is passed. Any other underlying type is passed boxed, and the
                // target property must accept it as is.
                if (Entry.ID.GetType() == typeof(Int64))
                    entryType.GetProperty(idPropertyName).SetValue(extendedEntry, (Int64)Entry.ID.Value, null);
                else
                    entryType.GetProperty(idPropertyName).SetValue (extendedEntry, Entry.ID, null);
            }

        }

        // this is for the case of extendedEntries with composite keys
        // where EntryIdentifier needs to be set from the outside
        public override long EntryIdentifier
        {
            get
            {
                return this.entryIdentifier;
            }
            set
            {
                this.entryIdentifier = value;
            }
        }
    }

    /// <summary>
    /// The level for entities that own per-culture text rows. T is the row class, and it must be
    /// creatable through a public parameterless constructor.
    /// </summary>
    public class SysTableEntryExtension<T>  : SysTableEntryExtensionBase where T : LngEntryExtension
    {
        /// <summary>
        /// Runs the inherited initialization first, then makes LngsEntity match the entry's text
        /// dictionary by culture. Cultures present in the dictionary are updated or added. Rows
        /// whose culture is missing from the dictionary are left untouched, so removing a culture
        /// needs DeleteLanguageEntries or separate handling.
        /// </summary>
        public void InitCommonFields(SysTableEntryExtension<T> extendedEntry, SysTableEntryBase Entry, ICollection<T> LngsEntity, Guid OrganizationIdentifier)
        {
            // Initiate the fields belonging to the base class
            InitCommonFields(extendedEntry, Entry, OrganizationIdentifier);

            // Get Texts Lngs
            Type entryType = Entry.GetType();
            // The entry's runtime type must expose an "EntryTexts" property holding exactly a
            // Dictionary<string, SysTableEntryText>; the cast throws for any other type. If the
            // property is null, the foreach below throws.
            Dictionary<string, SysTableEntryText> LngEntries = (Dictionary<string, SysTableEntryText>)entryType.GetProperty("EntryTexts").GetValue(Entry, null);

            // Each dictionary key is a culture ID, and the match is found by a linear scan, so the
            // work grows with cultures × rows.
            foreach (KeyValuePair<string, SysTableEntryText> kvp in LngEntries)
            {
                bool isExisting = false;

                foreach (T ctLng in LngsEntity)
                {
                    Type ctLngType = ctLng.GetType();
                    // Only the stored CultureId is trimmed, and the comparison is ordinal and
                    // case-sensitive. A row stored as "de  " matches key "de", but "DE" does not.
                    // A row with a null CultureId makes Trim throw.
                    string ctLngCultureId = ((string)ctLngType.GetProperty("CultureId").GetValue(ctLng, null)).Trim();

                    if (ctLngCultureId.Equals(kvp.Key))
                    {
                        // Only the three text fields are overwritten on a match; CultureId, the
                        // owner key and OrganizationIdentifier stay as they were.
                        ctLngType.GetProperty("DescShort").SetValue(ctLng, kvp.Value.DescShort, null);
                        ctLngType.GetProperty("NameInPlural").SetValue(ctLng, kvp.Value.NameInPlural, null);
                        ctLngType.GetProperty("DescLong").SetValue(ctLng, kvp.Value.DescLong, null);
                        
                        // The break stops at the first matching row, so if two rows share a
                        // culture, only the earlier one in enumeration order is updated.
                        isExisting = true;
                        break;

                    }

                }


                // The new row is created after the inner scan has finished, so adding to
                // LngsEntity never changes a collection while it is being enumerated.
                if (!isExisting)
                {
                    // Create the new entity
                    T ctLng = (T)Activator.CreateInstance(typeof(T));
                    Type ctLngType = ctLng.GetType();

                    // The key is trimmed before it is stored, so the new row's CultureId has no
                    // leading or trailing spaces.
                    ctLngType.GetProperty("CultureId").SetValue(ctLng, kvp.Key.Trim(), null);
                    ctLngType.GetProperty("DescShort").SetValue(ctLng, kvp.Value.DescShort, null);
                    ctLngType.GetProperty("NameInPlural").SetValue(ctLng, kvp.Value.NameInPlural, null);
                    ctLngType.GetProperty("DescLong").SetValue(ctLng, kvp.Value.DescLong, null);
                    // The owner's key column on the new row is not set here. It is left to
                    // whatever links the row to its owning entity, for example through the
                    // collection it is added to.
                    ctLngType.GetProperty("OrganizationIdentifier").SetValue(ctLng, OrganizationIdentifier, null);

                    // Add the new entity to the Entiy (ContractType etc...)
                    LngsEntity.Add(ctLng);
                }
            }
        }

        /// <summary>
        /// Marks every row currently in LngsEntity for deletion in the context and returns how many
        /// rows it visited, which equals the collection's size at the start; an empty collection
        /// returns 0. Nothing reaches the database until the context saves.
        /// </summary>
        public int DeleteLanguageEntries(SysTableEntryExtension<T> extendedEntry, DbSet<T> ContextLngsEntity, ICollection<T> LngsEntity)
        {
            int count = 0;
            // Walking from the last index down keeps every remaining index valid even if removing
            // a row from the DbSet also shrinks LngsEntity.
            for (int i = LngsEntity.Count() - 1; i >= 0; i--)
            {
                // ElementAt on an ICollection enumerates up to position i on each pass, so the
                // loop is quadratic in the number of rows.
                T LngEntity = LngsEntity.ElementAt(i);
                ContextLngsEntity.Remove(LngEntity);
                count++;
            }
            // The count goes up once per visited row whether or not Remove changed anything, so it
            // reports rows visited rather than rows confirmed deleted.
            return count;
        }

    }

    /// <summary>
    /// An empty class that serves only as the constraint for T. The reflection code separately
    /// requires each subclass to declare CultureId, DescShort, NameInPlural, DescLong and
    /// OrganizationIdentifier as public settable properties.
    /// </summary>
    public class LngEntryExtension
    {
    }

    /// <summary>
    /// Gets the full InitCommonFields chain, with ContractTypesLNG as its language-row type. It
    /// declares every property the reflection looks up: OrganizationIdentifier, Inactive,
    /// DisplayOrder, ExternalID, Locked and ContractTypeID.
    /// </summary>
    public class ContractType : SysTableEntryExtension<ContractTypesLNG>
    {
        /// <summary>
        /// All collections, including the self-referencing ContractTypes1 and the paired
        /// CategoryChildMaps and ContractTypesMapForClonings sets, start empty and never null.
        /// </summary>
        public ContractType()
        {
            this.AutoEvents = new HashSet<AutoEvent>();
            this.AutoUsers = new HashSet<AutoUser>();
            this.CategoryChildMaps = new HashSet<CategoryChildMap>();
            this.CategoryChildMaps1 = new HashSet<CategoryChildMap>();
            this.Contracts = new HashSet<Contract>();
            this.ContractTypes1 = new HashSet<ContractType>();
            this.ContractTypesFieldGroupsMapForClonings = new HashSet<ContractTypesFieldGroupsMapForCloning>();
            this.ContractTypesFieldsToCreateDefaults = new HashSet<ContractTypesFieldsToCreateDefault>();
            this.ContractTypesLNGs = new HashSet<ContractTypesLNG>();
            this.ContractTypesMapForClonings = new HashSet<ContractTypesMapForCloning>();
            this.ContractTypesMapForClonings1 = new HashSet<ContractTypesMapForCloning>();
            this.ContractTypesObligatoryParents = new HashSet<ContractTypesObligatoryParent>();
            this.ContractTypesObligatoryParents1 = new HashSet<ContractTypesObligatoryParent>();
            this.ContractTypesUnitsMAPs = new HashSet<ContractTypesUnitsMAP>();
            this.Dashboards = new HashSet<Dashboard>();
            this.EventTypesAutoAlerts = new HashSet<EventTypesAutoAlert>();
            this.FieldGroupsContractTypesMAPs = new HashSet<FieldGroupsContractTypesMAP>();
            this.Fields = new HashSet<Field>();
            this.MsgTypesContractTypesMAPs = new HashSet<MsgTypesContractTypesMAP>();
            this.MSOfficeTemplateContractTypes = new HashSet<MSOfficeTemplateContractType>();
            this.SaveSearches = new HashSet<SaveSearch>();
            this.StatusesCategoryMaps = new HashSet<StatusesCategoryMap>();
            this.UnitsAllowCreateContractTypes = new HashSet<UnitsAllowCreateContractType>();
        }
    
        /// <summary>
        /// A non-nullable long, so the ID step of InitCommonFields needs an Int64 or a value
        /// convertible to this type.
        /// </summary>
        public long ContractTypeID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public bool Inactive { get; set; }
        public bool Locked { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public Nullable<long> ParentContractTypeID { get; set; }
        public Nullable<bool> Selectable { get; set; }
        public Nullable<byte> UnitsVisibility { get; set; }
        public Nullable<long> SelectorFieldID { get; set; }
        public Nullable<bool> OnCloneAllowCopyDocuments { get; set; }
        public Nullable<bool> OnCloneEnforceCopyDocuments { get; set; }
        public Nullable<bool> OnCloneAllowCopyUsers { get; set; }
        public Nullable<bool> OnCloneEnforceCopyUsers { get; set; }
        public Nullable<bool> OnCloneAllowCopyEvents { get; set; }
        public Nullable<bool> OnCloneEnforceCopyEvents { get; set; }
        public Nullable<long> OnCloneDefaultEventTypeForBaseEvent { get; set; }
        public Nullable<bool> OnCloneEnforceEventTypeAsBase { get; set; }
        public Nullable<bool> OnCloneAllowCopyAllFieldGroups { get; set; }
        public Nullable<bool> OnCloneEnforceCopyAllFieldGroups { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
        public Nullable<bool> IsCatalog { get; set; }
        public Nullable<bool> MustHaveParent { get; set; }
        public string ImageName { get; set; }
        public Nullable<int> ForeColor { get; set; }
        public Nullable<int> BackColor { get; set; }
        public int IsVisibleViewSummary { get; set; }
        public int IsVisibleEditSummary { get; set; }
        public int IsVisibleViewProperty { get; set; }
        public int IsVisibleEditProperty { get; set; }
        public int IsVisibleSummaryProperty { get; set; }
        public int IsVisibleViewEvent { get; set; }
        public int IsVisibleEditEvent { get; set; }
        public int IsVisibleSummaryEvent { get; set; }
        public int IsVisibleViewAlert { get; set; }
        public int IsVisibleEditAlert { get; set; }
        public int IsVisibleSummaryAlert { get; set; }
        public int IsVisibleViewAuthorization { get; set; }
        public int IsVisibleEditAuthorization { get; set; }
        public int IsVisibleSummaryAuthorization { get; set; }
        public int IsVisibleViewDocument { get; set; }
        public int IsVisibleEditDocument { get; set; }
        public int IsVisibleSummaryDocument { get; set; }
        public int IsVisibleViewSpecialField { get; set; }
        public int IsVisibleEditSpecialField { get; set; }
        public int IsVisibleSummarySpecialField { get; set; }
        public int IsVisibleViewGallery { get; set; }
        public int IsVisibleEditGallery { get; set; }
        public int IsVisibleSummaryGallery { get; set; }
        public int IsVisibleViewApplication { get; set; }
        public int IsVisibleEditApplication { get; set; }
        public int IsVisibleSummaryApplication { get; set; }
        public Nullable<bool> HasChildOfAllCategory { get; set; }
        public Nullable<bool> IsAutoDeleteCategoryChild { get; set; }
    
        public virtual AppSetting AppSetting { get; set; }
        public virtual ICollection<AutoEvent> AutoEvents { get; set; }
        public virtual ICollection<AutoUser> AutoUsers { get; set; }
        public virtual ICollection<CategoryChildMap> CategoryChildMaps { get; set; }
        public virtual ICollection<CategoryChildMap> CategoryChildMaps1 { get; set; }
        public virtual ICollection<Contract> Contracts { get; set; }
        public virtual ICollection<ContractType> ContractTypes1 { get; set; }
        public virtual ContractType ContractType1 { get; set; }
        public virtual EventType EventType { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<ContractTypesFieldGroupsMapForCloning> ContractTypesFieldGroupsMapForClonings { get; set; }
        public virtual ICollection<ContractTypesFieldsToCreateDefault> ContractTypesFieldsToCreateDefaults { get; set; }
        public virtual ICollection<ContractTypesLNG> ContractTypesLNGs { get; set; }
        public virtual ICollection<ContractTypesMapForCloning> ContractTypesMapForClonings { get; set; }
        public virtual ICollection<ContractTypesMapForCloning> ContractTypesMapForClonings1 { get; set; }
        public virtual ICollection<ContractTypesObligatoryParent> ContractTypesObligatoryParents { get; set; }
        public virtual ICollection<ContractTypesObligatoryParent> ContractTypesObligatoryParents1 { get; set; }
        public virtual ICollection<ContractTypesUnitsMAP> ContractTypesUnitsMAPs { get; set; }
        public virtual ICollection<Dashboard> Dashboards { get; set; }
        public virtual ICollection<EventTypesAutoAlert> EventTypesAutoAlerts { get; set; }
        public virtual ICollection<FieldGroupsContractTypesMAP> FieldGroupsContractTypesMAPs { get; set; }
        public virtual ICollection<Field> Fields { get; set; }
        public virtual ICollection<MsgTypesContractTypesMAP> MsgTypesContractTypesMAPs { get; set; }
        public virtual ICollection<MSOfficeTemplateContractType> MSOfficeTemplateContractTypes { get; set; }
        public virtual ICollection<SaveSearch> SaveSearches { get; set; }
        public virtual ICollection<StatusesCategoryMap> StatusesCategoryMaps { get; set; }
        public virtual ICollection<UnitsAllowCreateContractType> UnitsAllowCreateContractTypes { get; set; }

        /// <summary>
        /// Redirects the identifier to ContractTypeID, so the private field in
        /// SysTableEntryExtensionBase is bypassed for this type.
        /// </summary>
        public override long EntryIdentifier
        {
            get
            {
                return this.ContractTypeID;
            }
            set
            {
                this.ContractTypeID = value;
            }
        }



    }
    /// <summary>
    /// A per-culture text row for a ContractType. It has exactly the properties that
    /// SysTableEntryExtension&lt;T&gt;.InitCommonFields reads and writes by name, plus the
    /// ContractTypeID owner key.
    /// </summary>
    public class ContractTypesLNG : LngEntryExtension
    {
        public string CultureId { get; set; }
        public long ContractTypeID { get; set; }
        public string DescShort { get; set; }
        public string DescLong { get; set; }
        public byte[] TS { get; set; }
        public string NameInPlural { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
    
        public virtual ContractType ContractType { get; set; }
        public virtual Language Language { get; set; }
    }

    /// <summary>
    /// Follows the same pattern as ContractType, with CurrenciesLNG as its language-row type and
    /// CurrencyID as the key that both the ID-copy step and EntryIdentifier target.
    /// </summary>
    public class Currency : SysTableEntryExtension<CurrenciesLNG>
    {
        public Currency()
        {
            this.ContractFields = new HashSet<ContractField>();
            this.Contracts = new HashSet<Contract>();
            this.CurrenciesLNGs = new HashSet<CurrenciesLNG>();
            this.CurrencyConversionRates = new HashSet<CurrencyConversionRate>();
            this.Fields = new HashSet<Field>();
        }
    
        public long CurrencyID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        /// <summary>
        /// Rate and RateDate are plain nullable values; nothing in this file reads them or keeps
        /// them consistent with CurrencyConversionRates.
        /// </summary>
        public Nullable<float> Rate { get; set; }
        public Nullable<System.DateTime> RateDate { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public bool Inactive { get; set; }
        public bool Locked { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
        public string ImageName { get; set; }
        public Nullable<int> ForeColor { get; set; }
        public Nullable<int> BackColor { get; set; }
    
        public virtual AppSetting AppSetting { get; set; }
        public virtual ICollection<ContractField> ContractFields { get; set; }
        public virtual ICollection<Contract> Contracts { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<CurrenciesLNG> CurrenciesLNGs { get; set; }
        public virtual ICollection<CurrencyConversionRate> CurrencyConversionRates { get; set; }
        public virtual ICollection<Field> Fields { get; set; }
        
        /// <summary>
        /// Reads and writes CurrencyID directly, just as ContractType does with ContractTypeID.
        /// </summary>
        public override long EntryIdentifier
        {
            get
            {
                return this.CurrencyID;
            }
            set
            {
                this.CurrencyID = value;
            }
        }


    }
    /// <summary>
    /// A per-culture text row for a Currency. Its property names mirror ContractTypesLNG, so the
    /// same reflection logic serves both.
    /// </summary>
    public class CurrenciesLNG : LngEntryExtension
    {
        public string CultureId { get; set; }
        public long CurrencyID { get; set; }
        public string DescShort { get; set; }
        public string DescLong { get; set; }
        public byte[] TS { get; set; }
        public string NameInPlural { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
    
        public virtual Currency Currency { get; set; }
        public virtual Language Language { get; set; }
    }


}
