/*
 * Searches contracts for a phrase and returns one SearchItemMatch per contract. Each match lists
 * the properties that hit and carries a summed score. Only contracts the user is linked to through
 * ContractUsers are searched, further limited either to one category or to non-catalog contract
 * types. The sections run in turn over field values, contract properties, events, documents, users
 * and roles, and catalog-coded fields. They share itemsMatch: each section reuses the entry
 * already made for a contract ID or appends a new one, so one contract's points add up across
 * sections. Name lookups come from repositories loaded once before the sections run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AlveNia.Models;
using AlveNia.Repository;

using BelneVio;
using ValriBex;

using CyleFen;
using System.Data.Entity;
using CalcEngine;
using System.Text.RegularExpressions;
using System.Linq.Expressions;
using Microsoft.Win32;


namespace AlveNia
{
    public partial class Contracts
    {

        /// <summary>
        /// Any one kind of hit is enough to include a contract, and every hit adds to its
        /// MatchScore. When contextOrConnectionString is already an entity context it is used as
        /// is; otherwise a new context is built from Utilities.getTestEnvName applied to that
        /// argument. categoryID of zero or less means no category filter. The returned list is
        /// unsorted and keeps the order in which contracts were first reached.
        /// </summary>
        public List<SearchItemMatch> AdvancedFindContractsOr(string SearchPhrase, string cultureId, long UserID,
            object contextOrConnectionString = null, long categoryID = 0)
        {
            List<SearchItemMatch> itemsMatch = null;
            // Every query below runs on this one context, so entities read in one section come
            // from the same context as those read in the others.
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // SearchParamsCount is an instance member that is reset to zero on each call.
            this.SearchParamsCount = 0;

            // Every section below adds to this list, so a contract hit in several sections keeps a
            // single entry whose score grows.
            itemsMatch = new List<SearchItemMatch>();

            // With no phrase, nothing is filtered by text. Every accessible contract is returned,
            // scored by how recently it was updated.
            if (String.IsNullOrEmpty(SearchPhrase))
            {
                // Holds the earliest update date among accessible contracts. Scores are measured
                // as minutes from this date.
                var dateMaxMin = DateTime.MinValue;
                IQueryable<CyleFen.Contract> accessibleContracts = null;
                // A positive categoryID keeps contracts whose type has that parent type.
                // Otherwise, contracts whose type is flagged as a catalog are left out. In both
                // cases the user must have a ContractUsers row on the contract.
                if (categoryID > 0)
                {
                    accessibleContracts = (from c in context.Contracts
                                           where c.ContractType.ParentContractTypeID == (long?)categoryID
                                                    && c.ContractUsers.Any(cu => cu.UserID == UserID)
                                           select c);
                }
                else
                {
                    accessibleContracts = (from c in context.Contracts
                                           where (c.ContractType.IsCatalog == null || c.ContractType.IsCatalog == false)
                                                    && c.ContractUsers.Any(cu => cu.UserID == UserID)
                                           select c);
                }
                // Any exception from the aggregate queries is swallowed. dateMaxMin then stays
                // DateTime.MinValue, and the scores below are counted from that value instead.
                try
                {
                    var dt1 = accessibleContracts.Select(c => c.ContractUpdateDetail.UpdateDate).Max();
                    dateMaxMin = accessibleContracts.Select(c => c.ContractUpdateDetail.UpdateDate).Min();
                }
                catch
                {

                }

                // DiffMinutes runs in the database and gives minutes from the earliest update to
                // each contract's update. If the earliest update is at 09:00 and a contract was
                // updated at 10:30 the same day, it scores 90, so later updates score higher.
                var recentMatches = ((from q in accessibleContracts
                                      select new SearchItemMatch
                                      {
                                          ID = q.ContractID,
                                          Title = q.Name,
                                          MatchScore = (int)DbFunctions.DiffMinutes((DateTime?)dateMaxMin, (DateTime?)q.ContractUpdateDetail.UpdateDate)
                                      }).ToList());
                itemsMatch = new List<SearchItemMatch>(recentMatches);
                return itemsMatch;
            }

            // This short date pattern comes from the repository's current culture. It formats date
            // field values and activity start dates for display only; the phrase itself is parsed
            // with DateTime.TryParse's default culture.
            CultureRepository culture = new CultureRepository();
            System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(culture.CurrentCultureID);
            string pattern = cultureInfo.DateTimeFormat.ShortDatePattern;

            // When the phrase parses as a float, extra field types are searched in the field value
            // section.
            float searchPhraseAsFloat = 0;
            bool searchPhraseIsFloat = float.TryParse(SearchPhrase, out searchPhraseAsFloat);
            DateTime parsedSearchDate = DateTime.MinValue;
            DateTime dateSearchPhrase = DateTime.MinValue;
            string fieldDateSearchPhrase = null;
            // A phrase that parses as a date is cut to its date part. It is also written as an
            // eight-digit year, month, day string, because date field values are stored and
            // compared in that form.
            bool searchPhraseIsDate = DateTime.TryParse(SearchPhrase, out parsedSearchDate);
            if (searchPhraseIsDate)
            {
                dateSearchPhrase = parsedSearchDate.Date;
                fieldDateSearchPhrase = dateSearchPhrase.ToString("yyyyMMdd");
            }

            // Users whose display name contains the phrase, compared case-insensitively. The IDs
            // are used by the linked-user field check and by the users and roles section.
            UserRepository user = new UserRepository();
            var usersNames = user.GetUserNames();
            List<long> userIDs = usersNames.Where(stp => stp.Value.ToLower().Contains(SearchPhrase.ToLower())).Select(stp => stp.Key).ToList();

            CatalogItemTypeRepository categoryTypeRepo = new CatalogItemTypeRepository();
            // The catalog type names, catalog field group models and item field group models are
            // each loaded once here and reused by the later sections.
            var categoryTypeNames = categoryTypeRepo.GetCategoryTypeNames();

            FieldGroupsOfCatalogsRepository catalogFieldGroups = new FieldGroupsOfCatalogsRepository();
            var catalogModels = catalogFieldGroups.GetCatalogFieldGroupModels();
            FieldGroupsOfItemsRepository fieldGroupsRepo = new FieldGroupsOfItemsRepository();
            var fieldGroupsF = fieldGroupsRepo.GetFieldGroupModels();

            // Builds a flat list of catalog selector entries: record ID, display text and field
            // group. The final section matches the phrase against Text and looks up stored field
            // values by ID.
            List<CatalogTypeFieldSearchModel> catalogRecordIDs = new List<CatalogTypeFieldSearchModel>();
            // get fields lists of catalog types
            CatalogRepository cRepo = new CatalogRepository();
            foreach (var ctr in categoryTypeNames)
            {
                // Each selector entry has a key, which becomes the record ID, and a value that
                // supplies the display text and field group ID.
                var selectorFieldsList = cRepo.GetSelectorFieldList(ctr.Key);
                foreach (var catalogRecord in selectorFieldsList)
                {
                    var catalogTypeFieldSearchModel = new CatalogTypeFieldSearchModel
                    {
                        ID = catalogRecord.Key,
                        Text = catalogRecord.Value.Value,
                        FieldGroupID = catalogRecord.Value.FieldGroupID,
                    };
                    // Looks across all item field groups for the first plain field (not a group)
                    // whose EntryId equals the entry's FieldGroupID, is related to a catalog and
                    // has AssociatedToFieldID of 0. When such a field exists, its IDs are copied
                    // onto the search model. When none exists, FieldID and CatalogFieldID keep
                    // their defaults.
                    var correspondingField = fieldGroupsF.SelectMany(fg => fg.Fields).FirstOrDefault(f => !f.IsFieldGroup && f.EntryId == catalogTypeFieldSearchModel.FieldGroupID
                        && f.RelationType == (int)Models.ContractFieldGroupModels.ContractFieldViewModel.ContractFieldRelationType.RelationWithCatalog
                        && f.AssociatedToFieldID == 0);
                    if (correspondingField != null)
                    {
                        catalogTypeFieldSearchModel.FieldID = correspondingField.AssociatedToFieldID;
                        catalogTypeFieldSearchModel.CatalogFieldID = correspondingField.EntryId;
                    }
                    catalogRecordIDs.Add(catalogTypeFieldSearchModel);
                }
            }


            // Shared across sections: itemMatch holds whichever contract entry is being scored. It
            // is reset or looked up at the start of each row.
            IQueryable<CyleFen.ContractField> newFilteredFieldsSteps = null;
            List<byte> fieldTypesTestSearch;
            SearchItemMatch itemMatch = null;

            {
                // search on field values
                fieldTypesTestSearch = new List<byte>();
                // The allowed field types are listed by number. The four added here apply only to
                // a numeric phrase. The two added after them are always searched by substring.
                if (searchPhraseIsFloat)
                {
                    fieldTypesTestSearch.Add(13);
                    fieldTypesTestSearch.Add(14);
                    fieldTypesTestSearch.Add(5);
                    fieldTypesTestSearch.Add(6);
                }
                fieldTypesTestSearch.Add(1);
                fieldTypesTestSearch.Add(2);
                itemMatch = null;

                // Same contract scoping as above. In addition, a field is visible when its group's
                // RolesVisibility is 1, or when the group's role map entry for the user's role on
                // that contract allows viewing. The user's role is taken from their first
                // ContractUsers row on the contract.
                if (categoryID > 0)
                {
                    newFilteredFieldsSteps =
                                (from c in context.ContractFields
                                 where c.Contract.ContractType.ParentContractTypeID == (long?)categoryID
                                     && c.Contract.ContractUsers.Any(cu => cu.UserID == UserID)
                                     && (c.FieldGroup.RolesVisibility == 1
                                         || c.FieldGroup.FieldGroupsRolesMAPs.FirstOrDefault(ro => ro.RoleID == c.Contract.ContractUsers.FirstOrDefault(cu => cu.UserID == UserID).RoleID).AllowView == true)
                                 select c);
                }
                else
                {
                    newFilteredFieldsSteps =
                                          (from c in context.ContractFields
                                           where ((c.Contract.ContractType.IsCatalog == null || c.Contract.ContractType.IsCatalog == false)
                                               && c.Contract.ContractUsers.Any(cu => cu.UserID == UserID)
                                               && (c.FieldGroup.RolesVisibility == 1
                                                  || c.FieldGroup.FieldGroupsRolesMAPs.FirstOrDefault(ro => ro.RoleID == c.Contract.ContractUsers.FirstOrDefault(cu => cu.UserID == UserID).RoleID).AllowView == true)
                                               )
                                           select c);
                }

                // A field matches in one of three ways. Its type is in the list and its value
                // contains the phrase. Or it is type 3 and its stored value equals the eight-digit
                // date string, which needs a phrase that parsed as a date. Or it is type 31 and
                // its linked user is one of the matched users. A null LinkedUserID is replaced by
                // a fixed constant before the lookup.
                newFilteredFieldsSteps = newFilteredFieldsSteps.Where(c => (fieldTypesTestSearch.Contains(c.Field.FieldType) && c.FieldValue.Contains(SearchPhrase))
                     || ((searchPhraseIsDate && c.Field.FieldType == 3) && c.FieldValue == fieldDateSearchPhrase)
                     || (c.Field.FieldType == 31 && userIDs.Contains(c.LinkedUserID ?? -2147483647L)));

                // Tracks the contract whose entry itemMatch currently holds. The rows are ordered
                // by contract, so a new lookup is needed only when the contract ID changes.
                long previosInheritedContractID = -1;
                // Ordering by ContractID groups each contract's rows together, which the
                // previous-contract check depends on. Ordering by RecordCounter then lists
                // repeated records in sequence.
                var orderedFields = newFilteredFieldsSteps.OrderBy(cf => cf.ContractID).ThenBy(cf => cf.RecordCounter);
                foreach (var contractField in orderedFields)
                {

                    // Rows whose field group is not among the loaded item field group models are
                    // skipped without being scored.
                    var fieldGroupA = fieldGroupsF.FirstOrDefault(f => f.EntryId == contractField.FieldGroupID);
                    if (fieldGroupA == null)
                    {
                        continue;
                    }

                    SearchPropertyMatch propertyMatch = new SearchPropertyMatch();
                    // On a contract change, an entry left by an earlier row for this contract is
                    // reused; otherwise a new entry is appended. Either way, later rows of the
                    // same contract reuse itemMatch without searching the list.
                    if (contractField.ContractID != previosInheritedContractID)
                    {
                        itemMatch = null;
                        if (itemsMatch != null)
                        {
                            if (itemsMatch.Any(i => i.ID == contractField.ContractID))
                            {
                                itemMatch = itemsMatch.First(i => i.ID == contractField.ContractID);
                            }
                        }
                        if (itemMatch == null)
                        {
                            itemMatch = new SearchItemMatch();
                            itemMatch.ID = contractField.ContractID;
                            itemMatch.Title = contractField.Contract.Name;
                            itemsMatch.Add(itemMatch);
                        }
                        previosInheritedContractID = contractField.ContractID;
                    }
                    // The group name is set before the field is checked. If the field turns out
                    // not to be reported, propertyMatch is simply dropped.
                    propertyMatch.GroupName = fieldGroupA.FieldGroupName;

                    // Only fields without a catalog field ID (null or not positive) are reported
                    // here.
                    if ((contractField.CatalogFieldID ?? 0) <= 0)
                    {
                        // The field is looked up by FieldID within its own group. If it is not
                        // found there, the row adds nothing to the score.
                        var fieldName = fieldGroupA.Fields.FirstOrDefault(f => f.EntryId == contractField.FieldID);
                        if (fieldName != null)
                        {
                            propertyMatch.PropertyName = fieldName.FieldName;

                            // A record counter other than -999999 is appended to the name, so a
                            // field "Amount" with counter 2 reads "Amount [2]". A null counter
                            // also passes the test and appends " []".
                            if (contractField.RecordCounter != -999999L || contractField.RecordCounter == null)
                            {
                                propertyMatch.PropertyName += " [" + contractField.RecordCounter + "]";
                            }

                            // date
                            if (contractField.Field.FieldType == 3)
                            {
                                // The stored value is read as an eight-digit year, month, day
                                // string. Characters 0 to 3 give the year, 4 and 5 the month, 6
                                // and 7 the day. The date is then shown in the culture's short
                                // date pattern.
                                int year = int.Parse(contractField.FieldValue.Substring(0, 4));
                                int month = int.Parse(contractField.FieldValue.Substring(4, 2));
                                int day = int.Parse(contractField.FieldValue.Substring(6, 2));
                                DateTime fieldDate = new DateTime(year, month, day);
                                propertyMatch.PropertyValue = fieldDate.ToString(pattern);
                            }
                            else
                            {
                                propertyMatch.PropertyValue = contractField.FieldValue;
                            }
                            // Each matching field adds a fixed 70. A contract with three matching
                            // field rows gains 210 from this section.
                            propertyMatch.MatchScore = 70;
                            itemMatch.PropertyMatches.Add(propertyMatch);
                            itemMatch.MatchScore += 70;
                        }
                    }
                }	// foreach (var contractField 

                // add match item to items
                if (itemMatch != null && !itemsMatch.Any(n => n.ID == itemMatch.ID))
                {
                    itemsMatch.Add(itemMatch);
                }

                newFilteredFieldsSteps.Select(cf => cf.ContractID).Distinct().ToList();
            }

            // Status IDs whose name contains the phrase, compared case-insensitively. They are
            // used both in the query filter and in scoring below.
            StatusRepository statusRepo = new StatusRepository();
            var statusesNames = statusRepo.GetStatusNames();
            List<long> statusIDs = statusesNames.Where(stp => stp.Value.ToLower().Contains(SearchPhrase.ToLower())).Select(stp => stp.Key).ToList();

            ItemTypeRepository itemTypeRepo = new ItemTypeRepository();
            var itemTypeDescShortNames = itemTypeRepo.GetItemTypeAndCategoryModels();
            // Contract type IDs whose short description contains the phrase, with a null
            // description treated as empty. The same list is checked against a contract's own type
            // and against its parent type, which is scored as the category.
            List<long> itemTypeIDs = itemTypeDescShortNames.Where(stp => (stp.DescShort ?? "").ToLower().Contains(SearchPhrase.ToLower())).Select(stp => stp.ContractTypeID).ToList();

            // search on contracts
            #region Contracts
            {
                IQueryable<CyleFen.Contract> newFilteredContractsSteps1 = null;
                // Contract scoping as in the empty-phrase case, with no field group visibility
                // rule.
                if (categoryID > 0)
                {
                    newFilteredContractsSteps1 =
                                (from c in context.Contracts
                                 where c.ContractType.ParentContractTypeID == (long?)categoryID
                                     && c.ContractUsers.Any(cu => cu.UserID == UserID)
                                 select c);
                }
                else
                {
                    newFilteredContractsSteps1 =
                                          (from c in context.Contracts
                                           where (c.ContractType.IsCatalog == null || c.ContractType.IsCatalog == false)
                                               && c.ContractUsers.Any(cu => cu.UserID == UserID)
                                           select c);
                }

                // The database filter keeps a contract if its name or description contains the
                // phrase, or if its status, type or parent type is among the matched IDs. The
                // scoring below then tests each of these again in memory, case-insensitively.
                newFilteredContractsSteps1 = newFilteredContractsSteps1.Where(ct => ct.Name.Contains(SearchPhrase) || ct.Description.Contains(SearchPhrase) || statusIDs.Contains((long)ct.StatusID)
                                        || itemTypeIDs.Contains(ct.ContractTypeID) || itemTypeIDs.Contains((long)ct.ContractType.ParentContractTypeID));


                // Each contract either reuses the entry created in an earlier section or gets a
                // new one appended.
                foreach (var contract in newFilteredContractsSteps1)
                {
                    itemMatch = null;
                    if (itemsMatch != null)
                    {
                        if (itemsMatch.Any(i => i.ID == contract.ContractID))
                        {
                            itemMatch = itemsMatch.First(i => i.ID == contract.ContractID);
                        }
                    }
                    if (itemMatch == null)
                    {
                        itemMatch = new SearchItemMatch();
                        itemMatch.ID = contract.ContractID;
                        itemMatch.Title = contract.Name;
                        itemsMatch.Add(itemMatch);
                    }

                    // Regex.Escape makes the phrase match literally, and both sides are
                    // lowercased, so the count is a case-insensitive count of occurrences. A name
                    // containing the phrase twice scores 120; a single occurrence scores 100.
                    if (contract.Name != null && contract.Name.ToLower().Contains(SearchPhrase.ToLower()))
                    {
                        int occurrences = Regex.Matches(contract.Name.ToLower(), Regex.Escape(SearchPhrase.ToLower())).Count;
                        int matchScoreBonus = occurrences > 1 ? 120 : 100;
                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch { GroupName = RscFieldNames.Contract_tab_Properties, PropertyName = RscFieldNames.ContractName, PropertyValue = contract.Name, MatchScore = matchScoreBonus });
                        itemMatch.MatchScore += matchScoreBonus;

                    }

                    // Description hits score 100 when the phrase occurs more than once and 90
                    // otherwise, counted the same way as for the name.
                    if (contract.Description != null && contract.Description.ToLower().Contains(SearchPhrase.ToLower()))
                    {
                        int occurrences = Regex.Matches(contract.Description.ToLower(), Regex.Escape(SearchPhrase.ToLower())).Count;
                        int matchScoreBonus = occurrences > 1 ? 100 : 90;
                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch { GroupName = RscFieldNames.Contract_tab_Properties, PropertyName = RscFieldNames.Description, PropertyValue = contract.Description, MatchScore = matchScoreBonus });
                        itemMatch.MatchScore += matchScoreBonus;
                    }

                    // Shared by the status, type and category checks. The first of them to match
                    // scores 90 and each later one scores 80. A contract matching on status and
                    // type therefore gains 90 + 80 = 170.
                    bool statusWasVisited = false;
                    if (contract.StatusID != null && statusIDs.Contains((long)contract.StatusID))
                    {
                        int statusScore;
                        if (statusWasVisited)
                        {
                            statusScore = 80;
                        }
                        else
                        {
                            statusScore = 90;
                        }
                        statusWasVisited = true;

                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch
                        {
                            GroupName = RscFieldNames.Contract_tab_Properties,
                            PropertyName = RscFieldNames.Status,
                            PropertyValue = statusesNames.First(stp => stp.Key == contract.StatusID).Value,
                            MatchScore = statusScore
                        });
                        itemMatch.MatchScore += statusScore;
                    }

                    // A match on the contract's own type follows the same rule: 90 if neither
                    // status nor type matched before, 80 otherwise.
                    if (itemTypeIDs.Contains(contract.ContractTypeID))
                    {
                        int typeScore;
                        if (statusWasVisited)
                        {
                            typeScore = 80;
                        }
                        else
                        {
                            typeScore = 90;
                        }

                        statusWasVisited = true;

                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch
                        {
                            GroupName = RscFieldNames.Contract_tab_Properties,
                            PropertyName = RscFieldNames.ContractType,
                            PropertyValue = itemTypeDescShortNames.First(stp => stp.ContractTypeID == contract.ContractTypeID).DescShort,
                            MatchScore = typeScore
                        });
                        itemMatch.MatchScore += typeScore;
                    }

                    // The parent type is checked only when it is present. Its description is shown
                    // as the category, found in the same type list that produced itemTypeIDs.
                    if (contract.ContractType.ParentContractTypeID != null && itemTypeIDs.Contains((long)contract.ContractType.ParentContractTypeID))
                    {
                        int categoryScore;
                        if (statusWasVisited)
                        {
                            categoryScore = 80;
                        }
                        else
                        {
                            categoryScore = 90;
                        }

                        statusWasVisited = true;

                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch
                        {
                            GroupName = RscFieldNames.Contract_tab_Properties,
                            PropertyName = RscFieldNames.Category,
                            PropertyValue = itemTypeDescShortNames.First(stp => stp.ContractTypeID == contract.ContractType.ParentContractTypeID).DescShort,
                            MatchScore = categoryScore
                        });
                        itemMatch.MatchScore += categoryScore;
                    }
                }	// foreach (var )

                // The ID projection sends one more query to the database, and the list it returns
                // is not assigned to anything.
                newFilteredContractsSteps1.Select(cf => cf.ContractID).ToList();
            }
            #endregion //Contracts

            // search on events
            #region Events
            {
                // Find event types that match
                EventTypeRepository eventTypeRepo = new EventTypeRepository();
                // Event types whose name contains the phrase, compared case-insensitively. They
                // widen the activity filter and are scored as their own property.
                var eventTypeNames = eventTypeRepo.GetEventTypesNames();

                List<long> eventTypeIDs = eventTypeNames.Where(stp => stp.Value.ToLower().Contains(SearchPhrase.ToLower())).Select(stp => stp.Key).ToList();

                IQueryable<CyleFen.ContractActivity> newFilteredContractsSteps9 = null;
                // Activities are scoped through their contract, in the same way as contracts
                // themselves.
                if (categoryID > 0)
                {
                    newFilteredContractsSteps9 =
                                (from c in context.ContractActivities
                                 where c.Contract.ContractType.ParentContractTypeID == (long?)categoryID
                                        && c.Contract.ContractUsers.Any(cu => cu.UserID == UserID)
                                 select c);
                }
                else
                {
                    newFilteredContractsSteps9 =
                                          (from c in context.ContractActivities
                                           where ((c.Contract.ContractType.IsCatalog == null || c.Contract.ContractType.IsCatalog == false)
                                               && c.Contract.ContractUsers.Any(cu => cu.UserID == UserID)
                                               )
                                           select c);
                }

                // A date phrase also matches activities whose start equals the parsed date
                // exactly, with its time of day set to zero.
                if (searchPhraseIsDate)
                {
                    newFilteredContractsSteps9 = newFilteredContractsSteps9.Where(ct => eventTypeIDs.Contains((long)ct.EventTypeID)
                        || ct.ActivityName.Contains(SearchPhrase)
                        || ct.ActivityDescription.Contains(SearchPhrase)
                        || ct.ActivityStart == dateSearchPhrase);
                }
                else
                {
                    newFilteredContractsSteps9 = newFilteredContractsSteps9.Where(ct => eventTypeIDs.Contains((long)ct.EventTypeID)
                        || ct.ActivityName.Contains(SearchPhrase)
                        || ct.ActivityDescription.Contains(SearchPhrase));
                }


                // Each matching activity adds to its contract's entry, so a contract with several
                // matching activities gathers points from each of them.
                foreach (var contractActivity in newFilteredContractsSteps9)
                {
                    itemMatch = null;
                    if (itemsMatch != null)
                    {
                        if (itemsMatch.Any(i => i.ID == contractActivity.Contract.ContractID))
                        {
                            itemMatch = itemsMatch.First(i => i.ID == contractActivity.Contract.ContractID);
                        }
                    }
                    if (itemMatch == null)
                    {
                        itemMatch = new SearchItemMatch();
                        itemMatch.ID = contractActivity.Contract.ContractID;
                        itemMatch.Title = contractActivity.Contract.Name;
                        itemsMatch.Add(itemMatch);
                    }

                    // The compound name adds the type, when the activity has one named in the user's language,
                    // only when it differs from the activity name, for example "Renewal (Notice, 03/15/2024)".
                    string eventTypeName = eventTypeNames.FirstOrDefault(s => s.Key == contractActivity.EventTypeID).Value;
                    // The start date uses the culture's short date pattern, and that compound text
                    // is the displayed value for every activity hit below.
                    string compoundActivityName = contractActivity.ActivityName + " (" + (eventTypeName != null && eventTypeName != contractActivity.ActivityName ? eventTypeName + ", " : "") + contractActivity.ActivityStart.ToString(pattern) + ")";
                    // Name and description hits score 100 when the phrase occurs more than once
                    // and 90 otherwise. Occurrences are counted case-insensitively as literal
                    // text.
                    if (contractActivity.ActivityName != null && contractActivity.ActivityName.ToLower().Contains(SearchPhrase.ToLower()))
                    {
                        int occurrences = Regex.Matches(contractActivity.ActivityName.ToLower(), Regex.Escape(SearchPhrase.ToLower())).Count;
                        int noteStartsWithCheck = occurrences > 1 ? 100 : 90;
                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch { GroupName = RscFieldNames.Contract_tab_Events, PropertyName = RscFieldNames.ActivityName, PropertyValue = compoundActivityName, MatchScore = noteStartsWithCheck });
                        itemMatch.MatchScore += noteStartsWithCheck;
                    }

                    if (contractActivity.ActivityDescription != null && contractActivity.ActivityDescription.ToLower().Contains(SearchPhrase.ToLower()))
                    {
                        int occurrences = Regex.Matches(contractActivity.ActivityDescription.ToLower(), Regex.Escape(SearchPhrase.ToLower())).Count;
                        int noteStartsWithCheck = occurrences > 1 ? 100 : 90;
                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch { GroupName = RscFieldNames.Contract_tab_Events, PropertyName = RscFieldNames.ActivityDescription, PropertyValue = compoundActivityName + ": " + contractActivity.ActivityDescription, MatchScore = noteStartsWithCheck });
                        itemMatch.MatchScore += noteStartsWithCheck;
                    }

                    // An event type match and an exact start date match each add a flat 90,
                    // regardless of how many times the phrase occurs.
                    if (contractActivity.EventTypeID.HasValue && eventTypeIDs.Contains((long)contractActivity.EventTypeID))
                    {
                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch { GroupName = RscFieldNames.Contract_tab_Events, PropertyName = RscFieldNames.EventTypeName, PropertyValue = compoundActivityName, MatchScore = 90 });
                        itemMatch.MatchScore += 90;
                    }

                    if (searchPhraseIsDate && contractActivity.ActivityStart == dateSearchPhrase)
                    {
                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch { GroupName = RscFieldNames.Contract_tab_Events, PropertyName = RscFieldNames.ActivityStart, PropertyValue = compoundActivityName, MatchScore = 90 });
                        itemMatch.MatchScore += 90;
                    }
                }	// foreach (var )

                // The ID projection runs as its own query, and the list it returns is not assigned
                // to anything.
                newFilteredContractsSteps9.Select(cf => cf.ContractID).ToList();
            }
            #endregion //Events

            // search on docs
            #region Documents
            {
                IQueryable<CyleFen.ContractDoc> newFilteredContractsSteps5 = null;
                // Documents are scoped through their contract, in the same way as events.
                if (categoryID > 0)
                {
                    newFilteredContractsSteps5 =
                                (from c in context.ContractDocs
                                 where c.Contract.ContractType.ParentContractTypeID == (long?)categoryID
                                        && c.Contract.ContractUsers.Any(cu => cu.UserID == UserID)
                                 select c);
                }
                else
                {
                    newFilteredContractsSteps5 =
                                          (from c in context.ContractDocs
                                           where ((c.Contract.ContractType.IsCatalog == null || c.Contract.ContractType.IsCatalog == false)
                                               && c.Contract.ContractUsers.Any(cu => cu.UserID == UserID)
                                               )
                                           select c);
                }

                // The query lowercases both the document name and the description together with
                // the phrase. The in-memory checks below therefore test the same condition.
                newFilteredContractsSteps5 = newFilteredContractsSteps5.Where(ct => ct.DocName.ToLower().Contains(SearchPhrase.ToLower()) || ct.DocDescription.ToLower().Contains(SearchPhrase.ToLower()));

                // Each matching document reuses or creates its contract's entry, and its hits add
                // to that contract's total.
                foreach (var contractDoc in newFilteredContractsSteps5)
                {
                    itemMatch = null;

                    if (itemsMatch != null)
                    {
                        if (itemsMatch.Any(i => i.ID == contractDoc.Contract.ContractID))
                        {
                            itemMatch = itemsMatch.First(i => i.ID == contractDoc.Contract.ContractID);
                        }
                    }
                    if (itemMatch == null)
                    {
                        itemMatch = new SearchItemMatch();
                        itemMatch.ID = contractDoc.Contract.ContractID;
                        itemMatch.Title = contractDoc.Contract.Name;
                        itemsMatch.Add(itemMatch);
                    }

                    // Occurrences are counted literally and case-insensitively. More than one
                    // occurrence scores 100; a single occurrence scores 90.
                    if (contractDoc.DocName != null && contractDoc.DocName.ToLower().Contains(SearchPhrase.ToLower()))
                    {
                        int occurrences = Regex.Matches(contractDoc.DocName.ToLower(), Regex.Escape(SearchPhrase.ToLower())).Count;
                        int noteStartsWithCheck = occurrences > 1 ? 100 : 90;
                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch { GroupName = RscFieldNames.Contract_tab_AttachedDocuments, PropertyName = RscFieldNames.DocName, PropertyValue = contractDoc.DocName, MatchScore = noteStartsWithCheck });
                        itemMatch.MatchScore += noteStartsWithCheck;
                    }

                    // A description hit is scored the same way and records the description text as
                    // the displayed value.
                    if (contractDoc.DocDescription != null && contractDoc.DocDescription.ToLower().Contains(SearchPhrase.ToLower()))
                    {
                        int occurrences = Regex.Matches(contractDoc.DocDescription.ToLower(), Regex.Escape(SearchPhrase.ToLower())).Count;
                        int noteStartsWithCheck = occurrences > 1 ? 100 : 90;
                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch { GroupName = RscFieldNames.Contract_tab_AttachedDocuments, PropertyName = RscFieldNames.DocName, PropertyValue = contractDoc.DocDescription, MatchScore = noteStartsWithCheck });
                        itemMatch.MatchScore += noteStartsWithCheck;
                    }
                }	// foreach (var )

                // The ID projection runs as its own query, and the list it returns is not assigned
                // to anything.
                newFilteredContractsSteps5.Select(cf => cf.ContractID).ToList();
            }
            #endregion //Documents

            // search on authorized users and user roles
            #region UsersRoles
            {
                // implicit OR
                RoleRepository roleRepository = new RoleRepository();
                // Roles whose name contains the phrase, compared case-insensitively, combined with
                // the user IDs found earlier.
                var roleNames = roleRepository.GetRoleNames();
                List<long> roleIDs = roleNames.Where(stp => stp.Value.ToLower().Contains(SearchPhrase.ToLower())).Select(stp => stp.Key).ToList();

                IQueryable<CyleFen.ContractUser> newFilteredContractsSteps6 = null;
                // This query reads ContractUsers rows on contracts the calling user can access.
                // Each row is tested against the matched users and roles.
                if (categoryID > 0)
                {
                    newFilteredContractsSteps6 =
                                (from c in context.ContractUsers
                                 where c.Contract.ContractType.ParentContractTypeID == (long?)categoryID
                                        && c.Contract.ContractUsers.Any(cu => cu.UserID == UserID)
                                 select c);
                }
                else
                {
                    newFilteredContractsSteps6 =
                                          (from c in context.ContractUsers
                                           where ((c.Contract.ContractType.IsCatalog == null || c.Contract.ContractType.IsCatalog == false)
                                               && c.Contract.ContractUsers.Any(cu => cu.UserID == UserID))
                                           select c);
                }

                // A row is kept if its user or its role matched, so one row can produce both a
                // user hit and a role hit.
                newFilteredContractsSteps6 = newFilteredContractsSteps6.Where(ct => userIDs.Contains(ct.UserID) || roleIDs.Contains(ct.RoleID));

                // Each kept row adds to its contract's entry. A contract with two matching users
                // gains points twice.
                foreach (var contractUser in newFilteredContractsSteps6)
                {
                    itemMatch = null;

                    if (itemsMatch != null)
                    {
                        if (itemsMatch.Any(i => i.ID == contractUser.Contract.ContractID))
                        {
                            itemMatch = itemsMatch.First(i => i.ID == contractUser.Contract.ContractID);
                        }
                    }
                    if (itemMatch == null)
                    {
                        itemMatch = new SearchItemMatch();
                        itemMatch.ID = contractUser.Contract.ContractID;
                        itemMatch.Title = contractUser.Contract.Name;
                        itemsMatch.Add(itemMatch);
                    }
                    // The recorded property match carries 50, while the contract's total grows by
                    // 90 for each row, so a user hit plus a role hit adds 180.
                    if (userIDs.Contains(contractUser.UserID))
                    {
                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch { GroupName = RscFieldNames.Contract_tab_AuthorizedEntities, PropertyName = RscFieldNames.UserName, PropertyValue = usersNames.First(stp => stp.Key == contractUser.UserID).Value, MatchScore = 50 });
                        itemMatch.MatchScore += 90;
                    }
                    // The role name shown comes from the same role lookup that produced roleIDs.
                    if (roleIDs.Contains(contractUser.RoleID))
                    {
                        itemMatch.PropertyMatches.Add(new SearchPropertyMatch { GroupName = RscFieldNames.Contract_tab_AuthorizedEntities, PropertyName = RscFieldNames.UserRole, PropertyValue = roleNames.First(stp => stp.Key == contractUser.RoleID).Value, MatchScore = 50 });
                        itemMatch.MatchScore += 90;
                    }
                }	// foreach (var )

                // The ID projection runs as its own query, and the list it returns is not assigned
                // to anything.
                newFilteredContractsSteps6.Select(cf => cf.ContractID).ToList();
            }
            #endregion //UsersRoles


            // Finds contract fields whose stored value is the ID of a catalog record whose text
            // contains the phrase.
            IQueryable<CyleFen.ContractField> newfieldsFilteredStep2 = null;
            // search on field
            #region Fields
            {
                // apply catalogs global filter if fields value are catalog codes
                // spot field values that match catalogRecordIds
                List<string> catalogRecordIdsForSearch =
                    catalogRecordIDs.Where(x => (x.Text ?? "").ToLower().Contains(SearchPhrase.ToLower()))
                    .Select(x => x.ID.ToString())
                    .ToList();


                // Field scoping here checks the category or the catalog flag, and the user's
                // ContractUsers row.
                if (categoryID > 0)
                {
                    newfieldsFilteredStep2 =
                                (from c in context.ContractFields
                                 where c.Contract.ContractType.ParentContractTypeID == (long?)categoryID
                                     && c.Contract.ContractUsers.Any(cu => cu.UserID == UserID)
                                 select c);
                }
                else
                {
                    newfieldsFilteredStep2 =
                                          (from c in context.ContractFields
                                           where ((c.Contract.ContractType.IsCatalog == null || c.Contract.ContractType.IsCatalog == false)
                                               && c.Contract.ContractUsers.Any(cu => cu.UserID == UserID)
                                               )
                                           select c);
                }



                // A field matches only when its whole stored value equals one of the collected
                // IDs; a substring is not enough.
                newfieldsFilteredStep2 = newfieldsFilteredStep2.Where(cf => catalogRecordIdsForSearch.Contains(cf.FieldValue));

                // As in the first field section, rows arrive grouped by contract. The entry for a
                // contract is looked up or created only when the contract ID changes.
                long previosInheritedContractID = -1;
                var orderedFields = newfieldsFilteredStep2.OrderBy(cf => cf.ContractID).ThenBy(cf => cf.RecordCounter);
                foreach (var contractField in orderedFields)
                {

                    // Rows whose field group is not among the loaded item field group models are
                    // skipped.
                    var fieldGroupA = fieldGroupsF.FirstOrDefault(f => f.EntryId == contractField.FieldGroupID);
                    if (fieldGroupA == null)
                    {
                        continue;
                    }

                    SearchPropertyMatch propertyMatch = new SearchPropertyMatch();
                    if (contractField.ContractID != previosInheritedContractID)
                    {
                        itemMatch = null;
                        if (itemsMatch != null)
                        {
                            if (itemsMatch.Any(i => i.ID == contractField.ContractID))
                            {
                                itemMatch = itemsMatch.First(i => i.ID == contractField.ContractID);
                            }
                        }
                        if (itemMatch == null)
                        {
                            itemMatch = new SearchItemMatch();
                            itemMatch.ID = contractField.ContractID;
                            itemMatch.Title = contractField.Contract.Name;
                            itemsMatch.Add(itemMatch);
                        }
                        previosInheritedContractID = contractField.ContractID;
                    }
                    propertyMatch.GroupName = fieldGroupA.FieldGroupName;

                    var fieldName = fieldGroupA.Fields.FirstOrDefault(f => f.EntryId == contractField.FieldID);
                    if (fieldName != null)
                    {
                        propertyMatch.PropertyName = fieldName.FieldName;

                        // The same record counter suffix rule applies as for plain field matches.
                        if (contractField.RecordCounter != -999999L || contractField.RecordCounter == null)
                        {
                            propertyMatch.PropertyName += " [" + contractField.RecordCounter + "]";
                        }

                        // The display value is the catalog text rather than the stored ID.
                        // The record is found by the stored ID, which the filter above matched
                        // against the catalog record IDs.
                        propertyMatch.PropertyValue = catalogRecordIDs.FirstOrDefault(x => x.ID.ToString() == contractField.FieldValue).Text;

                        // Each catalog-coded field hit adds a fixed 70, the same as a plain field
                        // value hit.
                        propertyMatch.MatchScore = 70;
                        itemMatch.PropertyMatches.Add(propertyMatch);
                        itemMatch.MatchScore += 70;
                    }
                }	// foreach (var contractField 

                // The last entry handled by the loop is appended only if its ID is not already
                // listed.
                if (itemMatch != null && !itemsMatch.Any(n => n.ID == itemMatch.ID))
                {
                    itemsMatch.Add(itemMatch);
                }

                // The ID projection runs as its own query, and the list it returns is not assigned
                // to anything.
                newfieldsFilteredStep2.Select(cf => cf.ContractID).ToList();
            }
            #endregion

            // Entries appear in the order contracts were first reached across the sections.
            // Callers that need a ranking must sort by MatchScore themselves.
            return itemsMatch;
        }
    }
}
