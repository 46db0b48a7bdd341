/*
 * Builds a CurrencyRates collection with one CurrencyRate per row of the CurrencyConversionRates
 * table, copying the ID, currency, rate, date and organization fields.
 */
namespace AlveNia.SystemTables
{
	using CyleFen;
	using BelneVio;
	using AlveNia;
	using System.Linq;
	using System.Collections.Generic;

	public class CurrencyRates : SysTableBaseOfBase<CurrencyRate>
	{
		#region Factory Methods

		public static CurrencyRates Get( bool IncludeInactiveEntries, object contextOrConnectionString = null)
		{
			CurrencyRates res = new CurrencyRates ();
			res.Entries = new List<CurrencyRate> ();
			// A TopContractsV01Entities passed in is reused; any other value, including null, goes
			// through getTestEnvName to build a new context.
			TopContractsV01Entities ctx = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities (AlveNia.Utilities.getTestEnvName (contextOrConnectionString));
		
			res.Entries.AddRange (ctx.CurrencyConversionRates.ToList ().
				Select (ctp => { return new CurrencyRate { ID = ctp.CurrencyConversionRatesID, CurrencyID = ctp.CurrencyID, Rate = ctp.Rate, RateDate = ctp.RateDate, OrganizationIdentifier = ctp.OrganizationIdentifier }; }));
			return res;
		}

		#endregion

	}
}
