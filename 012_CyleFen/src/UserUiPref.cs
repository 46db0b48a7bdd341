/*
 * Stores one named user interface preference: a numeric Type, a Name, string Data, a Locked flag
 * and update stamps, linked to up to two users.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CyleFen
{
    public class UserUiPref
    {
        public long ID { get; set; }
        /// <summary>
        /// UserId is nullable, so a preference need not belong to any user.
        /// </summary>
        public Nullable<long> UserId { get; set; }
        public int Type { get; set; }
        public string Name { get; set; }
        public string Data { get; set; }
        /// <summary>
        /// Unlike the other stamps in these classes, UpdateDate is not nullable, so an unset value
        /// reads as DateTime.MinValue rather than null.
        /// </summary>
        public System.DateTime UpdateDate { get; set; }
        public bool Locked { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual User User { get; set; }
        public virtual User User1 { get; set; }
    }
}
