/*
 * Defines an automatic alert for an event type. It can be narrowed by contract type, unit, status
 * and message type, and it sets how far ahead the alert fires in days, weeks, months or years. The
 * units and users it notifies are held in two owned collections.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    
    public class EventTypesAutoAlert
    {
        public EventTypesAutoAlert()
        {
            // Both collections start empty so units and users can be added right after
            // construction.
            this.EventTypesAutoAlertUnits = new HashSet<EventTypesAutoAlertUnit>();
            this.EventTypesAutoAlertUsers = new HashSet<EventTypesAutoAlertUser>();
        }
    
        public System.Guid OrganizationIdentifier { get; set; }
        public long EventTypesAutoAlertsID { get; set; }
        public long EventTypeID { get; set; }
        /// <summary>
        /// Each filter is nullable, so an alert row may leave any of them unset.
        /// </summary>
        public Nullable<long> ContractTypeID { get; set; }
        public Nullable<long> UnitID { get; set; }
        public Nullable<long> StatusID { get; set; }
        public Nullable<long> MsgTypeID { get; set; }
        /// <summary>
        /// Four separate nullable lead times. A row may fill one, several or none, and this type
        /// does not combine them.
        /// </summary>
        public Nullable<int> DaysBefore { get; set; }
        public Nullable<int> WeeksBefore { get; set; }
        public Nullable<int> MonthsBefore { get; set; }
        public Nullable<int> YearsBefore { get; set; }
    
        public virtual ContractType ContractType { get; set; }
        public virtual EventType EventType { get; set; }
        public virtual MsgType MsgType { get; set; }
        public virtual Organization Organization { get; set; }
        public virtual Status Status { get; set; }
        public virtual ICollection<EventTypesAutoAlertUnit> EventTypesAutoAlertUnits { get; set; }
        public virtual ICollection<EventTypesAutoAlertUser> EventTypesAutoAlertUsers { get; set; }
    }
}
