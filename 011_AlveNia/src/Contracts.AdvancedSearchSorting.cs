/*
 * Orders and pages the contracts found by an advanced search, using one of two paths that is
 * chosen before any sorting starts. If a sort key needs localized names (type, category, status or
 * the user's role), every matching contract is loaded and turned into a row that holds those names
 * in the user's culture. All keys are then applied in memory, and the ordered IDs are mapped back
 * to contract entities. Otherwise the keys become OrderBy/ThenBy calls on the query itself, and
 * the database does the ordering and paging. The context, culture and user ID feed the name
 * lookups, and model supplies the sort keys, skip and page size.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;
using BelneVio;
using AlveNia.Models;
using CyleFen;
using ValriBex;
using TopContractsStorage;

namespace AlveNia
{
    /// <summary>
    /// Data Access Layer for operations with Contracts entity
    /// </summary>
    public partial class Contracts
    {

        /// <summary>
        /// Returns the contracts of query ordered by model.sort in list order, each key with its
        /// own direction; any dir other than "asc" counts as descending. When usePagingFromModel is
        /// true, only the page that starts at model.skip and holds model.pageSize items is
        /// returned; otherwise all contracts are returned. A field that matches none of the named
        /// branches sorts by update date.
        /// </summary>
        private List<CyleFen.Contract> SortingAdvancedSearchData(TopContractsV01Entities context, IQueryable<CyleFen.Contract> query, long UserID, string cultureOfUser, AdvancedSearchPagingModel model, bool usePagingFromModel = false)
        {
            // Filled only on the in-memory path, in the order of the sorted rows.
            List<CyleFen.Contract> returnQ = new List<CyleFen.Contract>();

            List<AdvancedSearchTableRowModel> newQ = new List<AdvancedSearchTableRowModel>();
            // Holds the in-memory ordering as it grows key by key, and stays null until the first
            // in-memory key is applied.
            IOrderedEnumerable<AdvancedSearchTableRowModel> sortedData = null;

            // Set once, before the sort loop, so that every key in the loop knows which path it is
            // on; it does not change afterward.
            bool newQcreated = false;
            // These field names, in English or Hebrew, select the in-memory path because their
            // values are localized names read through related tables, not plain contract columns.
            // Sorting only by SystemID, title or update date keeps the query path.
            if (model.sort.Any(srt => srt.field == "ContractsType" ||
                                      srt.field == "חוזיםסוג" ||
                                      srt.field == "Category" ||
                                      srt.field == "חוזיםסטטוס" ||
                                      srt.field == "ContractsStatus" ||
                                      srt.field == "חוזיםסטטוס" ||
                                      srt.field == "Authorizationlevel" ||
                                      srt.field == "רמתהרשאה" ))
            {
                // ToList runs the query once and materializes every matching contract, so on this
                // path the whole result set is loaded before sorting and paging.
                foreach (var item in query.ToList())
                {
                    AdvancedSearchTableRowModel itemReturn = new AdvancedSearchTableRowModel();

                    itemReturn.ID = item.ContractID;
                    // A type with no parent gets an empty category, which sorts first when
                    // ascending; otherwise the parent type's short description in the user's
                    // culture is looked up through the context. Like the other name lookups, this
                    // one expects a localized row for cultureOfUser: without one, FirstOrDefault
                    // returns null and reading DescShort then throws.
                    itemReturn.CategoryName = item.ContractType.ParentContractTypeID == null ? "" :
                        context.ContractTypesLNGs.Where(x => x.ContractTypeID == (long?)item.ContractType.ParentContractTypeID)
                            .FirstOrDefault(c => c.CultureId.Trim() == cultureOfUser).DescShort;

                    itemReturn.Title = item.Name;
                    itemReturn.UpdateDate = item.ContractUpdateDetail.UpdateDate;

                    // CultureId is trimmed before the comparison, so trailing spaces in the stored
                    // value do not prevent a match.
                    itemReturn.TypeName = item.ContractType.ContractTypesLNGs.FirstOrDefault(c => c.CultureId.Trim() == cultureOfUser).DescShort;
                    itemReturn.StatusName = item.Status.StatusesLNGs.FirstOrDefault(c => c.CultureId.Trim() == cultureOfUser).DescShort;
                    // The role is the one this UserID holds on the contract, so the user is
                    // expected to appear in ContractUsers; otherwise the first FirstOrDefault
                    // yields null before Role is read.
                    itemReturn.RoleName = item.ContractUsers.FirstOrDefault(contractUser => contractUser.UserID == UserID).Role.RolesLNGs.FirstOrDefault(c => c.CultureId.Trim() == cultureOfUser).DescShort;
                    newQ.Add(itemReturn);
                }

                newQcreated = true;
            }


            // This counts the sort keys applied so far, in memory or on the query. The first key starts the
            // ordering with OrderBy. Each later key uses ThenBy, so keys earlier in model.sort
            // stay primary.
            int i = 0;
            // Keys are processed in list order, so a repeated field only adds a tie-breaker that
            // cannot change the order already set.
            foreach (var item in model.sort)
            {
                // Category is one of the trigger names, so newQcreated is always true when this
                // branch is reached.
                if (item.field == "Category")
                {
                    if (newQcreated)
                    {
                        if (i == 0)
                        {
                            if (item.dir == "asc")
                            {
                                sortedData = newQ.OrderBy(lst => lst.CategoryName);
                            }
                            else
                            {
                                sortedData = newQ.OrderByDescending(lst => lst.CategoryName);
                            }
                        }
                        else
                        {
                            if (item.dir == "asc")
                            {
                                sortedData = sortedData.ThenBy(lst => lst.CategoryName);
                            }
                            else
                            {
                                sortedData = sortedData.ThenByDescending(lst => lst.CategoryName);
                            }
                        }

                        i++;
                    }
                }

                else if (item.field == "SystemID" || item.field == "מזההמערכת")
                {
                    if (newQcreated)
                    {
                        if (i == 0)
                        {
                            if (item.dir == "asc")
                            {
                                sortedData = newQ.OrderBy(lst => lst.ID);
                            }
                            else
                            {
                                sortedData = newQ.OrderByDescending(lst => lst.ID);
                            }
                        }
                        else
                        {
                            if (item.dir == "asc")
                            {
                                sortedData = sortedData.ThenBy(lst => lst.ID);
                            }
                            else
                            {
                                sortedData = sortedData.ThenByDescending(lst => lst.ID);
                            }
                        }

                        i++;
                    }
                    else
                    {
                        if (item.dir == "asc")
                        {
                            // On the query path every earlier key was applied to query, so when i
                            // is above zero, query already comes from an OrderBy call and the cast
                            // to IOrderedQueryable holds. Example: sorting by SystemID and then by
                            // title builds OrderBy(ContractID).ThenBy(Name).
                            query = i == 0 ? query.OrderBy(x => x.ContractID) : ((IOrderedQueryable<CyleFen.Contract>)query).ThenBy(x => x.ContractID);
                        }
                        else
                        {
                            query = i == 0 ? query.OrderByDescending(x => x.ContractID) : ((IOrderedQueryable<CyleFen.Contract>)query).ThenByDescending(x => x.ContractID);
                        }
                        i++;
                    }
                }
                else if (item.field == "ContractsTitle" || item.field == "חוזיםכותרת")
                {
                    // The title key follows the same two-path pattern as SystemID: rows sort on
                    // Title in memory, and the query sorts on the Name column.
                    if (newQcreated)
                    {
                        if (i == 0)
                        {
                            if (item.dir == "asc")
                            {
                                sortedData = newQ.OrderBy(lst => lst.Title);
                            }
                            else
                            {
                                sortedData = newQ.OrderByDescending(lst => lst.Title);
                            }
                        }
                        else
                        {
                            if (item.dir == "asc")
                            {
                                sortedData = sortedData.ThenBy(lst => lst.Title);
                            }
                            else
                            {
                                sortedData = sortedData.ThenByDescending(lst => lst.Title);
                            }
                        }

                        i++;
                    }
                    else
                    {
                        if (item.dir == "asc")
                        {
                            query = i == 0 ? query.OrderBy(x => x.Name) : ((IOrderedQueryable<CyleFen.Contract>)query).ThenBy(x => x.Name);
                        }
                        else
                        {
                            query = i == 0 ? query.OrderByDescending(x => x.Name) : ((IOrderedQueryable<CyleFen.Contract>)query).ThenByDescending(x => x.Name);
                        }
                        i++;
                    }

                }
                else if (item.field == "ContractsType" || item.field == "חוזיםסוג")
                {
                    // This branch has no newQcreated check because the field is in the trigger
                    // list, so newQ is always filled here, and sortedData is set once a first key
                    // has run.
                    if (i == 0)
                    {
                        if (item.dir == "asc")
                        {
                            sortedData = newQ.OrderBy(lst => lst.TypeName);
                        }
                        else
                        {
                            sortedData = newQ.OrderByDescending(lst => lst.TypeName);
                        }
                    }
                    else
                    {
                        if (item.dir == "asc")
                        {
                            sortedData = sortedData.ThenBy(lst => lst.TypeName);
                        }
                        else
                        {
                            sortedData = sortedData.ThenByDescending(lst => lst.TypeName);
                        }
                    }
                    i++;
                }
                else if (item.field == "ContractsStatus" || item.field == "חוזיםסטטוס")
                {
                    // Status works the same way as type, sorting the in-memory rows on the
                    // localized status name.
                    if (i == 0)
                    {
                        if (item.dir == "asc")
                        {
                            sortedData = newQ.OrderBy(lst => lst.StatusName);
                        }
                        else
                        {
                            sortedData = newQ.OrderByDescending(lst => lst.StatusName);
                        }
                    }
                    else
                    {
                        if (item.dir == "asc")
                        {
                            sortedData = sortedData.ThenBy(lst => lst.StatusName);
                        }
                        else
                        {
                            sortedData = sortedData.ThenByDescending(lst => lst.StatusName);
                        }
                    }
                    i++;
                }
                else if (item.field == "Authorizationlevel" || item.field == "רמתהרשאה")
                {
                    // Authorization level sorts on the name of the role that the current user
                    // holds on each contract.
                    if (i == 0)
                    {
                        if (item.dir == "asc")
                        {
                            sortedData = newQ.OrderBy(lst => lst.RoleName);
                        }
                        else
                        {
                            sortedData = newQ.OrderByDescending(lst => lst.RoleName);
                        }
                    }
                    else
                    {
                        if (item.dir == "asc")
                        {
                            sortedData = sortedData.ThenBy(lst => lst.RoleName);
                        }
                        else
                        {
                            sortedData = sortedData.ThenByDescending(lst => lst.RoleName);
                        }
                    }
                    i++;
                }
                else
                {
                    // Any field not matched above, including unknown names, falls back to the
                    // update date on whichever path is active.
                    if (newQcreated)
                    {
                        if (i == 0)
                        {
                            if (item.dir == "asc")
                            {
                                sortedData = newQ.OrderBy(lst => lst.UpdateDate);
                            }
                            else
                            {
                                sortedData = newQ.OrderByDescending(lst => lst.UpdateDate);
                            }
                        }
                        else
                        {
                            if (item.dir == "asc")
                            {
                                sortedData = sortedData.ThenBy(lst => lst.UpdateDate);
                            }
                            else
                            {
                                sortedData = sortedData.ThenByDescending(lst => lst.UpdateDate);
                            }
                        }

                        i++;
                    }
                    else
                    {
                        if (item.dir == "asc")
                        {
                            // The update date is read through the ContractUpdateDetail navigation,
                            // so the database sorts on the related row's value.
                            query = i == 0 ? query.OrderBy(x => x.ContractUpdateDetail.UpdateDate) : ((IOrderedQueryable<CyleFen.Contract>)query).ThenBy(x => x.ContractUpdateDetail.UpdateDate);
                        }
                        else
                        {
                            query = i == 0 ? query.OrderByDescending(x => x.ContractUpdateDetail.UpdateDate) : ((IOrderedQueryable<CyleFen.Contract>)query).ThenByDescending(x => x.ContractUpdateDetail.UpdateDate);
                        }
                        i++;
                    }

                }

            }

            // The path chosen before the loop also decides how the result list is produced.
            if (newQcreated)
            {
                if (usePagingFromModel)
                {
                    // Paging is applied to the sorted rows before any entity is fetched, so only
                    // the rows on the page are looked up. Example: skip 20 with pageSize 10 keeps
                    // sorted rows 21 to 30.
                    foreach (var item in sortedData.Skip(model.skip).Take(model.pageSize).ToList())
                    {
                        // Each row's contract is fetched again by ID from the query, which this
                        // path never reordered, with one database query per row. returnQ takes its
                        // order from this loop, not from query.
                        returnQ.Add(query.FirstOrDefault(x => x.ContractID == item.ID));
                    }
                }
                else // use paging to full file
                {
                    // Without paging, every sorted row is mapped back to its contract, with one
                    // lookup for each.
                    foreach (var item in sortedData)
                    {
                        returnQ.Add(query.FirstOrDefault(x => x.ContractID == item.ID));
                    }
                }

                return returnQ;
            }
            else
            {
                if (usePagingFromModel)
                {
                    // Ordering, skip and take are all translated into a single database query, so
                    // only the requested page is loaded.
                    return query.Skip(model.skip).Take(model.pageSize).ToList();
                }
                else // use paging to full file
                {
                    // Returns every contract in the order the loop built on the query.
                    return query.ToList();
                }
            }

        }





    }
}
