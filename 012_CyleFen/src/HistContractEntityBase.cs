/*
 * Declares the members a contract history entity must supply: the updating user and date, the
 * deleted and new flags, and the ids of the parent and of the entity itself. Each member is
 * abstract, so every subclass maps them onto its own properties.
 */
using System;

namespace CyleFen
{
    /// <summary>
    /// Represents an entity of the HistContract table.
    /// </summary>
    public abstract class HistContractEntityBase
    {
        public abstract long UpdatingUserID { get; set; }
        public abstract DateTime UpdatingDate { get; set; }
        public abstract bool DeletedEntry { get; set; }
        public abstract bool NewEntry { get; set; }
        public abstract long ParentIdentifier { get; set; }
        /// <summary>
        /// Non-nullable long, unlike the long? EntryIdentifier used by the contract-related
        /// entries.
        /// </summary>
        public abstract long EntityIdentifier { get; set; }
    }
}
