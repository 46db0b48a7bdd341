namespace CyleFen
{
    using System;

    /// <summary>
    /// User is the recipient (UserID), User1 the last updater (UpdateUserID).
    /// </summary>
    public class ReoprtDistsUser
    {
        public long ReportDistID { get; set; }
        public long UserID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }

        public virtual ReoprtDist ReoprtDist { get; set; }
        public virtual User User { get; set; }
        public virtual User User1 { get; set; }
    }
}
