/*
 * Answers dashboard queries over the contracts a user is listed on. It returns three things: a
 * page of contract IDs sorted by the client's column choices, all non-catalogue contract IDs
 * newest first, and their count. The sorting method keeps the sort on the database query while
 * each requested column maps to a stored column. Once any column needs a type, status or role name
 * in the user's culture, it switches to an in-memory list of localized rows. On both paths the
 * keys chain in the order given, and the page's skip and size come last. The two per-user methods
 * take either a live context or a value passed to Utilities.getTestEnvName to open a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Dynamic;
using System.Security.Cryptography;
using System.Web.Configuration;
using Newtonsoft.Json.Linq;
using System.Data.Entity.Infrastructure;
using CyleFen;
using BelneVio;
using AlveNia.Models;
using ValriBex;

namespace AlveNia
{
    public partial class Contracts
    {

        #region Searchs
        /// <summary>
        /// Returns one page of the IDs of the user's contracts whose type's parent type equals
        /// model.categoryID, ordered by model.sort. Example: sorts [status desc, ID asc] with skip
        /// 20 and pageSize 10 sort by status name descending, then by ID ascending, and return the
        /// IDs at positions 21 to 30.
        /// </summary>
        private static List<long> SortingDasboardData(CyleFen.TopContractsV01Entities context, int UserID, string cultureOfUser, PagingModel model)
        {
            List<long> id = new List<long>();
            List<ItemsTableRowModel> newList = new List<ItemsTableRowModel>();
            IOrderedEnumerable<ItemsTableRowModel> sorted = null;
            // Stays an IQueryable so that the database path can add its ordering and paging to the
            // query sent to the database.
            var data = context.Contracts.Where(c => c.ContractUsers.Any(cu => cu.UserID == UserID) && c.ContractType.ParentContractTypeID == model.categoryID);
            // Becomes true once rows are loaded into newList; from then on every key extends
            // sorted and never data.
            bool firstSortingFlag = false;

            // Type, status and role names are read per row from culture tables, so any of these
            // keys moves the whole sort into memory and loads every matching contract.
            if (model.sort.Any(srt => srt.field == "ContractsType" || srt.field == "חוזיםסוג" || srt.field == "ContractsStatus" || srt.field == "חוזיםסטטוס" || srt.field == "Authorizationlevel" || srt.field == "רמתהרשאה"))
            {
                foreach (var entry in data.ToList())
                {
                    // Names are taken in cultureOfUser; RoleName is the role held by this user's
                    // own entry on the contract.
                    ItemsTableRowModel row = new ItemsTableRowModel()
                    {
                        ID = entry.ContractID,
                        Title = entry.Name,
                        UpdateDate = entry.ContractUpdateDetail.UpdateDate,
                        TypeName = entry.ContractType.ContractTypesLNGs.FirstOrDefault(n => n.CultureId == cultureOfUser).DescShort,
                        StatusName = entry.Status.StatusesLNGs.FirstOrDefault(n => n.CultureId == cultureOfUser).DescShort,
                        RoleName = entry.ContractUsers.FirstOrDefault(n => n.UserID == UserID).Role.RolesLNGs.FirstOrDefault(r => r.CultureId == cultureOfUser).DescShort,
                    };
                    newList.Add(row);
                }
                firstSortingFlag = true;
            }

            // Counts the keys applied so far; zero means the next key must start an ordering
            // rather than extend one.
            int sortedCount = 0;

            // Each entry of model.sort matches one branch by either of its two labels and adds one
            // key.
            foreach (Sort sort in model.sort)
            {

                if (sort.field == "SystemID" || sort.field == "מזההמערכת")
                {
                    if (firstSortingFlag)
                    {
                        // The first key starts the in-memory ordering; later keys chain onto it
                        // with ThenBy, so earlier keys keep priority.
                        if (sortedCount == 0)
                        {
                            if (sort.dir == "asc")
                                sorted = newList.OrderBy(lst => lst.ID);
                            else
                                sorted = newList.OrderByDescending(lst => lst.ID);
                        }
                        else
                        {
                            if (sort.dir == "asc")
                                sorted = sorted.ThenBy(lst => lst.ID);
                            else
                                sorted = sorted.ThenByDescending(lst => lst.ID);
                        }
                        sortedCount++;
                    }
                    else
                    {
                        // On the database path, the first key starts the ordering with OrderBy
                        // and each later key uses ThenBy, as in memory.
                        if (sort.dir == "asc")
                            data = sortedCount == 0 ? data.OrderBy(x => x.ContractID) : ((IOrderedQueryable<CyleFen.Contract>)data).ThenBy(x => x.ContractID);
                        else
                            data = sortedCount == 0 ? data.OrderByDescending(x => x.ContractID) : ((IOrderedQueryable<CyleFen.Contract>)data).ThenByDescending(x => x.ContractID);
                        sortedCount++;
                    }
                }

                else if (sort.field == "ContractsTitle" || sort.field == "חוזיםכותרת")
                {
                    if (firstSortingFlag)
                    {
                        if (sortedCount == 0)
                        {
                            if (sort.dir == "asc")
                                sorted = newList.OrderBy(lst => lst.Title);
                            else
                                sorted = newList.OrderByDescending(lst => lst.Title);
                        }
                        else
                        {
                            if (sort.dir == "asc")
                                sorted = sorted.ThenBy(lst => lst.Title);
                            else
                                sorted = sorted.ThenByDescending(lst => lst.Title);
                        }
                        sortedCount++;
                    }
                    else
                    {
                        // Example: sorts [title asc, unknown field desc] stay on the database and
                        // become OrderBy on Name, then ThenByDescending on the update date.
                        if (sort.dir == "asc")
                            data = sortedCount == 0 ? data.OrderBy(x => x.Name) : ((IOrderedQueryable<CyleFen.Contract>)data).ThenBy(x => x.Name);
                        else
                            data = sortedCount == 0 ? data.OrderByDescending(x => x.Name) : ((IOrderedQueryable<CyleFen.Contract>)data).ThenByDescending(x => x.Name);
                        sortedCount++;
                    }
                }
                else if (sort.field == "ContractsType" || sort.field == "חוזיםסוג")
                {
                    // Reached only with firstSortingFlag set, because this label is among those
                    // checked before loading, so sorted is the in-memory ordering here.
                    if (sortedCount == 0)
                    {
                        if (sort.dir == "asc")
                            sorted = newList.OrderBy(lst => lst.TypeName);
                        else
                            sorted = newList.OrderByDescending(lst => lst.TypeName);
                    }
                    else
                    {
                        if (sort.dir == "asc")
                            sorted = sorted.ThenBy(lst => lst.TypeName);
                        else
                            sorted = sorted.ThenByDescending(lst => lst.TypeName);
                    }
                    sortedCount++;
                }
                else if (sort.field == "ContractsStatus" || sort.field == "חוזיםסטטוס")
                {
                    if (sortedCount == 0)
                    {
                        if (sort.dir == "asc")
                            sorted = newList.OrderBy(lst => lst.StatusName);
                        else
                            sorted = newList.OrderByDescending(lst => lst.StatusName);
                    }
                    else
                    {
                        if (sort.dir == "asc")
                            sorted = sorted.ThenBy(lst => lst.StatusName);
                        else
                            sorted = sorted.ThenByDescending(lst => lst.StatusName);
                    }
                    sortedCount++;
                }

                else if (sort.field == "Authorizationlevel" || sort.field == "רמתהרשאה")
                {
                    if (sortedCount == 0)
                    {
                        if (sort.dir == "asc")
                            sorted = newList.OrderBy(lst => lst.RoleName);
                        else
                            sorted = newList.OrderByDescending(lst => lst.RoleName);
                    }
                    else
                    {
                        if (sort.dir == "asc")
                            sorted = sorted.ThenBy(lst => lst.RoleName);
                        else
                            sorted = sorted.ThenByDescending(lst => lst.RoleName);
                    }
                    sortedCount++;
                }
                else
                {
                    // Any other field, including a label none of the branches name, sorts by the
                    // contract's last update date.
                    if (firstSortingFlag)
                    {
                        if (sortedCount == 0)
                        {
                            if (sort.dir == "asc")
                                sorted = newList.OrderBy(lst => lst.UpdateDate);
                            else
                                sorted = newList.OrderByDescending(lst => lst.UpdateDate);
                        }
                        else
                        {
                            if (sort.dir == "asc")
                                sorted = sorted.ThenBy(lst => lst.UpdateDate);
                            else
                                sorted = sorted.ThenByDescending(lst => lst.UpdateDate);
                        }
                        sortedCount++;
                    }
                    else
                    {
                        if (sort.dir == "asc")
                            data = sortedCount == 0 ? data.OrderBy(x => x.ContractUpdateDetail.UpdateDate) : ((IOrderedQueryable<CyleFen.Contract>)data).ThenBy(x => x.ContractUpdateDetail.UpdateDate);
                        else
                            data = sortedCount == 0 ? data.OrderByDescending(x => x.ContractUpdateDetail.UpdateDate) : ((IOrderedQueryable<CyleFen.Contract>)data).ThenByDescending(x => x.ContractUpdateDetail.UpdateDate);
                        sortedCount++;
                    }
                }
            }

            // Paging runs after all keys are applied: in memory over the sorted list, or otherwise
            // as part of the database query.
            if (firstSortingFlag)
                id.AddRange(sorted.Skip(model.skip).Take(model.pageSize).Select(entry => entry.ID));
            else
                id.AddRange(data.Skip(model.skip).Take(model.pageSize).Select(entry => entry.ContractID));

            return id;
        }

        /// <summary>
        /// Returns the IDs of every contract that lists the user, leaving out those whose type is a
        /// catalogue, with the most recently updated first.
        /// </summary>
        public static List<long> GetAllContractsOfUser(int UserID, object contextOrConnectionString = null)
        {
            List<long> allUserContractID = new List<long>();

            // Create a new context or use existing DB connection
            CyleFen.TopContractsV01Entities context = contextOrConnectionString is CyleFen.TopContractsV01Entities ?
             (CyleFen.TopContractsV01Entities)contextOrConnectionString : new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // IsCatalog is nullable, so null counts as not a catalogue, the same as false.
            var data = context.Contracts.Where(c => c.ContractUsers.Any(cu => cu.UserID == UserID) && 
            ((c.ContractType.IsCatalog == null) || (c.ContractType.IsCatalog == false))).OrderByDescending(c=>c.ContractUpdateDetail.UpdateDate);
            // Enumerating the projection runs the query here, so the list holds only IDs and no
            // tracked contracts.
            allUserContractID.AddRange(data.Select(entry => entry.ContractID));
            return allUserContractID;
        }

        /// <summary>
        /// Counts the same contracts GetAllContractsOfUser returns, in one database count without
        /// loading them.
        /// </summary>
        public static int GetContractsCountOfUser(int UserID, object contextOrConnectionString = null)
        {
            int count = 0;
            // Any exception, from opening the context or from the query, leaves count at 0, which
            // is the same result as for a user with no contracts.
            try
            {
                // Create a new context or use existing DB connection
                CyleFen.TopContractsV01Entities context = contextOrConnectionString is CyleFen.TopContractsV01Entities?
                    (CyleFen.TopContractsV01Entities)contextOrConnectionString : new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

                count = context.Contracts.Where(c => c.ContractUsers.Any(cu => cu.UserID == UserID) && 
                ((c.ContractType.IsCatalog == null) || (c.ContractType.IsCatalog == false))).Count();
            }
            catch
            {

            }

            return count;
        }

        #endregion

    }

}
