/*
 * Holds one HistContractDoc row: the document and contract keys, the document's name, description,
 * type and text, its file name and directory, an external key, and the update stamps. The
 * overrides expose the stamps, flags and the two keys under the names HistContractEntityBase
 * declares, and none of them keeps state apart from these columns. The file and text columns are
 * not reached through any override.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.Spatial;
using BelneVio;
namespace CyleFen
{
    public class HistContractDoc : HistContractEntityBase
    {
        public long PK { get; set; }
        public bool Deleted { get; set; }
        public bool New { get; set; }
        public long DocumentID { get; set; }
        public long ContractID { get; set; }
        public string DocName { get; set; }
        public string DocDescription { get; set; }
        public string FileType { get; set; }
        public string DocText { get; set; }
        public string FileName { get; set; }
        public string FileDirectory { get; set; }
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
        /// Parent is the contract, so ParentIdentifier and ContractID always hold the same value.
        /// </summary>
        public override long ParentIdentifier {
            get { return ContractID; }
            set { ContractID = value; }
        }
        public override long EntityIdentifier {
            get { return DocumentID; }
            // Writes pass through an int conversion, so DocumentID keeps a value unchanged only if
            // it lies within Int32 range, while reads return the whole long.
            set { DocumentID = (int)value; }
        }
    }
}
