/*
 * Describes a dashboard tied to a contract type and optionally to one user. It holds naming,
 * ordering, state and color settings, and owns the elements shown on it through DashboardElements.
 */
namespace CyleFen
{
    using System;
    using System.Collections.Generic;
    
    public class Dashboard
    {
        public Dashboard()
        {
            // Starts with an empty element set so elements can be added right after construction.
            this.DashboardElements = new HashSet<DashboardElement>();
        }
    
        public long DashBoardId { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        /// <summary>
        /// Nullable, so a dashboard can exist without being tied to a user.
        /// </summary>
        public Nullable<long> UserId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public bool Inactive { get; set; }
        public bool Locked { get; set; }
        public string ExternalID { get; set; }
        public System.DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public byte[] TS { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public string ImageName { get; set; }
        public Nullable<int> ForeColor { get; set; }
        public Nullable<int> BackColor { get; set; }
        public long ContractTypeID { get; set; }
    
        public virtual AppSetting AppSetting { get; set; }
        public virtual ContractType ContractType { get; set; }
        public virtual ICollection<DashboardElement> DashboardElements { get; set; }
        public virtual User User { get; set; }
        /// <summary>
        /// User and User1 are two separate navigations to User.
        /// </summary>
        public virtual User User1 { get; set; }
    }
}
