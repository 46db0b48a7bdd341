/*
 * Maps currency rows between CurrencyDto objects and Currency records, and builds currencies for
 * tests. The Currencies constructor wraps each incoming DTO in a Currency, whose base record
 * constructor receives the DTO. GetDtoList reverses the mapping property by property. Each
 * Currency holds one pair of descriptions, so every outgoing DTO gets a single entry text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelneVio;
using AlveNia;

namespace DralaLix
{
    [Serializable]
    [XmlRoot("Currencies")]
    public class Currencies : SystemTableBase
    {
        public List<Currency> Records;

        /// <summary>
        /// A null records list leaves Records empty rather than null, so GetDtoList can always
        /// iterate it.
        /// </summary>
        public Currencies(string CultureIdentifier, List<CurrencyDto> records = null) : base(CultureIdentifier)
        {
            Records = new List<Currency>();
            if (records != null)
            {
                foreach (var r in records)
                {
                    Records.Add(new Currency(r));
                }
            }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to deserialize this type; Records
        /// still starts as an empty list.
        /// </summary>
        public Currencies()
        {
            Records = new List<Currency>();
        }

        public List<CurrencyDto> GetDtoList()
        {
            var recordDtos = new List<CurrencyDto>();

            CurrencyDto temp_dto;
            foreach (var x in Records)
            {
                temp_dto = new CurrencyDto();
                temp_dto.Deleted = x.Deleted;
                temp_dto.DisplayOrder = x.DisplayOrder;
                temp_dto.ExternalID = x.ExternalID;
                temp_dto.ID = x.ID;
                temp_dto.Inactive = x.Inactive;
                temp_dto.Locked = x.Locked;
                temp_dto.New = x.New;
                // Only the record's current long and short descriptions are sent, as a one-element
                // list.
                temp_dto.EntryTexts = new List<SysTableEntryText>
                                        {
                                            new SysTableEntryText
                                                {
                                                    DescLong = x.LongDescription,
                                                    DescShort = x.ShortDescription
                                                }
                                        };
                recordDtos.Add(temp_dto);
            }
            return recordDtos;
        }
    }

    public class Currency : SystemTableRecord
    {
        public Currency()
        {
            
        }

        public Currency(CurrencyDto BaseDtoRecord) : base(BaseDtoRecord)
        {
        }
        /// <summary>
        /// Builds and returns a separate record from explicit values without touching this
        /// instance; ID is not set here.
        /// </summary>
        public Currency PrepareCurrency(string ShortDesc, string LongDesc, bool Deleted, bool New, int DisplayOrder, string ExternalID, float Rate, bool Inactive = false, bool Locked = false)
        {
            return new Currency()
            {
                Deleted = Deleted,
                New = New,
                DisplayOrder =  DisplayOrder,
                ExternalID = ExternalID,
                Inactive = Inactive,
                Locked = Locked,
                LongDescription = LongDesc,
                ShortDescription = ShortDesc                
            };
        }
        /// <summary>
        /// Each call yields distinct text: ExternalID carries a new GUID and both descriptions
        /// carry a timestamp to the millisecond. DisplayOrder is random in 1 to 999 because
        /// Random.Next excludes its upper bound.
        /// </summary>
        public Currency PrepareCurrencyForTest(float Rate,bool Locked = false, bool Inactive = false)
        {
            var CallerIdentity = Tests.GetCallerIdentity();
            var record = new Currency();
            var stamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            var rnd = new Random();
            record.Deleted = false;
            record.New = true;
            record.DisplayOrder = rnd.Next(1, 1000);
            record.ExternalID = "External ID " + Guid.NewGuid();
            record.Inactive = Inactive;
            record.Locked = Locked;
            record.LongDescription = "Long Description " + stamp;
            record.ShortDescription = "Currency from " + CallerIdentity + " created at " + stamp;
            return record;
        }
    }
}
