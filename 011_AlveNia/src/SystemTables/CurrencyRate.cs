/*
 * Holds one currency rate row and builds such rows from CurrencyRateDto objects. The rows are
 * returned typed as the shared base so they fit generic system-table lists.
 */
using System;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Collections.Generic;
using BelneVio;

namespace AlveNia.SystemTables
{
    public class CurrencyRate : SysTableEntryBaseWithID
    {
        public long CurrencyID { get; set; }
        public float? Rate { get; set; }
        public DateTime? RateDate { get; set; }

        /// <summary>
        /// Hides the base method of the same name. A null input list yields an empty list, never
        /// null.
        /// </summary>
        public static new List<SysTableEntryBaseOfBase> GetListFromDto(List<CurrencyRateDto> list, string SingleLanguageIdentifier = null)
        {
            List<SysTableEntryBaseOfBase> nList = new List<SysTableEntryBaseOfBase>();

            if (list != null)
                foreach (var item in list)
                {
                    CurrencyRate nitem = new CurrencyRate(item);
                    nList.Add(nitem);
                }

            return nList;
        }

        public CurrencyRate() { }
        public CurrencyRate(SysTableEntryBaseWithIDDto item)
            : base(item)
        {
            // A DTO of any other type leaves CurrencyID at 0 and Rate and RateDate null.
            if (item is CurrencyRateDto)
            {
                this.CurrencyID = (item as CurrencyRateDto).CurrencyID;
                this.Rate = (item as CurrencyRateDto).Rate;
                this.RateDate = (item as CurrencyRateDto).RateDate;
            }
        }
    }
}
