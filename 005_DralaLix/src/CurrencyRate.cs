/*
 * Holds one exchange rate for a currency on a given date as a system table record. It is built
 * from a CurrencyRateDto or through two factory methods, and CurrencyRates turns lists of it back
 * into DTOs.
 */
using System;
using AlveNia;
using AlveNia.SystemTables;
using AlveNia.Models;

namespace DralaLix
{
    public class CurrencyRate : SystemTableRecord
    {

        public Int64 CurrencyID
        {
            get;
            set;
        }

        public float? Rate
        {
            get;
            set;
        }

        public DateTime? RateDate
        {
            get;
            set;
        }


        public CurrencyRate() { }


        /// <summary>
        /// Copies the DTO's Deleted and New flags and its ID, together with the rate data.
        /// </summary>
        public CurrencyRate(CurrencyRateDto BaseDtoRecord)
        {
            Deleted = BaseDtoRecord.Deleted;
            New = BaseDtoRecord.New;
            ID = BaseDtoRecord.ID;
            CurrencyID = BaseDtoRecord.CurrencyID;
            Rate = BaseDtoRecord.Rate;
            RateDate = BaseDtoRecord.RateDate;
        }

        /// <summary>
        /// ID is not set, so it keeps its default value.
        /// </summary>
        public CurrencyRate prepareCurrencyRate(Int64 CurrencyID, float Rate, DateTime RateDate, bool New, bool Deleted)
        {
            return new CurrencyRate
            {
                CurrencyID = CurrencyID,
                Rate = Rate,
                RateDate = RateDate,
                New = New,
                Deleted = Deleted
            };
        }

        /// <summary>
        /// Works the same as prepareCurrencyRate, with New fixed to true and Deleted to false.
        /// </summary>
        public CurrencyRate prepareCurrencyRateForTest(Int64 CurrencyID, float Rate, DateTime RateDate)
        {
            return new CurrencyRate
            {
                CurrencyID = CurrencyID,
                Rate = Rate,
                RateDate = RateDate,
                New = true,
                Deleted = false
            };
        }
    }
}
