/*
 * Holds one HistContractApplication row, which links an application to a contract, plus the row
 * key, the deleted and new flags and the update stamps. Each override maps a member declared by
 * HistContractEntityBase onto one of these columns, so reading or writing through the base type
 * touches the same stored values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.Spatial;
using BelneVio;
namespace CyleFen
{
    public class HistContractApplication : HistContractEntityBase
    {
        public long PK { get; set; }
        public bool Deleted { get; set; }
        public bool New { get; set; }
        /// <summary>
        /// ContractAppID is used by no override, so base-typed code tells rows apart only by
        /// ContractID and ApplicationID.
        /// </summary>
        public long ContractAppID { get; set; }
        public long ApplicationID { get; set; }
        public long ContractID { get; set; }
        public DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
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
            get { return ApplicationID; }
            // The value goes through an int conversion before it is stored in the long
            // ApplicationID, so only values within Int32 range arrive unchanged.
            set { ApplicationID = (int)value; }
        }
    }
}
