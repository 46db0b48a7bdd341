/*
 * Extends EFContractRelatedEntry with abstract update-user and update-date members every concrete
 * entry must supply.
 */
namespace CyleFen
{
    using System;
    

    public abstract class EFContractRelatedEntryWithUpdate : EFContractRelatedEntry
    {
        public abstract long UpdatingUserID { get; set; }
        public abstract DateTime UpdatingDate { get; set; }
    }
}
