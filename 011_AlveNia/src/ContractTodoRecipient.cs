/*
 * Wraps a contract to-do recipient entity and adds a display name built from the linked user's
 * first, optional middle and last names.
 */
using System;

using CyleFen;
using System.Data.Entity;
using System.Xml.Serialization;

namespace AlveNia
{
    public class ContractTodoRecipient : ContractRelatedEntryManyToMany<CyleFen.ContractTodoRecipient>
    {
        [XmlIgnore]
        public String RecipientName { get; internal set; }

        public ContractTodoRecipient()
            : base()
        {
          

        }

        internal ContractTodoRecipient(CyleFen.ContractTodoRecipient entity, object contextOrConnectionString = null)
            : base(entity, contextOrConnectionString)
        {
            // Given "Ann", a null middle name and "Lee", the result is "Ann Lee". With middle name
            // "B", it is "Ann B Lee".
            RecipientName = entity.User.FirstName + (entity.User.MiddleName != null ? " " + entity.User.MiddleName : "") + " " + entity.User.LastName;
        }



        /// <summary>
        /// Makes no change to the entity and returns null.
        /// </summary>
        protected override Exception UpdateEntityInherited(ref CyleFen.ContractTodoRecipient entity, long ParentID)
        {
            return null;
        }




    }


}
