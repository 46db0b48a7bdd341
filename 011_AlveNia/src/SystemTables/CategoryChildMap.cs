/*
 * Loads the category child map rows whose source category matches a given ID and copies each into
 * a plain CategoryChildMap object, reusing a passed database context or building a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyleFen;
using System.Data.SqlClient;
using BelneVio;


namespace AlveNia.SystemTables
{
    /// <summary>
    /// Get and map categorychildmap objects.
    /// </summary>
    public class CategoryChildMap
    {
        public int ID { get; set; }
        public Int64 SourceCategoryID { get; set; }
        public Int64 TargetCategoryID { get; set; }
        public bool IsAutoDeleteChildren { get; set; }
        public bool IsAutoSuggestChildren { get; set; }
        public Guid OrganizationIdentifier { get; set; }
        /// <summary>
        /// Get never sets IsNew or IsDeleted, so objects it returns keep both false.
        /// </summary>
        public bool IsNew { get; set; }
        public bool IsDeleted { get; set; }

        public static List<CategoryChildMap> Get(Int64 sourceCategoryID, object contextOrConnectionString = null)
        {
            List<CategoryChildMap> returnList = new List<CategoryChildMap>();

            CyleFen.TopContractsV01Entities db;
            // A passed context is reused as is; any other value, including null, goes through
            // Utilities.getTestEnvName to build a new context.
            if (contextOrConnectionString is CyleFen.TopContractsV01Entities)
                db = (CyleFen.TopContractsV01Entities)contextOrConnectionString;
            else
                db = new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // ToList runs the filtered query first, so the mapping runs in memory; no matching
            // rows yields an empty list.
            returnList.AddRange(db.CategoryChildMaps.Where(x => x.SourceCategoryID == sourceCategoryID).ToList().Select(ctp => new CategoryChildMap
            {
                ID = ctp.ID,
                IsAutoDeleteChildren = ctp.IsAutoDeleteChildren,
                IsAutoSuggestChildren = ctp.IsAutoSuggestChildren,
                OrganizationIdentifier = ctp.OrganizationIdentifier,
                SourceCategoryID = ctp.SourceCategoryID,
                TargetCategoryID = ctp.TargetCategoryID
            }));

            return returnList;
        }
    }
}
