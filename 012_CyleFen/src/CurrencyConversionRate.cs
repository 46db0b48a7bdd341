/*
 * Stores the conversion rate of one currency on a given date for an organization, with audit
 * details.
 */
namespace CyleFen
{
    using System;
    
    public class CurrencyConversionRate
    {
        public long CurrencyConversionRatesID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public long CurrencyID { get; set; }
        public System.DateTime RateDate { get; set; }
        /// <summary>
        /// Nullable single-precision float, so a row can hold no rate, and a stored rate keeps only
        /// about seven significant digits.
        /// </summary>
        public Nullable<float> Rate { get; set; }
        public byte[] TS { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }
    
        public virtual AppSetting AppSetting { get; set; }
        public virtual Currency Currency { get; set; }
        public virtual User User { get; set; }
    }
}
