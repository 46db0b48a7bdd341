/*
 * One receiving unit of a distribution, keyed by the distribution and the unit together.
 * Organization is the unit reached through UnitID, and User is the last updater.
 */
namespace CyleFen
{
    using System;

    public class ReoprtDistsUnit
    {
        public long ReportDistID { get; set; }
        public long UnitID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }

        public virtual ReoprtDist ReoprtDist { get; set; }
        public virtual Organization Organization { get; set; }
        public virtual User User { get; set; }
    }
}
