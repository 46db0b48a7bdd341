using System;
using System.Linq;
using BelneVio;

namespace AlveNia.SystemTables
{
    /// <summary>
    /// The data provider object representing the SysTable EventType
    /// </summary>
    public class EventTypes : SysTableFull<EventType>
    {
        /// <summary>
        /// Build the data object provider from the database upon this object request.
        /// </summary>
        /// <param name="IncludeInactiveEntries">Determines whether inactive entries should be included</param>
        /// <param name="UseDisplayOrder">If true, the entries will be sorted by their display order</param>
        /// <param name="IncludeAllLanguages">If true, the entries will include all localized text</param>
        /// <param name="CultureIdentifier">Determines to which culture the localized text should be filtered by</param>
        /// <param name="contextOrConnectionString">DB context or connection string</param>
        /// <returns>The data provider object</returns>
        public static EventTypes Get(bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
        {
            EventTypes returnObject = new EventTypes();
            returnObject.Entries = new System.Collections.Generic.List<EventType>();

            CyleFen.TopContractsV01Entities dbContext;
            if (contextOrConnectionString is CyleFen.TopContractsV01Entities)
                dbContext = (CyleFen.TopContractsV01Entities)contextOrConnectionString;
            else
                dbContext = new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Every event type row is loaded before filtering, so inactive rows are read from the
            // database and dropped later.
            returnObject.Entries.AddRange(dbContext.EventTypes.ToList().Select(ctp => new EventType
            {
                DisplayOrder = ctp.DisplayOrder,
                ExternalID = ctp.ExternalID,
                ID = ctp.EventTypeID,
                Inactive = ctp.Inactive,
                Locked = ctp.Locked,
                EntryTexts = ctp.EventTypesLNGs.OrderByDescending(lngent => lngent.Language.Locked).ToDictionary(k => k.CultureId.Trim(),
                    e => new SysTableEntryText
                    {
                        DescLong = e.DescLong,
                        DescShort = e.DescShort
                    }),
                OrganizationIdentifier = ctp.OrganizationIdentifier
            }));

            // Inactive entries, order and language texts are settled here, after the mapping
            // above.
            returnObject.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);
            return returnObject;
        }
    }
}
