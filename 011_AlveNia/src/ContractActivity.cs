/*
 * Carries one contract activity between a CyleFen entity and an XML-serializable object. The
 * internal constructor copies every activity field out of an entity, and UpdateEntityInherited
 * copies the same eight fields back into one. Only ActivityName, ActivityDescription, EventTypeID
 * and ActivityStart are written to XML. The other four properties are marked XmlIgnore, so an
 * instance rebuilt by deserializing leaves them null and then writes those nulls back on update.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Serialization;
using CyleFen;

namespace AlveNia
{
    public class ContractActivity : ContractRelatedEntryOneToMany<CyleFen.ContractActivity>
    {
        [XmlElement(ElementName = "ActivityName")]
        public string ActivityName { get; set; }

        [XmlElement(ElementName = "ActivityDescription")]
        public string ActivityDescription { get; set; }

        [XmlIgnore]
        public int? ActivityTypeID { get; set; }

        [XmlElement(ElementName = "EventTypeID")]
        public int? EventTypeID { get; set; }

        [XmlElement(ElementName = "ActivityStart")]
        public DateTime ActivityStart { get; set; }

        
        [XmlIgnore]
        public DateTime? ActivityEnd { get; set; }

        [XmlIgnore]
        public bool? Outbound { get; set; }

        [XmlIgnore]
        public string ExternalID { get; set; }


        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances when
        /// deserializing.
        /// </summary>
        public ContractActivity() { }

        /// <summary>
        /// Hands the entity and the optional context or connection string to the base constructor,
        /// then copies the activity fields.
        /// </summary>
        internal ContractActivity(CyleFen.ContractActivity efContractActivity, object contextOrConnectionString = null)
            : base(efContractActivity, contextOrConnectionString)
        {
            this.ActivityDescription = efContractActivity.ActivityDescription;
            this.ActivityEnd = efContractActivity.ActivityEnd;
            this.ActivityName = efContractActivity.ActivityName;
            this.ActivityStart = efContractActivity.ActivityStart;
            // The entity's type IDs are cast to nullable int to fit these properties.
            this.ActivityTypeID = (int?)efContractActivity.ActivityTypeID;
            this.EventTypeID = (int?)efContractActivity.EventTypeID;
            this.ExternalID = efContractActivity.ExternalID;
            this.Outbound = efContractActivity.Outbound;
        }

        /// <summary>
        /// Any exception thrown while assigning is caught and returned rather than thrown, and null
        /// means success. The entity is passed by ref.
        /// </summary>
        protected override Exception UpdateEntityInherited(ref CyleFen.ContractActivity efContractActivity, long ParentID)
        {
            try
            {
                efContractActivity.ActivityDescription = this.ActivityDescription;
                efContractActivity.ActivityEnd = this.ActivityEnd;
                efContractActivity.ActivityName = this.ActivityName;
                efContractActivity.ActivityStart = this.ActivityStart;
                efContractActivity.ActivityTypeID = this.ActivityTypeID;
                efContractActivity.EventTypeID = this.EventTypeID;
                efContractActivity.ExternalID = this.ExternalID;
                efContractActivity.Outbound = this.Outbound;
            }
            catch (Exception e)
            {
                return e;
            }
            return null;
        }
    }
}
