/*
 * Models one user: identity and contact fields, permission flags, a default role id, audit stamps,
 * and a large set of navigation properties. The constructor gives each collection an empty
 * HashSet, so a new user can be filled without null checks. Several types appear twice, as X and
 * X1 collections, which are two separate relations to the same type. The class itself does not say
 * which relation each one is. Single references such as Organization, Role, Language and User1
 * start null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

namespace CyleFen
{
    /// <summary>
    /// The class overrides neither Equals nor GetHashCode, so its HashSet collections compare by
    /// reference. Adding the same instance twice keeps one entry, but two separate instances with
    /// equal ids both stay.
    /// </summary>
    public class User
    {
        /// <summary>
        /// Fills the 63 collection properties with empty sets. The setters stay public, so a caller
        /// may later replace any of them or set it to null.
        /// </summary>
        public User()
        {
            this.Applications = new HashSet<Application>();
            this.ContractActivities = new HashSet<ContractActivity>();
            this.ContractActivityUsers = new HashSet<ContractActivityUser>();
            // ContractActivityUsers1 is a second, separate set of ContractActivityUser; this class
            // never copies an item from one set into the other.
            this.ContractActivityUsers1 = new HashSet<ContractActivityUser>();
            this.ContractDocs = new HashSet<ContractDoc>();
            this.ContractFields = new HashSet<ContractField>();
            this.ContractFields1 = new HashSet<ContractField>();
            this.ContractGalleries = new HashSet<ContractGallery>();
            this.ContractGalleryImages = new HashSet<ContractGalleryImage>();
            this.ContractTodoRecipients = new HashSet<ContractTodoRecipient>();
            this.ContractTodoRecipients1 = new HashSet<ContractTodoRecipient>();
            this.ContractTodos = new HashSet<ContractTodo>();
            this.ContractTypes = new HashSet<ContractType>();
            this.ContractTypesFieldGroupsMapForClonings = new HashSet<ContractTypesFieldGroupsMapForCloning>();
            this.ContractTypesFieldsToCreateDefaults = new HashSet<ContractTypesFieldsToCreateDefault>();
            this.ContractTypesMapForClonings = new HashSet<ContractTypesMapForCloning>();
            this.ContractTypesObligatoryParents = new HashSet<ContractTypesObligatoryParent>();
            this.ContractTypesUnitsMAPs = new HashSet<ContractTypesUnitsMAP>();
            this.ContractUnits = new HashSet<ContractUnit>();
            this.ContractUpdateDetails = new HashSet<ContractUpdateDetail>();
            this.ContractUsers = new HashSet<ContractUser>();
            this.ContractUsers1 = new HashSet<ContractUser>();
            this.Currencies = new HashSet<Currency>();
            this.CurrencyConversionRates = new HashSet<CurrencyConversionRate>();
            this.DashboardElementDisplayValues = new HashSet<DashboardElementDisplayValue>();
            this.DashboardElements = new HashSet<DashboardElement>();
            this.Dashboards = new HashSet<Dashboard>();
            this.Dashboards1 = new HashSet<Dashboard>();
            this.DoneTodos = new HashSet<DoneTodo>();
            this.DoneTodos1 = new HashSet<DoneTodo>();
            this.EventTypes = new HashSet<EventType>();
            this.EventTypesAutoAlertUsers = new HashSet<EventTypesAutoAlertUser>();
            this.FieldGroups = new HashSet<FieldGroup>();
            this.FieldGroupsContractTypesMAPs = new HashSet<FieldGroupsContractTypesMAP>();
            this.FieldGroupsRolesMAPs = new HashSet<FieldGroupsRolesMAP>();
            this.FieldGroupUniqueIndexes = new HashSet<FieldGroupUniqueIndex>();
            this.FieldListItems = new HashSet<FieldListItem>();
            this.Fields = new HashSet<Field>();
            this.FieldsFieldsToCreates = new HashSet<FieldsFieldsToCreate>();
            this.GroupListFieldsOrders = new HashSet<GroupListFieldsOrder>();
            this.Languages = new HashSet<Language>();
            this.MsgTypes = new HashSet<MsgType>();
            this.MsgTypesContractTypesMAPs = new HashSet<MsgTypesContractTypesMAP>();
            this.MSOfficeTemplates = new HashSet<MSOfficeTemplate>();
            this.MSOfficeTemplates1 = new HashSet<MSOfficeTemplate>();
            this.MSOfficeTemplates2 = new HashSet<MSOfficeTemplate>();
            this.Organizations = new HashSet<Organization>();
            this.ReoprtDists = new HashSet<ReoprtDist>();
            this.ReoprtDistsUnits = new HashSet<ReoprtDistsUnit>();
            this.ReoprtDistsUsers = new HashSet<ReoprtDistsUser>();
            this.ReoprtDistsUsers1 = new HashSet<ReoprtDistsUser>();
            this.ReprotsInfoes = new HashSet<ReprotsInfo>();
            this.Roles = new HashSet<Role>();
            this.SaveSearches = new HashSet<SaveSearch>();
            this.SaveSearches1 = new HashSet<SaveSearch>();
            this.SearchResultsContracts = new HashSet<SearchResultsContract>();
            this.Statuses = new HashSet<Status>();
            this.TemplateContractsFieldGroupsMapForClonings = new HashSet<TemplateContractsFieldGroupsMapForCloning>();
            this.TemplateContractsInfoes = new HashSet<TemplateContractsInfo>();
            this.UnitsAllowCreateContractTypes = new HashSet<UnitsAllowCreateContractType>();
            this.Users1 = new HashSet<User>();
            this.UserUiPrefs = new HashSet<UserUiPref>();
            this.UserUiPrefs1 = new HashSet<UserUiPref>();
        }
    
        /// <summary>
        /// OrganizationIdentifier is a non-nullable Guid, so it always has a value; a new instance
        /// holds the type's default until assigned.
        /// </summary>
        public System.Guid OrganizationIdentifier { get; set; }
        public string AccessIdentifier { get; set; }
        /// <summary>
        /// UnitID is a plain long, and the class has no unit reference to go with it.
        /// </summary>
        public long UnitID { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// UserID is 0 on a new instance, and nothing in this class assigns it.
        /// </summary>
        public long UserID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// UICutlture is a free string; the class does not check its form or link it to the
        /// Language reference.
        /// </summary>
        public string UICutlture { get; set; }
        public string eMail1 { get; set; }
        public string eMail2 { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        /// <summary>
        /// SysAdmin, SuperAdmin and Unrestricted are plain bools that default to false; the class
        /// grants or denies nothing based on them.
        /// </summary>
        public bool SysAdmin { get; set; }
        public bool SuperAdmin { get; set; }
        public bool Unrestricted { get; set; }
        public string ExternalID { get; set; }
        /// <summary>
        /// TS is kept as a raw byte array that this class neither fills nor compares.
        /// </summary>
        public byte[] TS { get; set; }
        /// <summary>
        /// AddContracts and DeleteContracts default to false, so a new user has neither right until
        /// a caller sets it.
        /// </summary>
        public bool AddContracts { get; set; }
        public bool DeleteContracts { get; set; }
        /// <summary>
        /// DefaultRoleID is nullable, and nothing here fills the Role reference from it.
        /// </summary>
        public Nullable<long> DefaultRoleID { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
        /// <summary>
        /// IsRobot has three states. A test such as IsRobot == true is false for both null and
        /// false, so callers must decide how null counts.
        /// </summary>
        public Nullable<bool> IsRobot { get; set; }
    
        /// <summary>
        /// Every navigation property is virtual, so a derived type can override its getter and
        /// setter.
        /// </summary>
        public virtual ICollection<Application> Applications { get; set; }
        /// <summary>
        /// AppSetting and AutoUser are single references that start null, unlike the collections.
        /// </summary>
        public virtual AppSetting AppSetting { get; set; }
        public virtual AutoUser AutoUser { get; set; }
        public virtual ICollection<ContractActivity> ContractActivities { get; set; }
        public virtual ICollection<ContractActivityUser> ContractActivityUsers { get; set; }
        public virtual ICollection<ContractActivityUser> ContractActivityUsers1 { get; set; }
        public virtual ICollection<ContractDoc> ContractDocs { get; set; }
        public virtual ICollection<ContractField> ContractFields { get; set; }
        public virtual ICollection<ContractField> ContractFields1 { get; set; }
        public virtual ICollection<ContractGallery> ContractGalleries { get; set; }
        public virtual ICollection<ContractGalleryImage> ContractGalleryImages { get; set; }
        public virtual ICollection<ContractTodoRecipient> ContractTodoRecipients { get; set; }
        public virtual ICollection<ContractTodoRecipient> ContractTodoRecipients1 { get; set; }
        public virtual ICollection<ContractTodo> ContractTodos { get; set; }
        public virtual ICollection<ContractType> ContractTypes { get; set; }
        public virtual ICollection<ContractTypesFieldGroupsMapForCloning> ContractTypesFieldGroupsMapForClonings { get; set; }
        public virtual ICollection<ContractTypesFieldsToCreateDefault> ContractTypesFieldsToCreateDefaults { get; set; }
        public virtual ICollection<ContractTypesMapForCloning> ContractTypesMapForClonings { get; set; }
        public virtual ICollection<ContractTypesObligatoryParent> ContractTypesObligatoryParents { get; set; }
        public virtual ICollection<ContractTypesUnitsMAP> ContractTypesUnitsMAPs { get; set; }
        public virtual ICollection<ContractUnit> ContractUnits { get; set; }
        public virtual ICollection<ContractUpdateDetail> ContractUpdateDetails { get; set; }
        public virtual ICollection<ContractUser> ContractUsers { get; set; }
        public virtual ICollection<ContractUser> ContractUsers1 { get; set; }
        public virtual ICollection<Currency> Currencies { get; set; }
        public virtual ICollection<CurrencyConversionRate> CurrencyConversionRates { get; set; }
        public virtual ICollection<DashboardElementDisplayValue> DashboardElementDisplayValues { get; set; }
        public virtual ICollection<DashboardElement> DashboardElements { get; set; }
        public virtual ICollection<Dashboard> Dashboards { get; set; }
        public virtual ICollection<Dashboard> Dashboards1 { get; set; }
        public virtual ICollection<DoneTodo> DoneTodos { get; set; }
        public virtual ICollection<DoneTodo> DoneTodos1 { get; set; }
        public virtual ICollection<EventType> EventTypes { get; set; }
        public virtual ICollection<EventTypesAutoAlertUser> EventTypesAutoAlertUsers { get; set; }
        public virtual ICollection<FieldGroup> FieldGroups { get; set; }
        public virtual ICollection<FieldGroupsContractTypesMAP> FieldGroupsContractTypesMAPs { get; set; }
        public virtual ICollection<FieldGroupsRolesMAP> FieldGroupsRolesMAPs { get; set; }
        public virtual ICollection<FieldGroupUniqueIndex> FieldGroupUniqueIndexes { get; set; }
        public virtual ICollection<FieldListItem> FieldListItems { get; set; }
        public virtual ICollection<Field> Fields { get; set; }
        public virtual ICollection<FieldsFieldsToCreate> FieldsFieldsToCreates { get; set; }
        public virtual ICollection<GroupListFieldsOrder> GroupListFieldsOrders { get; set; }
        public virtual ICollection<Language> Languages { get; set; }
        /// <summary>
        /// Language is a single reference beside the Languages collection; the class does not keep
        /// the two in step.
        /// </summary>
        public virtual Language Language { get; set; }
        public virtual ICollection<MsgType> MsgTypes { get; set; }
        public virtual ICollection<MsgTypesContractTypesMAP> MsgTypesContractTypesMAPs { get; set; }
        public virtual ICollection<MSOfficeTemplate> MSOfficeTemplates { get; set; }
        public virtual ICollection<MSOfficeTemplate> MSOfficeTemplates1 { get; set; }
        public virtual ICollection<MSOfficeTemplate> MSOfficeTemplates2 { get; set; }
        public virtual ICollection<Organization> Organizations { get; set; }
        /// <summary>
        /// Organization is one reference while Organizations is a collection of the same type; they
        /// are separate properties, and setting one leaves the other unchanged.
        /// </summary>
        public virtual Organization Organization { get; set; }
        public virtual ICollection<ReoprtDist> ReoprtDists { get; set; }
        public virtual ICollection<ReoprtDistsUnit> ReoprtDistsUnits { get; set; }
        public virtual ICollection<ReoprtDistsUser> ReoprtDistsUsers { get; set; }
        public virtual ICollection<ReoprtDistsUser> ReoprtDistsUsers1 { get; set; }
        public virtual ICollection<ReprotsInfo> ReprotsInfoes { get; set; }
        public virtual ICollection<Role> Roles { get; set; }
        /// <summary>
        /// Role stays null on a new instance even when DefaultRoleID has a value, since nothing
        /// here sets one from the other.
        /// </summary>
        public virtual Role Role { get; set; }
        public virtual ICollection<SaveSearch> SaveSearches { get; set; }
        public virtual ICollection<SaveSearch> SaveSearches1 { get; set; }
        public virtual ICollection<SearchResultsContract> SearchResultsContracts { get; set; }
        public virtual ICollection<Status> Statuses { get; set; }
        public virtual ICollection<TemplateContractsFieldGroupsMapForCloning> TemplateContractsFieldGroupsMapForClonings { get; set; }
        public virtual ICollection<TemplateContractsInfo> TemplateContractsInfoes { get; set; }
        public virtual ICollection<UnitsAllowCreateContractType> UnitsAllowCreateContractTypes { get; set; }
        /// <summary>
        /// Users1 and User1 link User to User: a set of other users and one related user, empty and
        /// null on a new instance.
        /// </summary>
        public virtual ICollection<User> Users1 { get; set; }
        public virtual User User1 { get; set; }
        /// <summary>
        /// UserUiPrefs and UserUiPrefs1 are two sets of UserUiPref, which itself carries two User
        /// references, User and User1. Neither class says which set goes with which reference.
        /// </summary>
        public virtual ICollection<UserUiPref> UserUiPrefs { get; set; }
        public virtual ICollection<UserUiPref> UserUiPrefs1 { get; set; }
    }
}
