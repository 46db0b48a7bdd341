using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;

namespace AlveNia.SystemTables
{
    /// <summary>
    /// Currency class for SysTable
    /// </summary>
    public class Currency : SysTableEntryBase
    {
        /// <summary>
        /// Currency Rate with respect to Language currency
        /// </summary>
        public Single? Rate { get; set; }

        /// <summary>
        /// Rate date of teh Currency
        /// </summary>
        public DateTime? RateDate { get; set; }

        /// <summary>
        /// Return list of SysTableEntryBaseOfBase from the list of CurrencyDto
        /// </summary>
        /// <param name="list">List of CurrencyDto</param>
        /// <param name="cultureIdentifier">Culture ID</param>
        /// <param name="contextOrConnectionString">DB Connection String</param>
        /// <returns>List of SysTableEntryBaseOfBase</returns>
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<CurrencyDto> list, string cultureIdentifier = null, Object contextOrConnectionString = null)
        {
            List<SysTableEntryBaseOfBase> returnList = new List<SysTableEntryBaseOfBase>();
            // A null list gives an empty result rather than an exception.
            if (list != null)
            {
                // Each entry is visited as a SysTableEntryBaseDto, but the constructor still reads
                // Rate and RateDate because the runtime type stays CurrencyDto.
                foreach (SysTableEntryBaseDto item in list)
                {
                    // An entry with no language list gets one built from the Languages table,
                    // filtered by cultureIdentifier; this writes back into the caller's dto, and
                    // the lookup repeats for every such entry.
                    if (item.Languages == null)
                    {
                        Languages languages;

                        // Get the datafrom the database
                        languages = Languages.Get(cultureIdentifier, contextOrConnectionString);

                        // Create the list of unique string in it
                        item.Languages = new List<string>();
                        item.Languages.AddRange(languages.Entries.Select(entry => entry.CultureId));
                    }

                    AlveNia.SystemTables.Currency returnObject = new AlveNia.SystemTables.Currency(item);
                    returnList.Add(returnObject as SysTableEntryBaseOfBase);
                }
            }
            return returnList;
        }

        #region constructors
        public Currency()
        {
        }

        /// <summary>
        /// Only a CurrencyDto carries Rate and RateDate; any other dto leaves both null.
        /// </summary>
        public Currency(SysTableEntryBaseDto item)
            : base(item)
        {
            // Handle child class properties
            if (item is CurrencyDto)
            {
                // Get the child property values
                this.Rate = (item as CurrencyDto).Rate;
                this.RateDate = (item as CurrencyDto).RateDate;
            }
        }
        #endregion constructors

