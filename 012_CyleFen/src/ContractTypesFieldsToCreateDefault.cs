/*
 * Lists the fields to create by default for a contract type, each with an editable flag and an
 * optional column number, plus audit details.
 */
namespace CyleFen
{
    using System;
    
    public class ContractTypesFieldsToCreateDefault
    {
        public long PK_FieldsToCreate { get; set; }
        public long ContractTypeID { get; set; }
        public long FieldID { get; set; }
        public bool Editable { get; set; }
        /// <summary>
        /// Nullable, so a row may leave the column unset.
        /// </summary>
        public Nullable<int> ColumnNumber { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual ContractType ContractType { get; set; }
        public virtual Field Field { get; set; }
        public virtual User User { get; set; }
    }
}
