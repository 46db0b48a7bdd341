/*
 * Holds the short description, long description and plural name of one unit for one CultureId,
 * with UnitID, OrganizationIdentifier and Language and Organization references.
 */
namespace CyleFen
{
    using System;
    using System.Data.Entity;

    
    
    public class OrganizationLNG: LngEntryExtension
    {
        public string CultureId { get; set; }
        public long UnitID { get; set; }
        public string DescShort { get; set; }
        public string DescLong { get; set; }
        public byte[] TS { get; set; }
        public string NameInPlural { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
    
        public virtual Language Language { get; set; }
        public virtual Organization Organization { get; set; }
    }
}
