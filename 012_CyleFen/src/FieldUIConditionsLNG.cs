/*
 * Holds the short, long and plural descriptions of a field UI condition in one culture.
 */
namespace CyleFen
{
    using System;
    
    public class FieldUIConditionsLNG
    {
        public System.Guid OrganizationIdentifier { get; set; }
        public string CultureId { get; set; }
        public long PK_FieldUICondition { get; set; }
        public string DescShort { get; set; }
        public string DescLong { get; set; }
        public byte[] TS { get; set; }
        public string NameInPlural { get; set; }
    
        public virtual FieldUICondition FieldUICondition { get; set; }
        public virtual Language Language { get; set; }
    }
}
