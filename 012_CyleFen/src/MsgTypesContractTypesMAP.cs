/*
 * A link row pairing a message type with a contract type, keyed by both IDs together. Its User is
 * the last updater, optional because UpdateUserID is nullable, and TS is a plain binary column.
 */
namespace CyleFen
{
    using System;

    public class MsgTypesContractTypesMAP
    {
        public long MsgTypeID { get; set; }
        public long ContractTypeID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public byte[] TS { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }

        public virtual ContractType ContractType { get; set; }
        public virtual MsgType MsgType { get; set; }
        public virtual User User { get; set; }
    }
}
