/*
 * Loads all list items of one field as FieldListItem objects, then filters and orders them through
 * the inherited FilterData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyleFen;
using BelneVio;

namespace AlveNia.SystemTables
{
    public class FieldListItems : SysTableFull<FieldListItem>
    {
        public static FieldListItems Get(long FieldID, Boolean IncludeInactiveEntries, Boolean UseDisplayOrder = true, string CultureIdentifier = null, Object contextOrConnectionString = null)
        {
            FieldListItems fieldListItems = new FieldListItems { Entries = new List<FieldListItem>() };

            var context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // ToList pulls the rows into memory first, so the FieldListItem constructor runs there
            // and not inside the database query.
            fieldListItems.Entries.AddRange((context.FieldListItems.Where(ent => ent.FieldID == FieldID).ToList().Select(ctp => new FieldListItem(ctp))));

            // Passes true in the position where Fields.Get passes its IncludeAllLanguages flag.
            fieldListItems.FilterData(IncludeInactiveEntries, UseDisplayOrder, true, CultureIdentifier);
            return fieldListItems;
        }
    }
}
