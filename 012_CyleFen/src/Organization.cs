/*
 * Organization unit row keyed by UnitID, with a parent unit, level, display order, flags and
 * colours, and collections of contracts, users, events and other unit-linked rows. It derives from
 * SysTableEntryExtension<OrganizationLNG>, overriding EntryIdentifier to map onto UnitID, and
 * keeps per-CultureId OrganizationLNG rows in OrganizationLNGs. The constructor fills every
 * collection with an empty HashSet so a unit can be built up before saving.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    

    


    public class Organization : SysTableEntryExtension<OrganizationLNG>
    {
        /// <summary>
        /// Here EntryIdentifier is a non-nullable long, unlike the long? of EFContractRelatedEntry,
        /// so it reads and writes UnitID with no unwrapping and cannot throw on null.
        /// </summary>
        public override long EntryIdentifier
        {
            get { return UnitID; }
            set { UnitID = value; }
        }

        public Organization()
        {
            AutoEvents = new HashSet<AutoEvent>();
            AutoUsers = new HashSet<AutoUser>();
            Contracts = new HashSet<Contract>();
            ContractTypesUnitsMAPs = new HashSet<ContractTypesUnitsMAP>();
            ContractUnits = new HashSet<ContractUnit>();
            EventTypesAutoAlerts = new HashSet<EventTypesAutoAlert>();
            EventTypesAutoAlertUnits = new HashSet<EventTypesAutoAlertUnit>();
            Organization1 = new HashSet<Organization>();
            OrganizationLNGs = new HashSet<OrganizationLNG>();
            ReoprtDistsUnits = new HashSet<ReoprtDistsUnit>();
            UnitsAllowCreateContractTypes = new HashSet<UnitsAllowCreateContractType>();
            Users = new HashSet<User>();
        }
    
        public long UnitID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        /// <summary>
        /// UnitLevel is a byte, so it holds 0 to 255; assigning an int above that needs a cast that
        /// wraps under unchecked arithmetic, 256 becoming 0.
        /// </summary>
        public byte UnitLevel { get; set; }
        public Nullable<long> ParentUnitID { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public bool Inactive { get; set; }
        public bool Locked { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public Nullable<bool> Selectable { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
        public string ImageName { get; set; }
        public Nullable<int> ForeColor { get; set; }
        public Nullable<int> BackColor { get; set; }
    
        public virtual AppSetting AppSetting { get; set; }
        public virtual ICollection<AutoEvent> AutoEvents { get; set; }
        public virtual ICollection<AutoUser> AutoUsers { get; set; }
        public virtual ICollection<Contract> Contracts { get; set; }
        /// <summary>
        /// ContractTodoUnit, like AppSetting, User and Organization2, is a single reference and
        /// stays null after construction.
        /// </summary>
        public virtual ContractTodoUnit ContractTodoUnit { get; set; }
        public virtual ICollection<ContractTypesUnitsMAP> ContractTypesUnitsMAPs { get; set; }
        public virtual ICollection<ContractUnit> ContractUnits { get; set; }
        public virtual ICollection<EventTypesAutoAlert> EventTypesAutoAlerts { get; set; }
        public virtual ICollection<EventTypesAutoAlertUnit> EventTypesAutoAlertUnits { get; set; }
        /// <summary>
        /// Organization1 and Organization2 have Organization as their type, so one unit can hold a
        /// single Organization reference and a collection of others.
        /// </summary>
        public virtual ICollection<Organization> Organization1 { get; set; }
        public virtual Organization Organization2 { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<OrganizationLNG> OrganizationLNGs { get; set; }
        public virtual ICollection<ReoprtDistsUnit> ReoprtDistsUnits { get; set; }
        public virtual ICollection<UnitsAllowCreateContractType> UnitsAllowCreateContractTypes { get; set; }
        public virtual ICollection<User> Users { get; set; }
    }
}
