/*
 * Links one user to one contract activity through ActivityID and UserID and carries its own update
 * stamp; it has no base class, adds no behavior beyond its columns, and holds two User references.
 */
namespace CyleFen
{
    using System;
    using System.Data.Entity;
    

    

    public class ContractActivityUser
    {
        public long ActivityID { get; set; }
        public long UserID { get; set; }
        public System.DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public byte[] TS { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
    
        public virtual ContractActivity ContractActivity { get; set; }
        public virtual User User { get; set; }
        public virtual User User1 { get; set; }
    }
}
