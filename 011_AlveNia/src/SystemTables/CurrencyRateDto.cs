/*
 * Maps CurrencyRate entries into serializable objects holding a currency ID, an optional rate and
 * an optional rate date. The ID and common data come from the SysTableEntryBaseWithID base
 * constructor. The static list helper runs the base-level batch routine over the whole list before
 * building each object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using BelneVio;
using System.Data.Entity.Migrations;
using System.Data.Entity.Core;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

namespace AlveNia.SystemTables
{
    [Serializable]
    public class CurrencyRateDto : SysTableEntryBaseWithIDDto
    {
        public long CurrencyID { get; set; }
        public float? Rate { get; set; }
        public DateTime? RateDate { get; set; }

        public CurrencyRateDto()
        { }

        /// <summary>
        /// The base constructor fills the shared data. Other SysTableEntryBaseWithID subtypes get
        /// only that, with CurrencyID left at 0 and Rate and RateDate left null.
        /// </summary>
        public CurrencyRateDto(SysTableEntryBaseWithID baseEntry)
            : base(baseEntry)
        {
            if (baseEntry is AlveNia.SystemTables.CurrencyRate)
            {
                AlveNia.SystemTables.CurrencyRate contract = (AlveNia.SystemTables.CurrencyRate)baseEntry;

                this.CurrencyID = contract.CurrencyID;
                this.Rate = contract.Rate;
                this.RateDate = contract.RateDate;
            }
        }

        #region Static functions

        /// <summary>
        /// Returns one object per rate, in input order. An empty input gives an empty list.
        /// </summary>
        public static List<CurrencyRateDto> CreateListFromCurrencys(List<AlveNia.SystemTables.CurrencyRate> list)
        {
            List<SysTableEntryBaseWithID> baseList = list.Cast<SysTableEntryBaseWithID>().ToList();

            //Get the entry texts in one go, to save DB calls
            SysTableEntryBaseWithIDDto.CreateListFromSysTableEntryBase(baseList);

            List<CurrencyRateDto> returnList = new List<CurrencyRateDto>();

            foreach (AlveNia.SystemTables.CurrencyRate contract in list)
            {
                CurrencyRateDto baseObj = new CurrencyRateDto(contract);
                returnList.Add(baseObj);
            }

            return returnList;
        }

        #endregion Static functions
    }
}
