/*
 * Stores one history row of a contract's main details: identifiers, name, description, parent,
 * type, status, payment and guarantee details, and who changed them and when. The Deleted and New
 * flags mark the kind of change the row records.
 */
namespace CyleFen
{
    using System;

    public class HistContract
    {
        /// <summary>
        /// PK is separate from ContractID, so one contract can have many history rows.
        /// </summary>
        public long PK { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        /// <summary>
        /// Two independent flags; this type does not stop both from being set on one row.
        /// </summary>
        public bool Deleted { get; set; }
        public bool New { get; set; }
        public long ContractID { get; set; }
        public string Identifier1 { get; set; }
        public string Identifier2 { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Nullable<long> ParentContractID { get; set; }
        public Nullable<long> ContractTypeID { get; set; }
        public Nullable<long> StatusID { get; set; }
        public string Lawyer { get; set; }
        public string CompensationDescription { get; set; }
        public Nullable<long> PaymentTypeID { get; set; }
        public string PaymentDescription { get; set; }
        public Nullable<long> DisplayCurrencyID { get; set; }
        public Nullable<long> PaymentConditionID { get; set; }
        public string GuaranteeDescription { get; set; }
        public string ExternalID { get; set; }
        public long UpdateUserID { get; set; }
        public System.DateTime UpdateDate { get; set; }
    }
}
