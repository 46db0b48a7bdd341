/*
 * Abstract base letting callers read and set any entry's identifier, parent and organization
 * uniformly.
 */
namespace CyleFen
{
    using System;
    

    public abstract class EFContractRelatedEntry
    {
        public abstract long? EntryIdentifier { get; set; }
        public abstract long ParentIdentifier { get; set; }
        public abstract Guid TheOrganizationIdentifier { get; set; }
    }
}
