/*
 * Attaches one user to an automatic event alert.
 */
namespace CyleFen
{
    using System;
    
    public class EventTypesAutoAlertUser
    {
        public System.Guid OrganizationIdentifier { get; set; }
        public long EventTypesAutoAlertUsersID { get; set; }
        public long EventTypesAutoAlertsID { get; set; }
        public long UserID { get; set; }
        /// <summary>
        /// A flag stored next to a fixed UserID, so each row carries both values.
        /// </summary>
        public bool UseLoggedinUserID { get; set; }
    
        public virtual EventTypesAutoAlert EventTypesAutoAlert { get; set; }
        public virtual User User { get; set; }
    }
}
