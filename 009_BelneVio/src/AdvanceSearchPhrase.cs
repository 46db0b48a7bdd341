/*
 * Extends the basic search phrase with list-valued filters, so one search can match several
 * contract types, statuses, parent or child contracts, related items or event types. The copying
 * constructor turns each single nullable id of a SearchPhrase into a one-element list, or leaves
 * the list null. PhraseIsEmpty then counts the phrase as empty only when the base criteria and all
 * six lists are unset.
 */
using System.Collections.Generic;

namespace BelneVio
{
    public class AdvanceSearchPhrase :  SearchPhrase
    {
        #region params

        /// <summary>
        /// A null list means no filter on that value; an empty list is not null, so it still makes
        /// PhraseIsEmpty false.
        /// </summary>
        public List<int> ContractTypeIDs { get; set; }
        public List<int> StatusIDs { get; set; }
        public List<int> ParentContractIDs { get; set; }
        public List<int> ChildContractIDs { get; set; }
        public List<int> RelatedItemIDs { get; set; }
        public List<int> EventTypeIDs { get; set; }
 
        #endregion

        #region constructors

        public AdvanceSearchPhrase()
        {
        }

        /// <summary>
        /// The implicit base constructor runs first and creates EventDate, UpdateDate and Fields;
        /// the assignments below then replace them, and Fields ends up referring to the source's
        /// own list.
        /// </summary>
        public AdvanceSearchPhrase(SearchPhrase searchPharse)
        {
            this.AlertDate = searchPharse.AlertDate;
            this.AlertDateFromSliding = searchPharse.AlertDateFromSliding;
            this.AlertDateToSliding = searchPharse.AlertDateToSliding;
            this.ContractID = searchPharse.ContractID;
            this.ContractType = searchPharse.ContractType;
            // Single ids go only into the lists: ContractTypeID, StatusID, EventTypeID,
            // ChildContractID and RelatedItemID stay null here, and EventTypeName, UserName,
            // StatusName and ListItemName are not copied.
            this.ContractTypeIDs = !(searchPharse.ContractTypeID != null) ? null : new List<int>() { (int)searchPharse.ContractTypeID };
            this.Description = searchPharse.Description;
            this.DisplayCurrencyID = searchPharse.DisplayCurrencyID;
            this.DocumentDescription = searchPharse.DocumentDescription;
            this.DocumentName = searchPharse.DocumentName;
            this.EventDate = searchPharse.EventDate;
            this.EventDescription = searchPharse.EventDescription;
            this.EventFromSlidingDate = searchPharse.EventFromSlidingDate;
            this.EventName = searchPharse.EventName;
            this.EventToSlidingDate = searchPharse.EventToSlidingDate;
            this.EventTypeExternalID = searchPharse.EventTypeExternalID;
            this.EventTypeIDs = !(searchPharse.EventTypeID != null) ? null : new List<int>() { (int)searchPharse.EventTypeID };
            this.ExternalID = searchPharse.ExternalID;
            this.Fields = searchPharse.Fields;
            this.Name = searchPharse.Name;
            this.ParentContractID = searchPharse.ParentContractID;
            this.RecipientID = searchPharse.RecipientID;
            this.SelectorName = searchPharse.SelectorName;
            this.StatusIDs = !(searchPharse.StatusID != null) ? null : new List<int>() { (int)searchPharse.StatusID };
            // ParentContractID is copied both as the scalar above and as this list; the explicit
            // cast narrows the long id to int.
            this.ParentContractIDs = !(searchPharse.ParentContractID != null) ? null : new List<int>() { (int)searchPharse.ParentContractID };
            this.ChildContractIDs = !(searchPharse.ChildContractID != null) ? null : new List<int>() { (int)searchPharse.ChildContractID };
            this.RelatedItemIDs = !(searchPharse.RelatedItemID != null) ? null : new List<int>() { (int)searchPharse.RelatedItemID };
            this.UpdateDate = searchPharse.UpdateDate;
            this.UpdatingUserId = searchPharse.UpdatingUserId;
            this.UserID = searchPharse.UserID;
        }

        #endregion

        #region Args

        /// <summary>
        /// Declared with new, so it hides the base property: code that holds this object as a
        /// SearchPhrase gets the base check, which ignores the lists. The setter discards its
        /// value.
        /// </summary>
        new public bool PhraseIsEmpty
        {
            get
            {
                return base.PhraseIsEmpty 
                    && ChildContractIDs == null 
                    && ContractTypeIDs == null 
                    && EventTypeIDs == null 
                    && ParentContractIDs == null 
                    && RelatedItemIDs == null 
                    && StatusIDs == null;
            }
            set
            {
            }
        }

        #endregion
    }
}
