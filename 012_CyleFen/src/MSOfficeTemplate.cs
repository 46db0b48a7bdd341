/*
 * An entity row for a stored Office template, with its type codes, culture, sharing flag and file
 * path, and the set of contract types linked to it. UserID, CreatedBy and UpdatedBy are
 * non-nullable, so Fk in the mapping makes all three user relations required.
 */
namespace CyleFen
{
    using System.Collections.Generic;

    /// <summary>
    /// A stored Word or Excel template; User is the owner (UserID), User1 the creator (CreatedBy)
    /// and User2 the last updater (UpdatedBy).
    /// </summary>
    public class MSOfficeTemplate
    {
        public MSOfficeTemplate()
        {
            // The link set starts empty, so contract types can be added to a new template before
            // it is saved, with no null check.
            this.MSOfficeTemplateContractTypes = new HashSet<MSOfficeTemplateContractType>();
        }

        public int ID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int MSOfficeTemplateType { get; set; }
        public int MSOfficeFileType { get; set; }
        public string CultureID { get; set; }
        public bool IsShared { get; set; }
        public long UserID { get; set; }
        public string FilePath { get; set; }
        public string ExternalID { get; set; }
        public bool IsMappedToAll { get; set; }
        public System.DateTime Created { get; set; }
        public long CreatedBy { get; set; }
        public System.DateTime Updated { get; set; }
        public long UpdatedBy { get; set; }
        public byte[] TS { get; set; }

        public virtual User User { get; set; }
        public virtual User User1 { get; set; }
        public virtual User User2 { get; set; }
        public virtual ICollection<MSOfficeTemplateContractType> MSOfficeTemplateContractTypes { get; set; }
    }
}
