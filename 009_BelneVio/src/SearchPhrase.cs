/*
 * Carries the criteria for a search over contracts, their events, task users and documents, as
 * nullable values where null means the criterion is not used. The class is marked for XML
 * serialization, and the constructors create EventDate, UpdateDate and Fields. PhraseIsEmpty
 * reports whether any criterion was set at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace BelneVio
{
    [Serializable]
    public class SearchPhrase
    {
        #region params
        /// <summary>
        /// IsNullable = true makes XmlSerializer write a nil element for a null value instead of
        /// leaving the element out.
        /// </summary>
        [XmlElement("Name", IsNullable = true)]
        public string Name { get; set; }
        public long? ContractID { get; set; }
        [XmlElement("Description", IsNullable = true)]
        public string Description { get; set; }
        public long? ParentContractID { get; set; }
        public int? ContractTypeID { get; set; }
        public int? StatusID { get; set; }
        public int? DisplayCurrencyID { get; set; }
        [XmlElement("ExternalID", IsNullable = true)]
        public string ExternalID { get; set; }
        public DateRange UpdateDate { get; set; }
        public int? UpdatingUserId{ get; set; }
        /// <summary>
        /// Both constructors create this list; PhraseIsEmpty treats a null list and an empty one
        /// alike.
        /// </summary>
        public List<FieldSearchItem> Fields { get; set; }
       
        #region EventPArams
        public long? ChildContractID { get; set; }
        public long? RelatedItemID { get; set; }
        [XmlElement("EventName", IsNullable = true)]
        public string EventName { get; set; }
        [XmlElement("EventDescription", IsNullable = true)]
        public string EventDescription { get; set; }
        public int? EventTypeID { get; set; }
        [XmlElement("EventTypeName", IsNullable = true)]
        public string EventTypeName { get; set; }
        public BelneVio.DateRange EventDate { get; set; } 
        /// <summary>
        /// The constructors do not create AlertDate, so it starts null, unlike EventDate and
        /// UpdateDate.
        /// </summary>
        public BelneVio.DateRange AlertDate { get; set; }
        [XmlElement("EventTypeExternalID", IsNullable = true)]
        public string EventTypeExternalID { get; set; }
        public DateSlidingValues? EventFromSlidingDate { get; set; }
        public DateSlidingValues? EventToSlidingDate { get; set; }
        public DateSlidingValues? AlertDateToSliding { get; set; }
        public DateSlidingValues? AlertDateFromSliding { get; set; }
        #endregion
        /// <summary>
        /// visar contract type id på sökningen
        /// </summary>
        [XmlElement("ContractType", IsNullable = true)]
        public string ContractType { get; set; }
        #region Search On Task Users
        public long? UserID { get; set; }
        /// <summary>
        /// visar taskens recipient
        /// </summary>
        public long? RecipientID { get; set; }
        /// <summary>
        /// visar taskens user name
        /// </summary>
        [XmlElement("UserName", IsNullable = true)]
        public string UserName { get; set; }

        #endregion
        #region Search On Document
        /// <summary>
        /// visar document name
        /// </summary>
        [XmlElement("DocumentName", IsNullable = true)]
        public string DocumentName { get; set; }
        /// <summary>
        /// visar document description 
        /// </summary>
        [XmlElement("DocumentDescription", IsNullable = true)]
        public string DocumentDescription { get; set; }
        #endregion
        #endregion
        #region constructors
        /// <summary>
        /// A freshly created DateRange still counts as unset in PhraseIsEmpty as long as its
        /// StartDate and EndDate are both null.
        /// </summary>
        public SearchPhrase()
        {
            this.EventDate = new DateRange();
            this.UpdateDate = new DateRange();
            this.Fields = new List<FieldSearchItem>();
        }

        /// <summary>
        /// Copies the items into a fresh list rather than keeping the caller's list; a null
        /// argument makes AddRange throw.
        /// </summary>
        public SearchPhrase(List<FieldSearchItem> FieldsForSearch)
        {
            this.EventDate = new DateRange();
            this.UpdateDate = new DateRange();
            this.Fields = new List<FieldSearchItem>();
            this.Fields.AddRange(FieldsForSearch);
        }
        #endregion

        #region Args

        public string StatusName { get; set; }
        /// <summary>
        /// StatusName, SelectorName and ListItemName sit outside the params region, but
        /// PhraseIsEmpty still checks them.
        /// </summary>
        public string SelectorName { get; set; }
        public string ListItemName { get; set; }
        /// <summary>
        /// True only when every criterion is unset. Because &amp;&amp; binds tighter than ||, each
        /// range test reads as "range is null, or both its ends are null", so a range with only
        /// StartDate set makes the phrase non-empty. For every other value only null counts as
        /// unset, so a StatusID of 0 is a criterion.
        /// </summary>
        public bool PhraseIsEmpty
        {
            get { return (AlertDate == null || AlertDate.EndDate == null && AlertDate.StartDate == null) 
                && (EventDate == null || EventDate.EndDate == null && EventDate.StartDate == null) 
                && (UpdateDate == null || UpdateDate.EndDate == null && UpdateDate.StartDate == null) 
                && (Fields == null || Fields.Count() <= 0)
                && AlertDateFromSliding == null
                && AlertDateToSliding == null
                && ChildContractID == null
                && ContractID == null
                && ContractType == null
                && ContractTypeID == null
                && Description == null
                && DisplayCurrencyID == null
                && DocumentDescription == null
                && DocumentName == null
                && EventDescription == null
                && EventFromSlidingDate == null
                && EventName == null
                && EventToSlidingDate == null
                && EventTypeExternalID == null
                && EventTypeID == null
                && EventTypeName == null
                && ExternalID == null
                && ListItemName == null
                && Name == null
                && ParentContractID == null
                && RecipientID == null
                && RelatedItemID == null
                && SelectorName == null
                && StatusID == null
                && StatusName == null
                && UpdatingUserId == null
                && UserID == null
                && UserName == null;
            }
            // The setter discards its value; having it makes this a read/write property, which
            // XmlSerializer includes when serializing.
            set { }
        }
        #endregion
    }
}
