/*
 * Loads every field of one field group, then lets the inherited FilterData drop or order entries
 * by the caller's flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;

namespace AlveNia.SystemTables
{
    public class Fields : SysTableFull<Field>
    {
        public static Fields Get(long FieldGroupID, Boolean IncludeInactiveEntries, Boolean UseDisplayOrder = true, Boolean IncludeAllLanguages = true, string CultureIdentifier = null, Object contextOrConnectionString = null)
        {
            Fields fields = new Fields { Entries = new List<Field>() };

            var context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // ToList materializes the rows before construction. Each Field then receives the
            // inactive flag, the culture identifier and this same context.
            fields.Entries.AddRange((context.Fields.Where(ent => ent.FieldGroupID == FieldGroupID).ToList().Select(ctp => new Field(ctp, IncludeInactiveEntries, CultureIdentifier, context))));

            fields.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);
            return fields;
        }

    }
}
