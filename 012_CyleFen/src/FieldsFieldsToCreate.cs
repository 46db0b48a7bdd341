/*
 * Lists fields to create for a creator field, each with an editable flag and an optional column
 * number, plus audit details.
 */
namespace CyleFen
{
    using System;
    
    public class FieldsFieldsToCreate
    {
        public long PK_FieldsFieldsToCreate { get; set; }
        /// <summary>
        /// FieldIDCreator and FieldID both point to fields; Field and Field1 are the two
        /// navigations for them.
        /// </summary>
        public long FieldIDCreator { get; set; }
        public long FieldID { get; set; }
        public bool Editable { get; set; }
        public Nullable<int> ColumnNumber { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual Field Field { get; set; }
        public virtual Field Field1 { get; set; }
        public virtual User User { get; set; }
    }
}