        #region Helper methods
        /// <summary>
        /// Method to check whether Selected Currency is App Default Currency or not
        /// </summary>
        /// <param name="CurrencyId">Currency Id</param>
        /// <param name="contextOrConnectionString">Connection String</param>
        /// <returns>IsAppDefaultCurrency</returns>
        public static bool IsAppDefaultCurrency(Int64 CurrencyId, Object contextOrConnectionString = null)
        {
            // True only when the currency row exists and some AppSettings row names it as the
            // default; an unknown id returns false.
            bool IsAppDefaultCurrency = false;

            TopContractsV01Entities dbContext;
            if (contextOrConnectionString is TopContractsV01Entities)
                dbContext = (TopContractsV01Entities)contextOrConnectionString;
            else
                dbContext = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));


            if (dbContext.Currencies.Any(srch => srch.CurrencyID == CurrencyId) == true)
            {
                // Any matching settings row counts, so several settings rows pointing at the same
                // currency still give true.
                if (dbContext.AppSettings.Any(srch => srch.DefaultCurrencyId == CurrencyId) == true)
                {
                    IsAppDefaultCurrency = true;
                }
            }
            return IsAppDefaultCurrency;
        }

        /// <summary>
        /// Method to Check If Currency Exists or Not (Based on ExternalID)
        /// </summary>
        /// <param name="ExternalId">External ID</param>
        /// <param name="contextOrConnectionString">Connection String</param>
        /// <returns>Currency exists or not</returns>
        public static bool CheckCurrencyExistance(string ExternalId, object contextOrConnectionString = null)
        {
            // The external id is compared as given, without trimming, unlike
            // GetCurrencyIDByExternalID.
            TopContractsV01Entities dbContext;
            if (contextOrConnectionString is TopContractsV01Entities)
                dbContext = (TopContractsV01Entities)contextOrConnectionString;
            else
                dbContext = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Get only matching Currency Record
            return dbContext.Currencies.Any(ct => ct.ExternalID == ExternalId);
        }

        /// <summary>
        /// Method to Check If Currency Exists or Not (Based on CurrencyID)
        /// </summary>
        /// <param name="CurrencyId">Currency ID</param>
        /// <param name="contextOrConnectionString">Connection String</param>
        /// <returns>Currency exists or not</returns>
        public static bool CheckCurrencyExistance(Int64 CurrencyId, object contextOrConnectionString = null)
        {
            TopContractsV01Entities dbContext;
            if (contextOrConnectionString is TopContractsV01Entities)
                dbContext = (TopContractsV01Entities)contextOrConnectionString;
            else
                dbContext = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Get only matching Currency Record
            return dbContext.Currencies.Any(ct => ct.CurrencyID == CurrencyId);
        }

        /// <summary>
        /// Method to get Currency ID based on External ID.
        /// </summary>
        /// <param name="ExternalID">External ID</param>
        /// <param name="contextOrConnectionString">Connection String</param>
        /// <returns>Currency ID</returns>
        public static Int64 GetCurrencyIDByExternalID(string ExternalID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities dbContext;
            if (contextOrConnectionString is TopContractsV01Entities)
                dbContext = (TopContractsV01Entities)contextOrConnectionString;
            else
                dbContext = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Get only matching Currency Record
            if (dbContext.Currencies.Any(ct => ct.ExternalID == ExternalID.Trim()) == true)
            {
                // Single throws if more than one currency shares the external id, so duplicates
                // surface as an exception rather than a pick.
                return dbContext.Currencies.Single(ct => ct.ExternalID == ExternalID.Trim()).CurrencyID;
            }
            // Zero means no match; callers must treat it as "not found" rather than a real id.
            return 0;
        }

        /// <summary>
        /// Method to get currency by currency ID
        /// </summary>
        /// <param name="Id">Currency ID</param>
        /// <param name="contextOrConnectionString">Connection criteria</param>
        /// <returns>Currency if Exists. </returns>
        public static CyleFen.Currency GetCurrencyByID(Int64 Id, object contextOrConnectionString = null)
        {
            TopContractsV01Entities dbContext;
            if (contextOrConnectionString is TopContractsV01Entities)
                dbContext = (TopContractsV01Entities)contextOrConnectionString;
            else
                dbContext = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Single throws when the id is missing, so callers must check existence first, for
            // example with CheckCurrencyExistance.
            return dbContext.Currencies.Single(ct => ct.CurrencyID == Id);
        }

        /// <summary>
        /// Method to Get Currency External ID based on Currency ID
        /// </summary>
        /// <param name="CurrencyID">Currency ID</param>
        /// <param name="contextOrConnectionString">Connection String</param>
        /// <returns>Currency External ID</returns>
        public static string GetCurrencyExternalID(Int64 CurrencyID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities dbContext;
            if (contextOrConnectionString is TopContractsV01Entities)
                dbContext = (TopContractsV01Entities)contextOrConnectionString;
            else
                dbContext = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Checking first keeps Single from throwing on an unknown id; a missing currency gives
            // an empty string.
            if (dbContext.Currencies.Any(et => et.CurrencyID == CurrencyID))
            {
                return dbContext.Currencies.Single(et => et.CurrencyID == CurrencyID).ExternalID;
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion Helper methods
    }
}
