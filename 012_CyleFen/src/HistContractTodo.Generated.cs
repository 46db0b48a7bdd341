using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.Spatial;
using BelneVio;
namespace CyleFen
{
    public class HistContractTodo : HistContractEntityBase
    {
        public long PK { get; set; }
        public bool Deleted { get; set; }
        public bool New { get; set; }
        public long TodoID { get; set; }
        public long ContractID { get; set; }
        public long? ActivityID { get; set; }
        public long? TodoTypeID { get; set; }
        public Guid? CustomAlertGUID { get; set; }
        public long? MsgTypeID { get; set; }
        /// <summary>
        /// Date and time are kept as two separate nullable values, and any one of them may be null
        /// without the other.
        /// </summary>
        public DateTime? TodoDate { get; set; }
        public DateTime? TodoTime { get; set; }
        public bool? Done { get; set; }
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
        public override long ParentIdentifier {
            get { return ContractID; }
            set { ContractID = value; }
        }
        public override long EntityIdentifier {
            get { return TodoID; }
            set { TodoID = value; }
        }
    }
}
