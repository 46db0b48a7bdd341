/*
 * Attaches one unit to an automatic event alert.
 */
namespace CyleFen
{
    using System;
    
    public class EventTypesAutoAlertUnit
    {
        public System.Guid OrganizationIdentifier { get; set; }
        public long EventTypesAutoAlertUnitsID { get; set; }
        public long EventTypesAutoAlertsID { get; set; }
        public long UnitID { get; set; }
        /// <summary>
        /// A flag stored next to a fixed UnitID, so each row carries both values.
        /// </summary>
        public bool UseOwnerUnitIDOfContract { get; set; }
    
        public virtual EventTypesAutoAlert EventTypesAutoAlert { get; set; }
        public virtual Organization Organization { get; set; }
    }
}
