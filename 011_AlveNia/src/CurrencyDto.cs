/*
 * Wraps a Currency system-table entry as a transfer object. The base constructor copies the shared
 * entry data, then Rate and RateDate are copied when the entry really is a Currency, and
 * CreateListFromCurrencys maps a whole list in its original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;

using AlveNia.SystemTables;
using BelneVio;

using ValriBex;

namespace AlveNia
{
    public class CurrencyDto : SysTableEntryBaseDto
    {
        public float? Rate { get; set; }

        public DateTime? RateDate { get; set; }

        #region constructors

        public CurrencyDto()
        {
        }

        public CurrencyDto(SysTableEntryBase baseEntry)
            : base(baseEntry)
        {
            // Any other SysTableEntryBase subtype still yields a DTO, but with Rate and RateDate
            // left null.
            if (baseEntry is Currency) // check just in case
            {
                Currency entry = (Currency)baseEntry;

                this.Rate = entry.Rate;
                this.RateDate = entry.RateDate;
            }
        }

        public static List<CurrencyDto> CreateListFromCurrencys(List<Currency> list)
        {
            // A null list throws from Cast here; an empty list ends in an empty result.
            var BaseList = list.Cast<SysTableEntryBaseOfBase>().ToList();
            SysTableEntryBaseDto.CreateListFromSysTableEntryBase(BaseList);

            var resList = new List<CurrencyDto>();
            CurrencyDto entry;
            foreach (Currency entryOrg in list)
            {
                entry = new CurrencyDto(entryOrg);
                resList.Add(entry);
            }
            return resList;
        }
        #endregion constructors

    }
}
