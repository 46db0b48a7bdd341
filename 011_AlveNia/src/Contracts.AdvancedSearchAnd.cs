/*
 * Builds one LINQ to Entities query over the contracts a user belongs to, narrowing it with a
 * Where for each condition of the search phrase that is set, so all conditions must hold together.
 * SearchBound turns a given or sliding date into a midnight bound, and HasValueCondition turns
 * HasValue or HasNoValue into an exists or not-exists test. Field conditions come last, and items
 * with an operator go to ContractSearchWithNumericOperations. The query is then counted and its
 * IDs are read, through SortingAdvancedSearchData when the paging model names a sort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;

namespace AlveNia
{
    public partial class Contracts
    {
        /// <summary>
        /// The contracts of the user that match every condition of the phrase (DisplayCurrencyID only
        /// says how values are shown), and how many there are. With sort columns
        /// in the paging model the IDs come sorted and paged by SortingAdvancedSearchData. Each condition
        /// applied counts in SearchParamsCount, as the numeric ones do.
        /// </summary>
        public KeyValuePair<List<long>, int> AdvancedFindContractsAnd(AdvanceSearchPhrase SearchPhrase, bool SearchInsideFiles, AdvancedSearchPagingModel model, string cultureOfUser, long UserID, object contextOrConnectionString = null)
        {
            // Reuses a context that is passed in. Otherwise it opens one from the value given.
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // groupsMultipleRecords is replaced with an empty dictionary at the start of every
            // call.
            groupsMultipleRecords = new Dictionary<long, int>();
            // The starting set is limited to contracts on which the user is a contract user. Each
            // Where after this narrows that set further.
            IQueryable<CyleFen.Contract> query = context.Contracts.Where(c => c.ContractUsers.Any(cu => cu.UserID == UserID));
            // The root entity type filter applies only with a model and a positive ID, and it is
            // not counted in SearchParamsCount.
            if (model != null && model.rootEntityTypeID > 0)
                query = query.Where(c => c.ContractType.ParentContractTypeID == model.rootEntityTypeID);
            if (!string.IsNullOrEmpty(SearchPhrase.Name))
            {
                query = query.Where(c => c.Name.Contains(SearchPhrase.Name));
                // Each applied condition adds one to SearchParamsCount, which this method never
                // sets back to zero.
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.Description))
            {
                query = query.Where(c => c.Description.Contains(SearchPhrase.Description));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.ContractTypeIDs != null && SearchPhrase.ContractTypeIDs.Count > 0)
            {
                // The phrase's IDs are converted to long so the list matches the long key columns
                // in the Contains test.
                List<long> typeIDs = SearchPhrase.ContractTypeIDs.Select(id => (long)id).ToList();
                query = query.Where(c => typeIDs.Contains(c.ContractTypeID));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.StatusIDs != null && SearchPhrase.StatusIDs.Count > 0)
            {
                List<long> statusIDs = SearchPhrase.StatusIDs.Select(id => (long)id).ToList();
                // Contracts with no status never match once status IDs are given.
                query = query.Where(c => c.StatusID != null && statusIDs.Contains(c.StatusID.Value));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.ParentContractIDs != null && SearchPhrase.ParentContractIDs.Count > 0)
            {
                List<long> parentIDs = SearchPhrase.ParentContractIDs.Select(id => (long)id).ToList();
                query = query.Where(c => c.ParentContractID != null && parentIDs.Contains(c.ParentContractID.Value));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.ContractID != null)
            {
                query = query.Where(c => c.ContractID == SearchPhrase.ContractID);
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.ExternalID))
            {
                query = query.Where(c => c.ExternalID == SearchPhrase.ExternalID);
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.ContractType))
            {
                // Matches when the text appears in the short description of any language row of
                // the contract type.
                query = query.Where(c => c.ContractType.ContractTypesLNGs.Any(l => l.DescShort.Contains(SearchPhrase.ContractType)));
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.StatusName))
            {
                query = query.Where(c => c.Status.StatusesLNGs.Any(l => l.DescShort.Contains(SearchPhrase.StatusName)));
                SearchParamsCount += 1;
            }
            // The update range uses no sliding values. The start becomes that day's midnight, and
            // the end becomes the next midnight, so an end of 15:00 on a day still includes the
            // whole of that day.
            DateTime? updateFrom = SearchBound(SearchPhrase.UpdateDate?.StartDate, null, cultureOfUser, 0), updateTo = SearchBound(SearchPhrase.UpdateDate?.EndDate, null, cultureOfUser, 1);
            if (updateFrom != null || updateTo != null)
            {
                // A missing bound leaves that side open. The end is exclusive because it is
                // already the following midnight.
                query = query.Where(c => (updateFrom == null || c.ContractUpdateDetail.UpdateDate >= updateFrom) && (updateTo == null || c.ContractUpdateDetail.UpdateDate < updateTo));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.UpdatingUserId != null)
            {
                query = query.Where(c => c.ContractUpdateDetail.UpdateUserID == SearchPhrase.UpdatingUserId);
                SearchParamsCount += 1;
            }
            if (SearchPhrase.UserID != null)
            {
                query = query.Where(c => c.ContractUsers.Any(cu => cu.UserID == SearchPhrase.UserID));
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.UserName))
            {
                // First and last names are joined with a space, so a search text that spans both
                // names can match.
                query = query.Where(c => c.ContractUsers.Any(cu => (cu.User1.FirstName + " " + cu.User1.LastName).Contains(SearchPhrase.UserName)));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.ChildContractIDs != null && SearchPhrase.ChildContractIDs.Count > 0)
            {
                List<long> childIDs = SearchPhrase.ChildContractIDs.Select(id => (long)id).ToList();
                query = query.Where(c => c.Contracts1.Any(ch => childIDs.Contains(ch.ContractID)));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.RelatedItemIDs != null && SearchPhrase.RelatedItemIDs.Count > 0)
            {
                List<long> relatedIDs = SearchPhrase.RelatedItemIDs.Select(id => (long)id).ToList();
                // A relation counts in either direction: the contract is the source and the other
                // end is listed, or the contract is the target and the source is listed.
                query = query.Where(c => c.ContractRelations.Any(r => relatedIDs.Contains(r.RelatedContractID)) || c.ContractRelations1.Any(r => relatedIDs.Contains(r.ContractID)));
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.EventName))
            {
                query = query.Where(c => c.ContractActivities.Any(a => a.ActivityName.Contains(SearchPhrase.EventName)));
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.EventDescription))
            {
                query = query.Where(c => c.ContractActivities.Any(a => a.ActivityDescription.Contains(SearchPhrase.EventDescription)));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.EventTypeIDs != null && SearchPhrase.EventTypeIDs.Count > 0)
            {
                List<long> eventTypeIDs = SearchPhrase.EventTypeIDs.Select(id => (long)id).ToList();
                query = query.Where(c => c.ContractActivities.Any(a => a.EventTypeID != null && eventTypeIDs.Contains(a.EventTypeID.Value)));
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.EventTypeName))
            {
                query = query.Where(c => c.ContractActivities.Any(a => a.EventType.EventTypesLNGs.Any(l => l.DescShort.Contains(SearchPhrase.EventTypeName))));
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.EventTypeExternalID))
            {
                query = query.Where(c => c.ContractActivities.Any(a => a.EventType.ExternalID == SearchPhrase.EventTypeExternalID));
                SearchParamsCount += 1;
            }
            DateTime? eventFrom = SearchBound(SearchPhrase.EventDate?.StartDate, SearchPhrase.EventFromSlidingDate, cultureOfUser, 0), eventTo = SearchBound(SearchPhrase.EventDate?.EndDate, SearchPhrase.EventToSlidingDate, cultureOfUser, 1);
            if (eventFrom != null || eventTo != null)
            {
                // A single activity must fall within both bounds. One activity after the start and
                // a different one before the end do not match together.
                query = query.Where(c => c.ContractActivities.Any(a => (eventFrom == null || a.ActivityStart >= eventFrom) && (eventTo == null || a.ActivityStart < eventTo)));
                SearchParamsCount += 1;
            }
            bool? hasEvents = HasValueCondition(SearchPhrase.EventFromSlidingDate, SearchPhrase.EventToSlidingDate);
            if (hasEvents != null)
            {
                // True requires at least one activity and false requires none, regardless of any
                // date range applied above.
                query = hasEvents.Value ? query.Where(c => c.ContractActivities.Any()) : query.Where(c => !c.ContractActivities.Any());
                SearchParamsCount += 1;
            }
            DateTime? alertFrom = SearchBound(SearchPhrase.AlertDate?.StartDate, SearchPhrase.AlertDateFromSliding, cultureOfUser, 0), alertTo = SearchBound(SearchPhrase.AlertDate?.EndDate, SearchPhrase.AlertDateToSliding, cultureOfUser, 1);
            if (alertFrom != null || alertTo != null)
            {
                // As with events, one to-do must satisfy both bounds on its own.
                query = query.Where(c => c.ContractTodos.Any(t => (alertFrom == null || t.TodoDate >= alertFrom) && (alertTo == null || t.TodoDate < alertTo)));
                SearchParamsCount += 1;
            }
            bool? hasAlerts = HasValueCondition(SearchPhrase.AlertDateFromSliding, SearchPhrase.AlertDateToSliding);
            if (hasAlerts != null)
            {
                query = hasAlerts.Value ? query.Where(c => c.ContractTodos.Any()) : query.Where(c => !c.ContractTodos.Any());
                SearchParamsCount += 1;
            }
            if (SearchPhrase.RecipientID != null)
            {
                query = query.Where(c => c.ContractTodos.Any(t => t.ContractTodoRecipients.Any(r => r.UserID == SearchPhrase.RecipientID)));
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.DocumentName))
            {
                query = query.Where(c => c.ContractDocs.Any(d => d.DocName.Contains(SearchPhrase.DocumentName)));
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.DocumentDescription))
            {
                query = query.Where(c => c.ContractDocs.Any(d => d.DocDescription.Contains(SearchPhrase.DocumentDescription)));
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.SelectorName))
            {
                // Selector and list-item matches are found first as separate ID lists. The query
                // is then filtered by those IDs.
                List<long> selectorIDs = GetContractsBySelectorFieldName(SearchPhrase.SelectorName, context);
                query = query.Where(c => selectorIDs.Contains(c.ContractID));
                SearchParamsCount += 1;
            }
            if (!string.IsNullOrEmpty(SearchPhrase.ListItemName))
            {
                List<long> listItemIDs = GetContractsByListItemName(SearchPhrase.ListItemName, cultureOfUser, context);
                query = query.Where(c => listItemIDs.Contains(c.ContractID));
                SearchParamsCount += 1;
            }
            if (SearchPhrase.Fields != null)
            {
                foreach (FieldSearchItem fieldSearchItem in SearchPhrase.Fields)
                {
                    // An operator takes precedence, so FieldValue is ignored for such an item, and
                    // this branch adds nothing to SearchParamsCount here.
                    if (fieldSearchItem.OperatorValue != null)
                    {
                        query = ContractSearchWithNumericOperations(fieldSearchItem, query, null, (int)fieldSearchItem.FieldID);
                    }
                    else if (!string.IsNullOrEmpty(fieldSearchItem.FieldValue))
                    {
                        // The values are copied into locals so the expression captures plain
                        // values rather than the item's properties.
                        long fieldID = fieldSearchItem.FieldID;
                        string fieldValue = fieldSearchItem.FieldValue;
                        // Each item adds its own Any test. Two items on the same field must both
                        // match, though possibly on different rows.
                        query = query.Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && fld.FieldValue.Contains(fieldValue)));
                        SearchParamsCount += 1;
                    }
                }
            }

            // The count is taken on the unsorted query, so it is the total number of matches even
            // if the sorted branch returns fewer IDs.
            int count = query.Count();
            // Without a model or a sort, the IDs come back in whatever order the database returns
            // them.
            List<long> contractIDs = (model != null && model.sort != null)
                ? SortingAdvancedSearchData(context, query, UserID, cultureOfUser, model, true).Select(c => c.ContractID).ToList()
                : query.Select(c => c.ContractID).ToList();
            return new KeyValuePair<List<long>, int>(contractIDs, count);
        }

        /// <summary>
        /// A date bound of the phrase: the sliding value's date where one that names a date is given
        /// (HasValue and HasNoValue give none), else the date given; an end bound (days 1) takes in its whole day.
        /// </summary>
        private static DateTime? SearchBound(DateTime? date, DateSlidingValues? sliding, string cultureOfUser, int days)
        {
            // This relies on the enum's order, and a null sliding value fails both lifted
            // comparisons. Values after HasValue compute a date. Values after SpecificDate, up to
            // and including HasValue, give no bound. SpecificDate, lower values and null use the
            // given date.
            DateTime? bound = sliding > DateSlidingValues.HasValue ? BelneVio.Utilities.GetSlidingDate(sliding.Value, new System.Globalization.CultureInfo(cultureOfUser)) : sliding > DateSlidingValues.SpecificDate ? null : date;
            // Truncating to midnight and adding days (0 for a start, 1 for an end) pairs with the
            // >= and < tests. An end on some day becomes the next midnight.
            return bound == null ? bound : bound.Value.Date.AddDays(days);
        }

        /// <summary>
        /// True where either sliding bound is HasValue (the item must have such rows), false where
        /// either is HasNoValue (it must have none), else null.
        /// </summary>
        private static bool? HasValueCondition(DateSlidingValues? from, DateSlidingValues? to)
        {
            // HasValue is tested first, so if one bound says HasValue and the other says
            // HasNoValue, the result is true.
            return from == DateSlidingValues.HasValue || to == DateSlidingValues.HasValue ? true : from == DateSlidingValues.HasNoValue || to == DateSlidingValues.HasNoValue ? false : (bool?)null;
        }
    }
}
