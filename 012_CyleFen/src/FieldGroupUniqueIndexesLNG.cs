/*
 * Holds the short, long and plural descriptions of a unique index in one culture.
 */
namespace CyleFen
{
    using System;
    
    public class FieldGroupUniqueIndexesLNG
    {
        public System.Guid OrganizationIdentifier { get; set; }
        /// <summary>
        /// A string culture id, which joins to Language together with the index id.
        /// </summary>
        public string CultureId { get; set; }
        public long FieldGroupUniqueIndexID { get; set; }
        public string DescShort { get; set; }
        public string DescLong { get; set; }
        public byte[] TS { get; set; }
        public string NameInPlural { get; set; }
    
        public virtual FieldGroupUniqueIndex FieldGroupUniqueIndex { get; set; }
        public virtual Language Language { get; set; }
    }
}
