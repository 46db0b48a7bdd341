/*
 * An entity row for a saved report, keyed by the Guid ReportID, with its type code, name,
 * serialized Data and flags. The owner is optional because UserId is nullable, while UpdateDate is
 * not nullable, so every row carries one.
 */
namespace CyleFen
{
    using System;

    /// <summary>
    /// A saved report definition; User is its owner (UserId).
    /// </summary>
    public class ReprotsInfo
    {
        public System.Guid ReportID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<long> UserId { get; set; }
        public byte Type { get; set; }
        public string Name { get; set; }
        public string Data { get; set; }
        public System.DateTime UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
        public Nullable<bool> Shared { get; set; }
        public Nullable<bool> Locked { get; set; }
        public Nullable<bool> ExternalReport { get; set; }

        public virtual AppSetting AppSetting { get; set; }
        public virtual User User { get; set; }
    }
}
