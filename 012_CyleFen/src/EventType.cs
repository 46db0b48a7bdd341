/*
 * Holds one event type record: its scalar values, a byte array TS, and references to related
 * records. The constructor starts each of the seven collections as an empty HashSet, so callers
 * can add to them without checking for null. EntryIdentifier exposes EventTypeID through the base
 * class's generic identifier.
 */
using System;
using System.Collections.Generic;

namespace CyleFen
{
    public class EventType :SysTableEntryExtension<EventTypesLNG>
    {
        /// <summary>
        /// Both accessors go straight to EventTypeID, so setting either property changes the value
        /// read from the other.
        /// </summary>
        public override long EntryIdentifier
        {
            get { return EventTypeID; }
            set {  EventTypeID= value; }
        }
        public EventType()
        {
            this.AutoEvents = new HashSet<AutoEvent>();
            this.ContractActivities = new HashSet<ContractActivity>();
            this.ContractTypes = new HashSet<ContractType>();
            this.EventTypesAutoAlerts = new HashSet<EventTypesAutoAlert>();
            this.EventTypesLNGs = new HashSet<EventTypesLNG>();
            this.Fields = new HashSet<Field>();
            this.TemplateContractsInfoes = new HashSet<TemplateContractsInfo>();
        }
        public long EventTypeID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        /// <summary>
        /// DisplayOrder and the other Nullable properties here can hold null, so readers must check
        /// HasValue before using Value.
        /// </summary>
        public Nullable<int> DisplayOrder { get; set; }
        public bool Inactive { get; set; }
        public bool Locked { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public Nullable<bool> Selectable { get; set; }
        public Nullable<bool> CanRoll { get; set; }
        public Nullable<long> ParentEventTypeID { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
        public string ImageName { get; set; }
        public Nullable<int> ForeColor { get; set; }
        public Nullable<int> BackColor { get; set; }
    
        /// <summary>
        /// AppSetting and User are single references that the constructor does not create, so they
        /// are null on a new instance until assigned.
        /// </summary>
        public virtual AppSetting AppSetting { get; set; }
        public virtual ICollection<AutoEvent> AutoEvents { get; set; }
        public virtual ICollection<ContractActivity> ContractActivities { get; set; }
        public virtual ICollection<ContractType> ContractTypes { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<EventTypesAutoAlert> EventTypesAutoAlerts { get; set; }
        public virtual ICollection<EventTypesLNG> EventTypesLNGs { get; set; }
        public virtual ICollection<Field> Fields { get; set; }
        public virtual ICollection<TemplateContractsInfo> TemplateContractsInfoes { get; set; }
    }
}
