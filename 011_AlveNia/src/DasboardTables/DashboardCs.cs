/*
 * Loads a user's dashboards from the Entity Framework context, maps each row to a DashboardC, then
 * fills each one with its elements by calling DashboardElements.Get with the same context. Both
 * Get overloads follow the same path: resolve a context, filter rows in the database, materialize
 * them, map them in memory, then load the elements. The second overload also filters by contract
 * type. GetBasicEntityType separately lists top-level, non-catalog contract types as pairs of ID
 * and localized short name for one culture.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using BelneVio;
using CyleFen;

namespace AlveNia.DasboardTables
{
    public class DashboardCs:SysTableBase<DashboardC>
    {

        /// <summary>
        /// Get List of Dashboard for the particular user.
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="IncludeInactiveEntries"></param>
        /// <param name="UseDisplayOrder"></param>
        /// <param name="IncludeAllLanguages"></param>
        /// <param name="CultureIdentifier"></param>
        /// <param name="contextOrConnectionString"></param>
        /// <returns></returns>
        public static DashboardCs Get(long UserID, bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
        {

			DashboardCs entries = new DashboardCs();
			entries.Entries = new List<DashboardC>();
			// Reuses the caller's context when one is passed, so dashboards and their elements
			// share it. Any other value, including null, goes to Utilities.getTestEnvName to build
			// a new context.
			TopContractsV01Entities entities = (contextOrConnectionString  is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
            // The filter runs in the database, and ToList then materializes the rows so the
            // mapping below runs in memory. UserId.Value is safe to read here because only rows
            // whose UserId equals UserID pass the filter, so none of them are null.
            entries.Entries.AddRange(entities.Dashboards.Where(m => (m.UserId == UserID)).ToList().Select(ctp => new DashboardC()
            {
                Name = ctp.Name,
                Description = ctp.Description,
                ID = ctp.DashBoardId,
                Inactive = ctp.Inactive,
                Locked = ctp.Locked,
                DisplayOrder = ctp.DisplayOrder,
                ExternalID = ctp.ExternalID,
                UserId = ctp.UserId.Value,
                OrganizationIdentifier = ctp.OrganizationIdentifier,
                UpdateDate = ctp.UpdateDate,
                UpdateUserId = ctp.UpdateUserID

            }));

			foreach (DashboardC entry in entries.Entries)
			{
				// Each dashboard's ID is narrowed to int for the element lookup. The inactive,
				// ordering and language options and the same context are passed on, so they apply
				// to the elements as well.
				entry.DashboardElement = DashboardElements.Get((int)entry.ID.Value, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier, entities);
			}

			return entries;
        }

        /// <summary>
        /// Get list of dashboards for the given user and Entity type id
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="rootEntityTypeID"></param>
        /// <param name="IncludeInactiveEntries"></param>
        /// <param name="UseDisplayOrder"></param>
        /// <param name="IncludeAllLanguages"></param>
        /// <param name="CultureIdentifier"></param>
        /// <param name="contextOrConnectionString"></param>
        /// <returns></returns>
        public static DashboardCs Get(long UserID, long rootEntityTypeID, bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
        {

            DashboardCs entries = new DashboardCs();
            entries.Entries = new List<DashboardC>();
            TopContractsV01Entities entities = (contextOrConnectionString as TopContractsV01Entities != null ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
            // Works like the user-only overload but adds a match on ContractTypeID. A dashboard
            // whose ContractTypeID is null never equals rootEntityTypeID, so it is left out.
            entries.Entries.AddRange(entities.Dashboards.Where(m => (m.UserId == UserID) && (m.ContractTypeID == rootEntityTypeID)).ToList().Select(ctp => new DashboardC()
            {
                Name = ctp.Name,
                Description = ctp.Description,
                ID = ctp.DashBoardId,
                Inactive = ctp.Inactive,
                Locked = ctp.Locked,
                DisplayOrder = ctp.DisplayOrder,
                ExternalID = ctp.ExternalID,
                UserId = ctp.UserId.Value,
                OrganizationIdentifier = ctp.OrganizationIdentifier,
                UpdateDate = ctp.UpdateDate,
                UpdateUserId = ctp.UpdateUserID

            }));

            foreach (DashboardC entry in entries.Entries)
            {
                entry.DashboardElement = DashboardElements.Get((int)entry.ID.Value, IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier, entities);
            }

            return entries;
        }

        /// <summary>
        /// Get the Basic Enity Type
        /// </summary>
        /// <param name="cultureID"></param>
        /// <param name="contextOrConnectionString"></param>
        /// <returns></returns>
        public static List<KeyValuePair<long, string>> GetBasicEntityType(string cultureID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities entities = (contextOrConnectionString as TopContractsV01Entities != null ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
            // Keeps contract types with no parent whose IsCatalog is null or false, sorted by
            // DisplayOrder. The name is the short description from the first translation row for
            // cultureID. If no such row exists, the query yields a null name instead of failing.
            // AsEnumerable ends the database query so that the KeyValuePair constructor, which
            // LINQ to Entities cannot translate, runs in memory.
            var result = entities.ContractTypes.Where(x => (x.IsCatalog == null || x.IsCatalog == false) && x.ParentContractTypeID == null).OrderBy(x => x.DisplayOrder).Select(x => new { ID = x.ContractTypeID, Name = x.ContractTypesLNGs.FirstOrDefault(y => y.CultureId == cultureID).DescShort }).AsEnumerable();
            return result.Select(x => new KeyValuePair<long, string>(x.ID, x.Name)).ToList();
        }

    }
}
