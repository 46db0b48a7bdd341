/*
 * Reads currency rows for the current culture and returns them in two shapes: id-to-short-name
 * pairs, and full view models for the currency list. Both methods open their own context, turn off
 * change tracking and keep only rows whose trimmed CultureId equals
 * CultureRepositoryUtility.CurrentCultureID, so a currency with no row in that culture is left
 * out.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AlveNia.Models.CurrencyModels;
using AlveNia.RepositoryUtility;
using CyleFen;

namespace AlveNia.Repository
{
    public class CurrencyRepository
    {
        /// <summary>
        /// Gets a list of currency short name pairs containing currency id and short name (short description)
        /// </summary>
        public List<KeyValuePair<long, string>> GetCurrencyNames()
        {
            using (var context = new TopContractsV01Entities())
            {
                // The anonymous projection runs in the database, and AsEnumerable then switches to
                // in-memory LINQ, because LINQ to Entities cannot translate the KeyValuePair
                // constructor. No ordering is applied, so pairs come back in whatever order the
                // store returns them.
                var lstCurrencies = context.CurrenciesLNGs.Where(x => x.CultureId.Trim() 
                    == CultureRepositoryUtility.CurrentCultureID)
                    .AsNoTracking()
                    .Select(x => new
                    {
                        ID = x.CurrencyID,
                        Name = x.DescShort
                    }).AsEnumerable().Select(x => new KeyValuePair<long,string>(x.ID, x.Name)).ToList();

               return (lstCurrencies);

                
            }
        }

        /// <summary>
        /// Returns a list of currencymodels containing info about the id and descriptions. Used in currencylist
        /// </summary>
        public List<CurrencyViewModel> GetCurrencyModels()
        {
            using (var context = new TopContractsV01Entities())
            {
                // Projecting straight into CurrencyViewModel works inside the query because it
                // uses an object initializer; ExternalID, DisplayOrder and Inactive come from the
                // related Currency row.
                var lstCurrencies = context.CurrenciesLNGs.Where(x => x.CultureId.Trim()
                    == CultureRepositoryUtility.CurrentCultureID)
                    .AsNoTracking()
                    .Select(x => new CurrencyViewModel
                                    {
                                        ID = x.CurrencyID,
                                        ShortDescription = x.DescShort,
                                        LongDescription = x.DescLong,
                                        ExternalID = x.Currency.ExternalID,
                                        DisplayOrder = x.Currency.DisplayOrder,
                                        Inactive = x.Currency.Inactive
                                    }).ToList();

                return (lstCurrencies);
            }
        }
    }
}
