/*
 * Base for wrappers of contract-related entities. It holds the New, Deleted and EntryId flags that
 * drive updates, plus audit data read only from entities that carry update info.
 */
using System;
using System.Xml.Serialization;
using System.Data.Entity;
using System.Collections.Generic;

using ValriBex;
using CyleFen;

namespace AlveNia
{
    public abstract class ContractRelatedEntryBase<T> where T: CyleFen.EFContractRelatedEntry

    {
        #region Main Properties
        public bool Deleted{set;get;}
        public bool New{set;get;}
        public long EntryId{set;get;}
        #endregion Main Properties
        #region Audit info

        [XmlIgnore()]
        public DateTime UpdateDate {set;get;}

        /// <summary>
        /// Set only by the protected constructor, so it stays 0 for wrappers made with the public
        /// constructor.
        /// </summary>
        [XmlIgnore()]
        public long UpdateUserID {private set;get;}

        [XmlIgnore()]
        public string UpdateUserName{set;get;}
        #endregion Audit info

        public ContractRelatedEntryBase()
        {}

        protected ContractRelatedEntryBase(CyleFen.EFContractRelatedEntry efEntry)
        {

            if (efEntry is CyleFen.EFContractRelatedEntryWithUpdate)
            {
                this.UpdateUserID = ((CyleFen.EFContractRelatedEntryWithUpdate)efEntry).UpdatingUserID;
                this.UpdateDate = ((CyleFen.EFContractRelatedEntryWithUpdate)efEntry).UpdatingDate;
            }

        }

        protected abstract Exception UpdateEntityInherited(ref T entity, long ParentID);
    
        /// <summary>
        /// Subclasses apply this wrapper to the entity collection and the context set for the given
        /// parent and organization, and return any failure as an exception.
        /// </summary>
        internal abstract Exception UpdateEntity(ref CyleFen.TopContractsV01Entities Context, ICollection<T> List, DbSet<T> ContextEntities, long ParentID, Guid OrganizationIdentifier);

    }
}
