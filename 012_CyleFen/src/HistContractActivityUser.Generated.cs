/*
 * Holds one HistContractActivityUser row, which pairs a user with an activity, plus the row key,
 * the deleted and new flags and the update stamps. The overrides expose these columns under the
 * names HistContractEntityBase declares, and each one reads and writes a column directly.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.Spatial;
using BelneVio;
namespace CyleFen
{
    public class HistContractActivityUser : HistContractEntityBase
    {
        public long PK { get; set; }
        public bool Deleted { get; set; }
        public bool New { get; set; }
        public long ActivityID { get; set; }
        public long UserID { get; set; }
        public DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        /// <summary>
        /// The getter converts UpdateUserID to int before it returns a long, so the value comes
        /// back unchanged only when it lies within Int32 range.
        /// </summary>
        public override long UpdatingUserID {
            get { return (int)UpdateUserID; }
            set { UpdateUserID = value; }
        }
        public override DateTime UpdatingDate {
            get { return UpdateDate; }
            set { UpdateDate = value; }
        }
        public override bool DeletedEntry {
            get { return Deleted; }
            set { Deleted = value; }
        }
        public override bool NewEntry {
            get { return New; }
            set { New = value; }
        }
        /// <summary>
        /// Here the parent is ActivityID rather than a contract.
        /// </summary>
        public override long ParentIdentifier {
            get { return ActivityID; }
            set { ActivityID = value; }
        }
        public override long EntityIdentifier {
            get { return UserID; }
            // The setter passes the value through an int conversion, so UserID keeps it unchanged
            // only within Int32 range.
            set { UserID = (int)value; }
        }
    }
}
