/*
 * Collects currency rates under the XML root element CurrencyRates. Each entry is built from a
 * CurrencyRateDto, and GetDtoList turns the list back into DTOs. The culture identifier is passed
 * on to SystemTableBase.
 */
using System;
using System.Collections.Generic;
using AlveNia;
using AlveNia.SystemTables;
using System.Xml.Serialization;
using And = System.Xml.Serialization.XmlAttributeAttribute;
using Nee = System.Xml.Serialization.XmlIgnoreAttribute;

namespace DralaLix
{
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("CurrencyRates")]
    public class CurrencyRates : SystemTableBase
    {
        /// <summary>
        /// A public field, so XmlSerializer writes it. Both constructors set it to a list, so it
        /// starts out non-null.
        /// </summary>
        public List<CurrencyRate> Records;

        public CurrencyRates(string CultureIdentifier, List<CurrencyRateDto> records = null)
            : base(CultureIdentifier)
        {
            Records = new List<CurrencyRate>();
            // Null records leave the list empty.
            if (records != null)
            {
                foreach (CurrencyRateDto record in records)
                {
                    Records.Add(new CurrencyRate(record));
                }
            }
        }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to create the object before it fills it.
        /// </summary>
        public CurrencyRates():base()
        {
            Records = new List<CurrencyRate>();
        }

        /// <summary>
        /// Each rate becomes a new DTO with the same ID, flags and values, in list order.
        /// </summary>
        public List<CurrencyRateDto> GetDtoList()
        {
            List<CurrencyRateDto> dtos = new List<CurrencyRateDto>();
            foreach (CurrencyRate record in Records)
            {
                CurrencyRateDto dto = new CurrencyRateDto();
                dto.Deleted = record.Deleted;
                dto.ID = record.ID;
                dto.New = record.New;
                dto.CurrencyID = record.CurrencyID;
                dto.Rate = record.Rate;
                dto.RateDate = record.RateDate;
                dtos.Add(dto);
            }
            return dtos;
        }

    }

}
