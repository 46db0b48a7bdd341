/*
 * Holds one HistContractField row, which records a field value and remarks for a contract within a
 * field group, with an external key and the update stamps. The overrides map the base-declared
 * members onto these columns, so the identity seen through HistContractEntityBase is the pair
 * ContractID and FieldID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.Spatial;
using BelneVio;
namespace CyleFen
{
    public class HistContractField : HistContractEntityBase
    {
        public long PK { get; set; }
        public bool Deleted { get; set; }
        public bool New { get; set; }
        /// <summary>
        /// No override exposes ContractFieldGroupFieldID or FieldGroupID. Two rows for one contract
        /// whose FieldID is the same but whose groups differ show the same ParentIdentifier and
        /// EntityIdentifier.
        /// </summary>
        public long ContractFieldGroupFieldID { get; set; }
        public long ContractID { get; set; }
        public long FieldGroupID { get; set; }
        public long FieldID { get; set; }
        public string FieldValue { get; set; }
        public string Remarks { get; set; }
        public string ExternalID { get; set; }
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
            get { return FieldID; }
            // The int conversion on write means FieldID keeps the value unchanged only within
            // Int32 range.
            set { FieldID = (int)value; }
        }
    }
}
