/*
 * Holds the criteria of a contract search and runs that search. RunAdvanceSearch turns the
 * criteria into a BelneVio SearchPhrase through GetSearchPhraseDTO, which copies each property
 * under the same name and converts Fields through FieldSearchItem. It then passes the result to
 * Contracts to get matching IDs and loads the contracts for those IDs. Neither method reads or
 * changes the instance it is called on; both work only from their arguments, so any instance, even
 * a new one, can do the conversion or the search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using DralaLix;
// This file defines a search phrase object

namespace ObreVia
{
    public class SearchPhrase
    {
        public string Name { get; set; }
        public Nullable<Int64> ContractID { get; set; }
        public string Description { get; set; }
        public Nullable<Int64> ParentContractID { get; set; }
        public Nullable<Int32> ContractTypeID { get; set; }
        public Nullable<Int32> StatusID { get; set; }
        public Nullable<Int32> DisplayCurrencyID { get; set; }
        public string ExternalID { get; set; }
        public DateRange UpdateDate { get; set; }
        public Nullable<Int32> UpdatingUserId { get; set; }
        public string SelectorName { get; set; }
        public string StatusName { get; set; }

        public string EventName { get; set; }
        public string EventDescription { get; set; }
        public Nullable<Int32> EventTypeID { get; set; }
        public string EventTypeName { get; set; }
        public DateRange EventDate { get; set; }
        public string EventTypeExternalID { get; set; }
        public Nullable<DateSlidingValues> EventFromSlidingDate { get; set; }
        public Nullable<DateSlidingValues> EventToSlidingDate { get; set; }
        public string ContractType { get; set; }
        public Nullable<Int64> UserID { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// The constructor starts this as an empty list, but the setter lets a caller replace it,
        /// even with null, before the whole list is converted by
        /// FieldSearchItem.GetSearchPhraseFieldsDTO.
        /// </summary>
        public List<FieldSearchItem> Fields { get; set; }
        public string DocumentName { get; set; }
        public string DocumentDescription { get; set; }

        /// <summary>
        /// class ctor.
        /// </summary>
        public SearchPhrase()
        {
            // Only UpdateDate, EventDate and Fields are created here, and every other property
            // starts as null. So callers can use these three on a new phrase without checking for
            // null.
            UpdateDate = new DateRange();
            EventDate = new DateRange();
            Fields = new List<FieldSearchItem>();
        }

        /// <summary>
        /// Prepares a contract search phrase.
        /// </summary>
        /// <returns> The new contract search phrase.</returns>
        public SearchPhrase PrepareSearchPhrase()
        {
            // Returns a new, empty phrase built by the constructor; none of the current instance's
            // values are copied into it.
            return new SearchPhrase();
        }

        /// <summary>
        /// Builds a new DTO from this instance.
        /// </summary>
        /// <param name="SearchPhraseToConvert"> The contract search phrase.</param>
        /// <returns> The new DTO.</returns>
        public BelneVio.SearchPhrase GetSearchPhraseDTO(SearchPhrase SearchPhraseToConvert)
        {
            // Reads only the argument, so passing null throws a NullReferenceException on the
            // first property read. Each value is copied under the same name, and Fields is the
            // only one converted. It goes through GetSearchPhraseFieldsDTO, called on a new
            // FieldSearchItem that exists just to reach that method. EventDate and UpdateDate are
            // assigned as they are, with no conversion.
            return new BelneVio.SearchPhrase
            {
                ContractID = SearchPhraseToConvert.ContractID,
                ContractType = SearchPhraseToConvert.ContractType,
                ContractTypeID = SearchPhraseToConvert.ContractTypeID,
                Description = SearchPhraseToConvert.Description,
                DisplayCurrencyID = SearchPhraseToConvert.DisplayCurrencyID,
                DocumentDescription = SearchPhraseToConvert.DocumentDescription,
                DocumentName = SearchPhraseToConvert.DocumentName,
                EventDate = SearchPhraseToConvert.EventDate,
                EventDescription = SearchPhraseToConvert.EventDescription,
                EventFromSlidingDate = SearchPhraseToConvert.EventFromSlidingDate,
                EventName = SearchPhraseToConvert.EventName,
                EventToSlidingDate = SearchPhraseToConvert.EventToSlidingDate,
                EventTypeExternalID = SearchPhraseToConvert.EventTypeExternalID,
                EventTypeID = SearchPhraseToConvert.EventTypeID,
                EventTypeName = SearchPhraseToConvert.EventTypeName,
                ExternalID = SearchPhraseToConvert.ExternalID,
                Fields = new FieldSearchItem().GetSearchPhraseFieldsDTO(SearchPhraseToConvert.Fields),
                Name = SearchPhraseToConvert.Name,
                ParentContractID = SearchPhraseToConvert.ParentContractID,
                SelectorName = SearchPhraseToConvert.SelectorName,
                StatusID = SearchPhraseToConvert.StatusID,
                StatusName = SearchPhraseToConvert.StatusName,
                UpdateDate = SearchPhraseToConvert.UpdateDate,
                UpdatingUserId = SearchPhraseToConvert.UpdatingUserId,
                UserID = SearchPhraseToConvert.UserID,
                UserName = SearchPhraseToConvert.UserName
            };
        }

        /// <summary>
        /// Runs an advance search.
        /// </summary>
        /// <param name="SearchPhrase"> The requested search details.</param>
        /// <param name="IsSearchInsideFiles"> Indicates if the text is to be searched inside the files.</param>
        /// <param name="AccessIdentifier"> The security access identifier of the caller.</param>
        /// <returns> The list of contracts found.</returns>
        public List<Contract> RunAdvanceSearch(SearchPhrase SearchPhrase, bool IsSearchInsideFiles, string AccessIdentifier)
        {
            // The search and the contract lookup each use their own Contracts instance, and both
            // get the same AccessIdentifier. The DTO is cast to AdvanceSearchPhrase before the
            // search. The flag is passed as the string from Convert.ToString, so true becomes
            // "True" and false becomes "False". The IDs from the search go unchanged to
            // GetMultipleContracts, and its contracts are the result.
            Contracts CRS = new Contracts();

            // Convert datatype
            BelneVio.SearchPhrase CommonSearchPhrase = this.GetSearchPhraseDTO(SearchPhrase);
            
            // Perform search
            List<long> IDs = CRS.AdvSearchContracts(AccessIdentifier, (AdvanceSearchPhrase)CommonSearchPhrase, Convert.ToString(IsSearchInsideFiles));

            // Convert returned list of IDs to contracts
            return new Contracts().GetMultipleContracts(AccessIdentifier, IDs);
        }
    }
}
