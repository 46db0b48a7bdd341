/*
 * Holds a status-to-category mapping row and looks up the category IDs mapped to one status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;

namespace AlveNia.SystemTables
{
    public class StatusesCategoryMap
    {
        public Int32 ID { get; set; }
        public long StatusID { get; set; }
        public long CategoryID { get; set; }
        public Guid OrganizationIdentifier { get; set; }

        public static List<Int64> Get(Int64 statusID, object contextOrConnectionString = null)
        {
            // An is test is false for null, so any argument that is not a context builds a new
            // context; a status with no mappings yields an empty list.
            TopContractsV01Entities ctx = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            return ctx.StatusesCategoryMaps.Where(x => x.StatusID == statusID).Select(z => z.CategoryID).ToList();
        }

    }
}
