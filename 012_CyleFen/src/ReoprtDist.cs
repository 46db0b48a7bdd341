/*
 * An entity row for one distribution: the report it sends, by ReportID, a bare Guid with no
 * navigation here, and the unit and user rows that receive it. The constructor starts both
 * recipient sets empty so recipients can be added before the first save. User is the last updater.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Distribution of a saved report to units and users.
    /// </summary>
    public class ReoprtDist
    {
        public ReoprtDist()
        {
            this.ReoprtDistsUnits = new HashSet<ReoprtDistsUnit>();
            this.ReoprtDistsUsers = new HashSet<ReoprtDistsUser>();
        }

        public long ReportDistID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public System.Guid ReportID { get; set; }
        public byte[] TS { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }

        public virtual User User { get; set; }
        public virtual ICollection<ReoprtDistsUnit> ReoprtDistsUnits { get; set; }
        public virtual ICollection<ReoprtDistsUser> ReoprtDistsUsers { get; set; }
    }
}
