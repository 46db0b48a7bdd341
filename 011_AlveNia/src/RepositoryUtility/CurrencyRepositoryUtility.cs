/*
 * Turns a currency entity into an ID and name pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyleFen;
using AlveNia.Models.CurrencyModels;
using AlveNia.Models.CommonModels;

namespace AlveNia.RepositoryUtility
{
    public static class CurrencyRepositoryUtility
    {
        public static KeyValuePair<long, string>
                ToModel(this Currency o)
        {
            // Trim lets culture IDs with surrounding spaces match. If no row is en-US, the next
            // line's read of DescShort throws.
            var longDescForUsCulture = o.CurrenciesLNGs.FirstOrDefault(x => x.CultureId.Trim() == "en-US");
            return new KeyValuePair<long, string>(o.CurrencyID, longDescForUsCulture.DescShort);
        }
    }
}
