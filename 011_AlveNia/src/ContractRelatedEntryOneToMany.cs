/*
 * Implements the add, update and delete cycle for entries that belong to one parent, then hands
 * field copying to the subclass.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValriBex;
using CyleFen;

namespace AlveNia
{
    public abstract class ContractRelatedEntryOneToMany<T> : ContractRelatedEntryBase<T>
        where T : CyleFen.EFContractRelatedEntry
    {
        #region Constructors
        /// <summary>
        /// EntryIdentifier must have a value. The user name is looked up from the ID the base
        /// constructor just read.
        /// </summary>
        internal ContractRelatedEntryOneToMany(CyleFen.EFContractRelatedEntryWithUpdate efEntry, object contextOrConnectionString = null)
            : base(efEntry)
        {

            this.EntryId = efEntry.EntryIdentifier.Value;
            this.UpdateUserName = Utilities.GetUserNameByUserID(this.UpdateUserID, contextOrConnectionString);

        }

        public ContractRelatedEntryOneToMany()
        {
        }
        #endregion

        protected abstract override Exception UpdateEntityInherited(ref T entity, long ParentID);

        /// <summary>
        /// The flags choose the path. New alone creates and attaches an entity; neither flag finds
        /// the existing one; Deleted removes any entity found and returns null. New and Deleted
        /// together create nothing and return null.
        /// </summary>
        internal override Exception UpdateEntity(ref CyleFen.TopContractsV01Entities Context, ICollection<T> List, System.Data.Entity.DbSet<T> ContextEntities, long ParentID, System.Guid OrganizationIdentifier)
        {

            T efEntry = default(T);
            if (this.New && !this.Deleted)
            {
                efEntry = Activator.CreateInstance<T>();
                efEntry.EntryIdentifier = this.EntryId;
                efEntry.ParentIdentifier = ParentID;
                efEntry.TheOrganizationIdentifier = OrganizationIdentifier;
                List.Add(efEntry);

            }
            if (!this.New)
            {
                // efEntry stays null when no entry carries this EntryId, and it is passed on as
                // null.
                efEntry = List.SingleOrDefault(ca => ca.EntryIdentifier == this.EntryId);
            }
            if (this.Deleted)
            {
                if (efEntry != null)
                {
                    ContextEntities.Remove(efEntry);
                }
                return null;
            }

            return UpdateEntityInherited(ref efEntry, ParentID);
        }
    }
}
