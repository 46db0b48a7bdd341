/*
 * Records the user and time of an update to a contract, scoped to an organization.
 */
namespace CyleFen
{
    using System;
    
    public class ContractUpdateDetail
    {
        public long ContractID { get; set; }
        public long UpdateUserID { get; set; }
        public System.DateTime UpdateDate { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
    
        public virtual Contract Contract { get; set; }
        public virtual User User { get; set; }
    }
}
