/*
 * Runs contract searches for a user and shapes their results: simple text search with scored
 * property matches, advanced field search with paging, catalog record search, and per-contract
 * file listings. A simple search splits the text into phrases, runs each phrase through the
 * contract store and, when licensed, the file index, then merges the hits by AND or OR. It filters
 * them by root entity type and view permission and pages them by score or title. Advanced search
 * asks the store for a page of IDs, may narrow or replace them with file-text hits, and fills the
 * shared Results list. File listings fill FilesResults from a list of earlier results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using AlveNia;
using BelneVio;
using System.Xml.Linq;
using BelneVio.Diagnostics;
using System.Globalization;
using System.ComponentModel.DataAnnotations;
using AlveNia.SystemTables;
using ValriBex;
using TopContractsStorage;
using CyviTo.Licence;
using LandaTra;
using TopContractsBLBase;
using JalbeLioBackend.Utility;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Configuration.Provider;
using System.Security.Cryptography.X509Certificates;

namespace AlbeRio
{
    /// <summary>
    /// Holds the detail lists of the most recent advanced or file search as public fields, so
    /// callers read Results or FilesResults from the same instance after the matching Run method
    /// has returned; each run replaces the list.
    /// </summary>
    public class ContractFinder
    {
        /// <summary>
        /// Replaced by each advanced search; one entry per returned ID that passes the root entity
        /// type check, in the order of the IDs.
        /// </summary>
        public List<ContractSearchResult> Results;

        /// <summary>
        /// Replaced by RunAdvSearchFilesWithContractIds; holds only contracts the current user may
        /// view.
        /// </summary>
        public List<ContractSearchFilesResult> FilesResults;

        private List<AlveNia.Contract> catalogRecords;

        /// <summary>
        /// Returns one page of scored matches together with the total number of matches before
        /// paging. skip is the number of items to pass over, not a page number, so skip 20 with
        /// pageSize 10 yields items 21 to 30.
        /// </summary>
        public KeyValuePair<List<SearchItemMatch>, int> RunSimpleSearch(InfoPipe InfoPipe, bool IsSearchInsideFiles, string SearchText = null, long categoryID = 0, int skip = 10, int pageSize = 10)
        {
            // Without the file-search licence module the file index is not searched, whatever the
            // caller asked for.
            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.SearchInsideFiles))
                IsSearchInsideFiles = false;
            List<SearchItemMatch> Contracts;
            // Raw matches carrying property matches and scores; the step below only filters them
            // and looks up titles, so scores are taken from here.
            Contracts = FindContracts(InfoPipe, IsSearchInsideFiles, SearchText, categoryID);
            List<SearchItemMatch> totalIds = new List<SearchItemMatch>();
            List<SearchItemMatch> ContractsWithChildAndRelated = new List<SearchItemMatch>();

            // A positive categoryID keeps only contracts of that root entity type; otherwise 0 is
            // passed and no type check is made.
            if (categoryID > 0)
            {
                ContractsWithChildAndRelated = getAllCategoryContractDetailForContractIds(InfoPipe, Contracts.Select(x => x.ID).ToList(), categoryID);
            }
            else
                ContractsWithChildAndRelated = getAllCategoryContractDetailForContractIds(InfoPipe, Contracts.Select(x => x.ID).ToList(), 0);

            // Walks the filtered list but adds the original scored match for each ID, so the title
            // and ID lookup does not replace the scores and property matches gathered by the
            // search.
            foreach (SearchItemMatch item in ContractsWithChildAndRelated.ToList())
            {
                SearchItemMatch c = Contracts.FirstOrDefault(x => x.ID == item.ID);
                // Sorts each contract's matched properties so the strongest match comes first when
                // they are shown.
                List<SearchPropertyMatch> propertyMatchs = c.PropertyMatches.OrderByDescending(x => x.MatchScore).ToList();
                c.PropertyMatches = propertyMatchs;
                totalIds.Add(c);
            }


            if (string.IsNullOrWhiteSpace(SearchText))
            {
                return new KeyValuePair<List<SearchItemMatch>, int>(totalIds.OrderBy(x => x.Title).Skip(skip).Take(pageSize).ToList(), totalIds.Count()); // Because we could not process the field searches, we did not assign any Match scores. Then we returned the ordered results
            }
            else
            {
                return new KeyValuePair<List<SearchItemMatch>, int>(totalIds.OrderByDescending(x => x.MatchScore).ThenBy(x => x.Title).Skip(skip).Take(pageSize).ToList(), totalIds.Count()); // Because we got scores after processing the field searches, we order reverse by Scores
            }
        }

        /// <summary>
        /// findContracts
        /// </summary>
        /// <param name="InfoPipe"></param>
        /// <param name="IsSearchInsideFiles"></param>
        /// <param name="SearchText"></param>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public List<SearchItemMatch> FindContracts(InfoPipe InfoPipe, bool IsSearchInsideFiles, string SearchText = null, long categoryID = 0)
        {            
            // Entry point for simple search: empty text runs a single unfiltered search, otherwise
            // each parsed phrase is searched separately and the hit lists are combined by
            // intersection (AND) or union (OR).
            string currentCultureIdentifier = InfoPipe.User.DefaultCultureIdentifier;
            List<SearchItemMatch> currentContracts = new List<SearchItemMatch>();

            Logger.WriteGeneralInformation("ContractFinder - FindContracts()", "Initializing search. CultureID=[{0}], SearchText=[{1}], IsSearchInsideFiles=[{2}], ",
                currentCultureIdentifier, SearchText, IsSearchInsideFiles);

            if (string.IsNullOrWhiteSpace(SearchText))
            {
                List<SearchItemMatch> allResults = findContracts(InfoPipe, IsSearchInsideFiles, SearchText, categoryID);
                return allResults;
            }

            List<string> disectedSearches = new List<string>();   // Need to run searches individually and combine the results based on whether they must satisfy all searches or some, as defined by the user
            bool andCondition = false;    // This is set to true for AND and false for OR
            // The helper fills both values; for non-empty text it resets andCondition, and a
            // phrase with an odd number of double quotes yields no parts, so the loop below does
            // not run and an empty list is returned.
            getDisectedSearches(SearchText, ref disectedSearches, ref andCondition);
            bool isFirstIteration = true;

            foreach (string searchPhrase in disectedSearches)
            {
                // Each phrase is a full search on its own, including file content when enabled.
                List<SearchItemMatch> tempItems = findContracts(InfoPipe, IsSearchInsideFiles, searchPhrase, categoryID);
                Logger.WriteGeneralVerbose("ContractFinder - FindContracts()", "Matching search phrase [{0}], the following contracts were found [{1}]", searchPhrase, string.Join(",", tempItems.Select(n => n.ID.ToString()).ToArray()));

                if (andCondition == false) // OR condition - just add the items to the rsults
                {
                    if (tempItems != null)
                        foreach (var tempItem in tempItems)
                        {
                            // Contracts are matched by ID; a contract found by a later phrase is
                            // appended, so results keep first-found order before paging.
                            if (!currentContracts.Any(ci => ci.ID == tempItem.ID))      // It wasnt there in the results before
                                currentContracts.Add(tempItem);     // so just add it
                            else                    // else add the propMatch entry.  This will cause existing items to receive higher rank with OR conditions since it is being matched with more properties
                            {
                                SearchItemMatch existingCurrentItem = currentContracts.FirstOrDefault(ci => ci.ID == tempItem.ID);


                                foreach (SearchPropertyMatch tempPropMatch in tempItem.PropertyMatches)
                                {
                                    // A property match is merged only when no match with the same
                                    // GroupName and PropertyName is already held, so the same
                                    // field matched by two phrases adds its score once.
                                    SearchPropertyMatch rValue = existingCurrentItem.PropertyMatches.FirstOrDefault(x => x.GroupName == tempPropMatch.GroupName && x.PropertyName == tempPropMatch.PropertyName);
                                    if (rValue == null)
                                    {
                                        existingCurrentItem.PropertyMatches.Add(tempPropMatch);
                                        // The score grows by each new property match; for example
                                        // a contract scoring 10 on a title match and then hit by a
                                        // second phrase on a different field worth 5 ends at 15
                                        // and ranks higher.
                                        existingCurrentItem.MatchScore += tempPropMatch.MatchScore;
                                    }
                                }
                            }          
                        }
                }
                else                    // AND Condition - need to drop existing items if the new results dont have them
                {
                    // The first phrase seeds the result set; every later phrase can only shrink
                    // it. If the first phrase finds nothing the set stays empty for all later
                    // phrases.
                    if (isFirstIteration && tempItems != null)
                    {
                        // In the first case, there will be no existing results to compare, so just add to results
                        currentContracts.AddRange(tempItems);
                        isFirstIteration = false;
                    }
                    else
                    {
                        isFirstIteration = false;
                        List<long> idsTemp = tempItems.Select(y => y.ID).ToList();
                        // Keeps only contracts found by every phrase so far; for example hits
                        // {1,2,3} then {2,3,4} leave {2,3}.
                        currentContracts.RemoveAll(x => !idsTemp.Contains(x.ID)); // Retain only those which are valid in both searches

                        if (tempItems == null)
                        {
                            return new List<SearchItemMatch>();
                        }
                        else if (tempItems.Count == 0)
                        {
                            //removed all the previous ones
                            return new List<SearchItemMatch>();
                        }
                        else //both outcomes are not null
                        {
                            foreach (var newMatch in tempItems)
                            {
                                // Contracts new in this phrase but absent from the set were just
                                // removed by the intersection, so only surviving contracts have
                                // their property matches merged.
                                SearchItemMatch matchFound = currentContracts.FirstOrDefault(x => x.ID == newMatch.ID);

                                if (matchFound != null)
                                {
                                    foreach (SearchPropertyMatch newPropMatch in newMatch.PropertyMatches)
                                    {
                                        SearchPropertyMatch rValue = matchFound.PropertyMatches.FirstOrDefault(x => x.GroupName == newPropMatch.GroupName && x.PropertyName == newPropMatch.PropertyName);
                                        if (rValue == null)
                                        {
                                            matchFound.PropertyMatches.Add(newPropMatch);
                                            matchFound.MatchScore += newPropMatch.MatchScore;
                                        }
                                    }
                                }
                            }
                        }

                        Logger.WriteGeneralVerbose("ContractFinder - FindContracts()", "After this iteration, the following contracts remain in results [{0}]", string.Join(",", currentContracts.Select(n => n.ID.ToString()).ToArray()));
                    }
                }
            }

            return currentContracts;
        }

        /// <summary>
        /// Splits user search text into phrases and sets andCondition true when a plus sign joins
        /// them. Text in double quotes stays one phrase; other text is split on spaces. For example
        /// "big house" + "red car" (with the quotes) yields big house and red car with AND, and red
        /// "big house" yields red and big house with OR.
        /// </summary>
        private void getDisectedSearches(string SearchPhrase, ref List<string> searchParts, ref bool andCondition)
        {
            List<string> tokens = new List<string>();
            // The caller's list is replaced, so parts never carry over from an earlier call.
            searchParts = new List<string>();
            // Empty text returns no parts and leaves andCondition as the caller set it.
            if (string.IsNullOrWhiteSpace(SearchPhrase)) return;

            andCondition = false;
            if (SearchPhrase.Contains('"'))
            {
                // An unbalanced quote count returns with no parts at all.
                if (SearchPhrase.Count(c => c == '"') % 2 == 1) return;

                // Splitting on quotes alternates text outside and inside quotes; a phrase that
                // starts or ends with a quote produces a blank first or last token, which is
                // removed so that positions line up.
                tokens = SearchPhrase.Split(new char[] { '"' }).ToList();
                if(string.IsNullOrWhiteSpace(tokens.First()))
                    tokens.Remove(tokens.First());
                if (string.IsNullOrWhiteSpace(tokens.Last()))
                    tokens.Remove(tokens.Last());

                // A single remaining token is one quoted phrase and is taken whole, spaces
                // included.
                if (tokens.Count == 1)
                {
                    searchParts.Add(tokens[0]);
                    return;
                }

                // Positions are counted from 1: when the phrase starts with a quote, odd positions
                // hold quoted text; when it does not, even positions do. Tokens at the other
                // positions are the connectors between quoted phrases.
                for (int i=1; i<=tokens.Count; i++)
                {
                    string tempString = tokens[i-1].Trim();
                    // For the quoted "big house" + "red car" the tokens are big house, the plus
                    // with its spaces, and red car, so positions 1 and 3 are added as phrases.
                    if ((i % 2) == 1 && SearchPhrase.TrimStart().First() == '"' || ((i % 2) == 0 && SearchPhrase.TrimStart().First() != '"'))
                    {
                        searchParts.Add(tempString);
                    }
                    else if(tempString.Trim() == "+")
                    {
                        // A connector made only of a plus sign switches the whole search to AND.
                        andCondition = true;
                    }
                    else if(!string.IsNullOrWhiteSpace(tempString))
                    {
                        //Only plus, only space or maybe space and plus in one
                        if(tempString.Contains('+'))
                        {
                            // Any plus in a connector makes the whole search AND, and the pieces
                            // between plus signs become phrases; blank pieces are removed at the
                            // end.
                            andCondition = true;
                            searchParts.AddRange(tempString.Split(new char[] { '+' }).ToList());
                        }
                        else if (tempString.Contains(""))
                        {
                            // Unquoted words next to quoted phrases each become their own phrase.
                            searchParts.AddRange(tempString.Split(new char[] { ' ' }).ToList());
                        }
                        else
                        {
                            searchParts.Add(tempString);
                        }
                        
                    }
                }
            }
            else if (SearchPhrase.Contains('+'))
            {
                // Without quotes, a plus anywhere makes every phrase required; each segment is
                // then split on spaces, so alpha+beta gamma yields alpha, beta and gamma, all
                // required.
                andCondition = true;
                tokens = SearchPhrase.Split(new char[] { '+' }).ToList();
                
                foreach (string temp in  tokens)
                {
                    if (!string.IsNullOrWhiteSpace(temp))
                    {
                        if (temp.Trim().Contains(""))
                        {
                            searchParts.AddRange(temp.Trim().Split(new char[] { ' ' }).ToList());
                        }
                        else
                        {
                            searchParts.Add(temp);
                        }
                    }
                }
            }
            else
            {
                // Plain text without quotes or plus signs becomes one phrase per space-separated
                // word, combined with OR.
                searchParts.AddRange(SearchPhrase.Trim().Split(new char[] { ' ' }).ToList());
            }

            // Remove any empty strings which might have come
            for (int i = searchParts.Count - 1; i >= 0; i--)
                if (string.IsNullOrWhiteSpace(searchParts[i]))
                    searchParts.RemoveAt(i);
        }

        /// <summary>
        /// Searches for one phrase: first contract fields through the contract store, then, when
        /// requested and the phrase is not blank, file contents, folding file hits into the field
        /// results as extra property matches.
        /// </summary>
        private List<SearchItemMatch> findContracts(InfoPipe InfoPipe, bool IsSearchInsideFiles, string SearchPhrase = null, long categoryID = 0)
        {
            string cultureOfUser = InfoPipe.User.DefaultCultureIdentifier;
            List<SearchItemMatch> Results = new List<SearchItemMatch>();

            Logger.WriteGeneralInformation("ContractFinder - findContracts()", "Running search. CultureID=[{0}], IsSearchInsideFiles=[{1}], SearchPhrase=[{2}],", cultureOfUser, IsSearchInsideFiles, SearchPhrase);

            Contracts cl = new Contracts();

            // The field search is given the user's ID and culture along with the category, so
            // these results come back already shaped as scored matches.
            Results = cl.AdvancedFindContractsOr(SearchPhrase, cultureOfUser, InfoPipe.User.ID.Value, null, categoryID);
            Logger.WriteGeneralVerbose("ContractFinder - findContracts()", "Search completed (without files). Contracts found=[{0}]", string.Join(",", Results.Select(n => n.ID.ToString()).ToArray()));

            List<TopContractsStorage.FileSearchResult> insideFilesContractList;
            insideFilesContractList = new List<TopContractsStorage.FileSearchResult>();
            if (IsSearchInsideFiles && !string.IsNullOrWhiteSpace(SearchPhrase))
            {
                insideFilesContractList = findContractsWithTextInFiles(SearchPhrase);
                Logger.WriteGeneralVerbose("ContractFinder - findContracts()", "Search continued with files. Contracts found at this stage=[{0}]", string.Join(",", insideFilesContractList.Select(n => n.ContractID.ToString()).ToArray()));

                foreach (TopContractsStorage.FileSearchResult insideFilesContract in insideFilesContractList)
                {
                    SearchPropertyMatch searchPropertyMatch = new SearchPropertyMatch();
                    // A file hit is recorded as a property match in the files-content group named
                    // after the document, with the file's search summary as its value.
                    searchPropertyMatch.GroupName = RscMain.FilesContent;
                    searchPropertyMatch.PropertyName = ContractDoc.GetDocNameByFileNameFileDiretory(insideFilesContract.ContractID, insideFilesContract.FileName);
                    searchPropertyMatch.PropertyValue = insideFilesContract.SearchSummary;
                    // File hits carry a fixed score of 30 per file.
                    searchPropertyMatch.MatchScore = 30;

                    // Contracts found only by their files are added just when the user may view
                    // them; a file hit on a contract already found by field search is appended to
                    // it without a further check.
                    if (!Results.Any(x => x.ID == insideFilesContract.ContractID))
                    {
                        if (Utils.UserCanViewContract(insideFilesContract.ContractID, InfoPipe))
                        {
                            SearchItemMatch sim = new SearchItemMatch();
                            sim.ID = insideFilesContract.ContractID;
                            // Contracts found only through files get their title looked up here,
                            // since the file index returns only IDs and file names.
                            sim.Title = Contract.GetContractNameByID(insideFilesContract.ContractID);
                            sim.PropertyMatches.Add(searchPropertyMatch);

                            Results.Add(sim);
                        }
                    }
                    else
                    {
                        SearchItemMatch sim = Results.FirstOrDefault(x => x.ID == insideFilesContract.ContractID);
                        sim.PropertyMatches.Add(searchPropertyMatch);
                    }
                }
            }

            return Results;
        }


        /// <summary>
        /// Lists the searchable fields of all field groups for a culture. Plain fields are listed
        /// under their own ID; a field with a linked entity is also expanded into one entry per
        /// default field of the linked contract type, each keeping the outer field's ID and group
        /// but the default field's type, with the default field's ID, group and the linked entity
        /// kept as Original and LinkedEntity values.
        /// </summary>
        public static List<FieldSearchItem> GetFieldsForSearch(string CultureID)
        {
            SysTableCommonManager mgr = new SysTableCommonManager();

            List<SysTableEntryBaseOfBase> values = mgr.GetSystemTable(SysTables.Fields, CultureID, false, true, false);

            List<FieldSearchItem> items = new List<FieldSearchItem>();
            foreach (FieldGroup group in values.Cast<FieldGroup>())
            {
                foreach (Field f in group.GroupFields.Entries)
                {
                    // Entity-link fields are not listed as plain fields; they are searched only
                    // through their expanded default fields below.
                    if (f.FieldType != (long)FieldTypes.EntityLink)
                        items.Add(new FieldSearchItem() { FieldID = Convert.ToInt64(f.ID), FieldType = (int)f.FieldType, FieldGroupId = f.FieldGroupID });
                    // This check is separate from the type check above, so a field of another type
                    // that has a linked entity yields both a plain entry and expanded entries.
                    if ((Convert.ToInt64(f.LinkedEntityID)) != 0)
                    {
                        List<ContractTypesFieldsToCreateDefaultDto> createDefaults = ContractTypesFieldsToCreateDefault.GetDefaultFieldsDTOByContractTypeID(f.LinkedEntityID);
                        foreach (var item in createDefaults)
                        {
                            Field defaultField = Field.GetFieldByID(item.FieldID);
                            // Several entries can share one FieldID here; OriginalFieldID tells
                            // them apart.
                            items.Add(new FieldSearchItem() { FieldID = Convert.ToInt64(f.ID), FieldType = (int)defaultField.FieldType, FieldGroupId = f.FieldGroupID, OriginalFieldID = Convert.ToInt64(item.FieldID), OriginalFieldGroupID = defaultField.FieldGroupID, LinkedEntityID = Convert.ToInt64(f.LinkedEntityID) });
                        }
                    }
                }
            }

            return items;
        }


        /// <summary>
        /// Same listing and expansion as the culture-only overload, but the field table is read for
        /// the given category.
        /// </summary>
        public static List<FieldSearchItem> GetFieldsForSearch(long categoryID, string CultureID)
        {
            SysTableCommonManager mgr = new SysTableCommonManager();

            List<FieldSearchItem> items = new List<FieldSearchItem>();
            List<SysTableEntryBaseOfBase> values = mgr.GetSystemTable(SysTables.Fields, categoryID, CultureID, false, true, false);
            foreach (FieldGroup group in values.Cast<FieldGroup>())
            {
                foreach (Field f in group.GroupFields.Entries)
                {
                    if (f.FieldType != (long)FieldTypes.EntityLink)
                        items.Add(new FieldSearchItem() { FieldID = Convert.ToInt64(f.ID), FieldType = (int)f.FieldType, FieldGroupId = f.FieldGroupID });
                    if ((Convert.ToInt64(f.LinkedEntityID)) != 0)
                    {
                        List<ContractTypesFieldsToCreateDefaultDto> createDefaults = ContractTypesFieldsToCreateDefault.GetDefaultFieldsDTOByContractTypeID(f.LinkedEntityID);
                        foreach (var item in createDefaults)
                        {
                            Field defaultField = Field.GetFieldByID(item.FieldID);
                            items.Add(new FieldSearchItem() { FieldID = Convert.ToInt64(f.ID), FieldType = (int)defaultField.FieldType, FieldGroupId = f.FieldGroupID, OriginalFieldID = Convert.ToInt64(item.FieldID), OriginalFieldGroupID = defaultField.FieldGroupID, LinkedEntityID = Convert.ToInt64(f.LinkedEntityID) });
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Runs an advanced search and returns one page of contract IDs with the total count, also
        /// filling Results with details for those IDs. Throws when the advanced search module is
        /// not licensed.
        /// </summary>
        public KeyValuePair<List<long>, int> RunAdvancedSearch(AdvanceSearchPhrase AdvancedSearchPhrase, InfoPipe InfoPipe, AdvancedSearchPagingModel model)
        {
            // Check License
            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.AdvancedSearch))
                throw new ExceptionDataContractReadLicenseExpired();

            // Checking Licenses if user doesn't have no files module
            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.SearchInsideFiles))
            {
                // Clearing the file text turns off file search in FindContracts for users without
                // that module.
                model.SearchInsideFilesText = null;
            }
            // Checking Licenses if user doesn't have Alerts Module
            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.Alerts))
            {
                // Alert criteria are dropped for users without the alerts module, so the search
                // ignores them instead of failing.
                AdvancedSearchPhrase.AlertDate = null;
                AdvancedSearchPhrase.AlertDateFromSliding = null;
                AdvancedSearchPhrase.AlertDateToSliding = null;
                AdvancedSearchPhrase.RecipientID = null;
            }

            // Results is reset first so an exception later does not leave the previous search's
            // details in place.
            Results = new List<ContractSearchResult>();

            KeyValuePair<List<long>, int> ids = FindContracts(AdvancedSearchPhrase, InfoPipe.User.ID.Value, InfoPipe.User.DefaultCultureIdentifier, model);
            // Only IDs of the model's root entity type get a Results entry, so Results can hold
            // fewer entries than the returned ID list while the returned count is unchanged.
            getContractDetailForContractIds(InfoPipe, ids.Key, model.rootEntityTypeID);
            return ids;
        }

        /// <summary>
        /// Builds a page of title matches for given IDs with no type filter and no scores, ordered
        /// by ID; the count is of all viewable-or-public entries before paging.
        /// </summary>
        public KeyValuePair<List<SearchItemMatch>, int> RunSimpleSearchWithContractIds(List<long> ContractIDs, InfoPipe InfoPipe, int skip = 10, int pageSize = 10)
        {
            List<SearchItemMatch> ContractsWithChildAndRelated = new List<SearchItemMatch>();

            ContractsWithChildAndRelated = getAllCategoryContractDetailForContractIds(InfoPipe, ContractIDs);
            return new KeyValuePair<List<SearchItemMatch>, int>(ContractsWithChildAndRelated.OrderBy(x => x.ID).Skip(skip).Take(pageSize).ToList(), ContractsWithChildAndRelated.Count());
        }

        /// <summary>
        /// Runs the store's advanced AND search, then applies any file text. When file text is
        /// given the returned total is the size of the final list, otherwise it is the total
        /// reported by the store.
        /// </summary>
        public KeyValuePair<List<long>, int> FindContracts(AdvanceSearchPhrase AdvancedSearchPhrase, long UserID, string cultureOfUser, AdvancedSearchPagingModel model)
        {
            bool SearchInsideFiles = false;
            if (!string.IsNullOrEmpty(model.SearchInsideFilesText))
            {
                SearchInsideFiles = true;
            }

            Contracts cl = new Contracts();                     

            // The store also records how many field criteria were set, read below as
            // SearchParamsCount to decide how file hits combine with field hits.
            KeyValuePair<List<long>, int> ids = cl.AdvancedFindContractsAnd(AdvancedSearchPhrase, SearchInsideFiles, model, cultureOfUser, UserID);
            // With only file text the field search gave every item: the file hits make up the result then.
            List<long> FinalList = SearchInsideFiles && cl.SearchParamsCount == 0 ? new List<long>() : ids.Key;
            if (!string.IsNullOrEmpty(model.SearchInsideFilesText))
            {
                // With field criteria the file hits narrow FinalList; with none the file hits fill
                // the emptied list.
                findContractsForSearchInsideFiles(model.SearchInsideFilesText, SearchType.Advanced,cl.SearchParamsCount,ref FinalList);
            }
            return new KeyValuePair<List<long>, int>(FinalList, SearchInsideFiles ? FinalList.Count : ids.Value);
        }


        /// <summary>
        /// Combines file-text hits for each parsed phrase into contractIDs. With field criteria
        /// present each phrase intersects the list, so a contract must match every phrase; with
        /// none each phrase's hits are added. The parsed AND/OR flag is not used here. For example
        /// IDs [5,7,9] with phrase hits [7,9,12] then [9] end as [9].
        /// </summary>
        private void findContractsForSearchInsideFiles(string SearchText, SearchType searchType, int SearchParamsCount, ref List<long> contractIDs)
        {
            List<string> disectedSearches = new List<string>();   // Need to run searches individually and combine the results based on whether they must satisfy all searches or some, as defined by the user
            bool andCondition = false;    // This is set to true for AND and false for OR
            getDisectedSearches(SearchText, ref disectedSearches, ref andCondition);

            foreach (string searchPhrase in disectedSearches)
            {
                List<TopContractsStorage.FileSearchResult> tempIDs = findContractsWithTextInFiles(searchPhrase);
                // A null hit list counts as no hits, so in the intersecting case it empties the
                // list.
                if (tempIDs == null) tempIDs = new List<TopContractsStorage.FileSearchResult>();

                switch (searchType)
                {
                    case SearchType.Advanced:
                        if (SearchParamsCount>0)
                        {
                            Logger.WriteGeneralVerbose("ContractFinder - findContractsForSearchInsideFiles()", "Performed Advanced-Search for files with text=[{0}], including {1} additional search-parameter-values. Following contracts were found: [{2}]",
                                searchPhrase, SearchParamsCount, string.Join(",", tempIDs.Select(n => n.ContractID.ToString()).ToArray()));

                            contractIDs = contractIDs.Intersect(tempIDs.Select(x => x.ContractID)).ToList();
                        }
                        else                            
                        {
                            Logger.WriteGeneralVerbose("ContractFinder - findContractsForSearchInsideFiles()", "Performed Advanced-Search for files with only text=[{0}]. Following contracts were found: [{1}]",
                                searchPhrase, string.Join(",", tempIDs.Select(n => n.ContractID.ToString()).ToArray()));

                            // Several phrases or files can return the same contract; duplicates
                            // are removed after the loop.
                            contractIDs.AddRange(tempIDs.Select(x => x.ContractID));
                        }
                        break;
                    // Simple searches do not change the list here.
                    case SearchType.Simple:
                        break;
                    default:
                        break;

                }
            }

            // Remove duplicates once more
            contractIDs = contractIDs.Distinct().ToList();
            Logger.WriteGeneralVerbose("ContractFinder - findContractsForSearchInsideFiles()", "After reducing list, Contract found = [{0}]",
                                 string.Join(",", contractIDs.Select(n => n.ToString()).ToArray()));
        }

        /// <summary>
        /// Searches file contents once per configured language, using each language's LCID, and
        /// returns one entry per contract and file name for contracts that still exist. An unknown
        /// culture ID makes the CultureInfo constructor throw.
        /// </summary>
        private List<TopContractsStorage.FileSearchResult> findContractsWithTextInFiles(string SearchText)
        {
            Logger.WriteGeneralVerbose("ContractFinder - findContractsWithTextInFiles()", "Initializing search inside files");

            TopContractsStorage.LocalStorage ls = new TopContractsStorage.LocalStorage();          

            List<TopContractsStorage.FileSearchResult> lcid = new List<TopContractsStorage.FileSearchResult>();         

            List<TopContractsStorage.FileSearchResult> dlist = new List<TopContractsStorage.FileSearchResult>();
            foreach (Language lang in AlveNia.Languages.Get().Entries)
            {
                CultureInfo ci = new CultureInfo(lang.CultureId);
                uint currentLCID = (uint)ci.LCID;

               
                List<TopContractsStorage.FileSearchResult> currentContracts = ls.SearchInsideFiles(SearchText, currentLCID);

                // Hits from all languages are gathered first, so the same file found under two
                // languages appears twice until the loop below.
                dlist.AddRange(currentContracts);
            }
            foreach (TopContractsStorage.FileSearchResult fileSearchResult in dlist)
            {
                if(AlveNia.Contract.ContractExists(fileSearchResult.ContractID,null))
                {
                    // The first hit for each pair of contract ID and file name is kept; later
                    // ones, such as the same file matched under another language, are dropped with
                    // their summaries.
                    if(!lcid.Any(x=> x.ContractID == fileSearchResult.ContractID && x.FileName == fileSearchResult.FileName))
                    {
                        lcid.Add(fileSearchResult);

                    }
                }
            }


            return lcid;
        }
        /// <summary>
        /// This method populates results for simple search.
        /// </summary>
        /// <param name="InfoPipe"></param>
        /// <param name="contractIDs"></param>
        private void getContractDetailForContractIds(InfoPipe InfoPipe, List<long> contractIDs)
        {
            List<long> contractAllowed = new List<long>();
            List<long> contractHidden = new List<long>();
            // Results is replaced, not appended to.
            Results = new List<ContractSearchResult>();

            foreach (long ID in contractIDs)
            {
                // If the current user does not have permissions to view the contract, then we present to him a Limited View
                // Very basic information, together with all files. No Search Capability
                if (Utils.UserCanViewContract(ID,InfoPipe))
                {
                    if (Contract.IsContract(ID))
                    {
                        contractAllowed.Add(ID);
                        // Send to Results List
                        Results.Add(new ContractSearchResult(ID, Utils.UserCanEditContract(ID,InfoPipe), InfoPipe.User.ID.Value));
                    }
                }
                else
                {
                    contractHidden.Add(ID);
                    var result = new ContractPropertiesPublicInfo(ID);
                    Results.Add(new ContractSearchResult(result));
                }
            }
            Logger.WriteGeneralVerbose("ContractFinder - getContractDetailForContractIds", "Retrieved info for following contracts: Allowed for user = [{0}] + Hidden from user = [{1}]", string.Join(",", contractAllowed.Select(n => n.ToString()).ToArray()), string.Join(",", contractHidden.Select(n => n.ToString()).ToArray()));
        }

        /// <summary>
        /// Like the overload without a type, but every ID must first be a contract of the given
        /// root entity type; IDs that fail are left out of Results and of both logged lists.
        /// </summary>
        private void getContractDetailForContractIds(InfoPipe InfoPipe, List<long> contractIDs, long rootEntityTypeID)
        {
            List<long> contractAllowed = new List<long>();
            List<long> contractHidden = new List<long>();
            Results = new List<ContractSearchResult>();

            foreach (long ID in contractIDs)
            {
                // If the current user does not have permissions to view the contract, then we present to him a Limited View
                // Very basic information, together with all files. No Search Capability
                if (Contract.IsContract(ID, rootEntityTypeID))
                {
                    if (Utils.UserCanViewContract(ID, InfoPipe))
                    {
                        contractAllowed.Add(ID);
                        // Send to Results List
                        Results.Add(new ContractSearchResult(ID, Utils.UserCanEditContract(ID, InfoPipe), InfoPipe.User.ID.Value));
                    }
                    else
                    {
                        contractHidden.Add(ID);
                        var result = new ContractPropertiesPublicInfo(ID);
                        Results.Add(new ContractSearchResult(result));
                    }
                }
            }
            Logger.WriteGeneralVerbose("ContractFinder - getContractDetailForContractIds", "Retrieved info for following contracts: Allowed for user = [{0}] + Hidden from user = [{1}]", string.Join(",", contractAllowed.Select(n => n.ToString()).ToArray()), string.Join(",", contractHidden.Select(n => n.ToString()).ToArray()));

        }
        /// <summary>
        /// Populates all category contracts 
        /// </summary>
        /// <param name="InfoPipe"></param>
        /// <param name="contractIDs"></param>
        private List<SearchItemMatch> getAllCategoryContractDetailForContractIds(InfoPipe InfoPipe, List<long> contractIDs, long rootEntityTypeID = 0)
        {
            List<SearchItemMatch> items = new List<SearchItemMatch>();
            List<long> contractAllowed = new List<long>();
            List<long> contractHidden = new List<long>();

            foreach (long ID in contractIDs)
            {
                // If the current user does not have permissions to view the contract, then we present to him a Limited View
                // Very basic information, together with all files. No Search Capability
                if (rootEntityTypeID > 0 ? Contract.IsContract(ID, rootEntityTypeID) : true)
                {
                    if (Utils.UserCanViewContract(ID, InfoPipe))
                    {
                        contractAllowed.Add(ID);
                        // Send to Results List
                        var t = new ContractSearchResult(ID, Utils.UserCanEditContract(ID, InfoPipe), InfoPipe.User.ID.Value);
                        if (t != null)
                        {
                            SearchItemMatch item = new SearchItemMatch();
                            item.ID = t.ContractID;
                            // Only ID and title are copied; property matches and scores are left
                            // empty and are taken from the original search matches by the caller.
                            item.Title = t.Name;
                            items.Add(item);
                        }
                    }
                    else
                    {
                        contractHidden.Add(ID);
                        var result = new ContractPropertiesPublicInfo(ID);
                        var t = new ContractSearchResult(result);
                        if (t != null)
                        {
                            SearchItemMatch item = new SearchItemMatch();
                            item.ID = t.ContractID;
                            item.Title = t.Name;
                            items.Add(item);
                        }
                    }
                }
            }
            Logger.WriteGeneralVerbose("ContractFinder - getContractDetailForContractIds", "Retrieved info for following contracts: Allowed for user = [{0}] + Hidden from user = [{1}]", string.Join(",", contractAllowed.Select(n => n.ToString()).ToArray()), string.Join(",", contractHidden.Select(n => n.ToString()).ToArray()));
            return items;
        }
        #region Custom Search for Catalog Entry

        /// <summary>
        /// This method gets the Fields for catlog search
        /// </summary>
        /// <param name="fieldGroupID"></param>
        /// <param name="CultureID"></param>
        /// <returns></returns>
        public static List<FieldSearchItem> GetCatalogFieldsForSearch(long fieldGroupID, string CultureID)
        {
            SysTableCommonManager mgr = new SysTableCommonManager();

            // The entity fields table is read with -1 as its final argument, and groups are
            // filtered here afterwards.
            List<SysTableEntryBaseOfBase> values = mgr.GetEntityTable(EntityTables.EntityFields, CultureID, false, true, false, -1);

            List<FieldSearchItem> items = new List<FieldSearchItem>();
            foreach (FieldGroup group in values.Cast<FieldGroup>())
            {
                // A group with no ID never matches, whatever fieldGroupID is passed.
                if (group.ID == fieldGroupID && group.ID != null)
                {
                    foreach (Field f in group.GroupFields.Entries)
                    {
                        items.Add(new FieldSearchItem() { FieldID = Convert.ToInt64(f.ID), FieldType = (int)f.FieldType, FieldGroupId = f.FieldGroupID });
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Runs the search for catalog records based on catalogRecordsSearchPhrase
        /// </summary>
        /// <param name="catalogRecordsSearchPhrase"></param>
        /// <param name="InfoPipe"></param>
        /// <returns></returns>
        public List<AlveNia.Contract> RunCatalogRecordsSearch(CatalogRecordsSearchPhrase catalogRecordsSearchPhrase, InfoPipe InfoPipe)
        {
            List<AlveNia.Contract> Results = new List<AlveNia.Contract>();

            Results = FindCatalogs(catalogRecordsSearchPhrase, InfoPipe);
            return Results;
        }

        /// <summary>
        /// Finds the catalog records
        /// </summary>
        /// <param name="catalogRecordsSearchPhrase"></param>
        /// <param name="InfoPipe"></param>
        /// <returns></returns>
        public List<AlveNia.Contract> FindCatalogs(CatalogRecordsSearchPhrase catalogRecordsSearchPhrase, InfoPipe InfoPipe)
        {

            AlveNia.Contracts cl = new AlveNia.Contracts();

            List<AlveNia.Contract> Results = new List<AlveNia.Contract>();

            // The store returns whole catalog records, not IDs, so there is no paging or count
            // here.
            Results = cl.AdvancedFindCatalogsAnd(catalogRecordsSearchPhrase);

            return Results;

        }



        /// <summary>
        /// This method populates file results for the given search results.
        /// </summary>
        /// <param name="Contracts"></param>
        /// <param name="InfoPipe"></param>
        /// <param name="rootEntityTypeID"></param>
        public void RunAdvSearchFilesWithContractIds(List<ContractSearchResult> Contracts, InfoPipe InfoPipe, long rootEntityTypeID)
        {
            if (!InfoPipe.AppLicense.IsVaildModule(enmLicenceModule.AdvancedSearch))
                throw new ExceptionDataContractReadLicenseExpired();

            FilesResults = new List<ContractSearchFilesResult>();
            getContractFileDetailForContractIds(InfoPipe, Contracts, rootEntityTypeID);
        }

        /// <summary>
        /// This method populates file results for the given search results.
        /// </summary>
        /// <param name="InfoPipe"></param>
        /// <param name="SearchContracts"></param>
        /// <param name="rootEntityTypeID"></param>
        private void getContractFileDetailForContractIds(InfoPipe InfoPipe, List<ContractSearchResult> SearchContracts, long rootEntityTypeID)
        {
            List<long> contractAllowed = new List<long>();
            List<long> contractHidden = new List<long>();
            FilesResults = new List<ContractSearchFilesResult>();

            foreach (ContractSearchResult SearchContract in SearchContracts)
            {
                if (Utils.UserCanViewContract(SearchContract.ContractID, InfoPipe))
                {
                    contractAllowed.Add(SearchContract.ContractID);

                    Tuple<List<ChildContract>, List<ContractRelation>> tupleResult = AlveNia.Contract.GetItemChildsAndRelated(SearchContract.ContractID);
                    Role r = null;
                    Permissions p = null;
                    // The role and permissions from the contract load are not used here; the full
                    // load is needed for the contract's documents.
                    AlveNia.Contract c = ContractManager.GetContract(SearchContract.ContractID, InfoPipe, new ContractSectionPaging().SetDontPage(), out r, out p, ContractSections.All);
                    // External documents are processed on the loaded contract before ContractDocs
                    // is read, so they appear in the files entry.
                    ContractManager.ProcessExternalDocs(ref c);

                    // Send to Results List
                    FilesResults.Add(new ContractSearchFilesResult(SearchContract.ContractID, Utils.UserCanEditContract(SearchContract.ContractID, InfoPipe), InfoPipe.User.ID.Value, c.ContractDocs, tupleResult));
                }
            }
            Logger.WriteGeneralVerbose("ContractFinder - getContractDetailForContractIds", "Retrieved info for following contracts: Allowed for user = [{0}] + Hidden from user = [{1}]", string.Join(",", contractAllowed.Select(n => n.ToString()).ToArray()), string.Join(",", contractHidden.Select(n => n.ToString()).ToArray()));
        }
        #endregion
    }
}
