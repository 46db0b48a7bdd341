using System;
using System.Linq;
using BelneVio;

namespace AlveNia.SystemTables
{
    /// <summary>
    /// Currencies Class for SysTable (Query Building)
    /// </summary>
    public class Currencies : SysTableFull<Currency>
    {
        /// <summary>
        /// Method to get the entries from Currency Info
        /// </summary>
        /// <param name="IncludeInactiveEntries">Determines whether inactive entries should be included</param>
        /// <param name="UseDisplayOrder">If ture, the entries will be sorted by their display order</param>
        /// <param name="IncludeAllLanguages">If ture, the entries will include all localized text</param>
        /// <param name="CultureIdentifier">Determines to which culture the localized text should be filtered by. Used to resolve ChildEntries</param>
        /// <returns>The data provider object</returns>
        public static Currencies Get(bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
        {
            Currencies returnObject = new Currencies();
            returnObject.Entries = new System.Collections.Generic.List<Currency>();

            CyleFen.TopContractsV01Entities dbContext;
            if (contextOrConnectionString is CyleFen.TopContractsV01Entities)
                dbContext = (CyleFen.TopContractsV01Entities)contextOrConnectionString;
            else
                dbContext = new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // All currency rows are loaded; inactive rows and unwanted languages are removed
            // afterwards by FilterData.
            returnObject.Entries.AddRange(dbContext.Currencies.ToList().Select(ctp => new Currency
            {
                DisplayOrder = ctp.DisplayOrder,
                ExternalID = ctp.ExternalID,
                ID = ctp.CurrencyID,
                Inactive = ctp.Inactive,
                Locked = ctp.Locked,
                Rate = ctp.Rate,
                RateDate = ctp.RateDate,
                OrganizationIdentifier = ctp.OrganizationIdentifier,
                EntryTexts = ctp.CurrenciesLNGs.OrderByDescending(lngent => lngent.Language.Locked).ToDictionary(k => k.CultureId.Trim(),
                    e => new SysTableEntryText
                    {
                        DescLong = e.DescLong,
                        DescShort = e.DescShort
                    })
            }));

            // Filtering runs after all rows are mapped, so the flags and CultureIdentifier apply
            // only to the in-memory list.
            returnObject.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);
            return returnObject;
        }
    }
}
