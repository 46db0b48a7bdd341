/*
 * Holds one HistContractActivity row: its own key PK, the ActivityID and ContractID it refers to,
 * the activity text, optional type, timing and direction values, and the update stamps. The
 * override members give these columns the names HistContractEntityBase declares, so code that
 * holds the base type reads and writes the same properties seen here. None of the overrides keeps
 * its own state, so setting one changes its column at once.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.Spatial;
using BelneVio;
namespace CyleFen
{
    public class HistContractActivity : HistContractEntityBase
    {
        /// <summary>
        /// PK is the row's own key and no override uses it, so base-typed code identifies the row
        /// only through ContractID and ActivityID.
        /// </summary>
        public long PK { get; set; }
        public bool Deleted { get; set; }
        public bool New { get; set; }
        public long ActivityID { get; set; }
        public long ContractID { get; set; }
        public string ActivityName { get; set; }
        public string ActivityDescription { get; set; }
        public long? ActivityTypeID { get; set; }
        public long? EventTypeID { get; set; }
        public DateTime? ActivityStart { get; set; }
        public DateTime? ActivityEnd { get; set; }
        public bool? Outbound { get; set; }
        public DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public string ExternalID { get; set; }
        public override long UpdatingUserID {
            get { return UpdateUserID; }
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
        /// ParentIdentifier and ContractID are one value, so assigning either one changes both.
        /// </summary>
        public override long ParentIdentifier {
            get { return ContractID; }
            set { ContractID = value; }
        }
        /// <summary>
        /// EntityIdentifier is ActivityID, and unlike the int-converting setters in other classes
        /// this one stores the full long.
        /// </summary>
        public override long EntityIdentifier {
            get { return ActivityID; }
            set { ActivityID = value; }
        }
    }
}
