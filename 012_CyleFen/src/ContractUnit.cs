/*
 * Assigns a unit to a contract and records who last changed the assignment and when.
 */
namespace CyleFen
{
    using System;
    
    public class ContractUnit
    {
        public System.Guid OrganizationIdentifier { get; set; }
        public long ContractID { get; set; }
        public long UnitID { get; set; }
        public System.DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        public byte[] TS { get; set; }
        /// <summary>
        /// Nullable bool, so ownership can be true, false or left unset.
        /// </summary>
        public Nullable<bool> IsOwner { get; set; }
    
        public virtual Contract Contract { get; set; }
        public virtual Organization Organization { get; set; }
        public virtual User User { get; set; }
    }
}
