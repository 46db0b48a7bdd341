/*
 * Holds field definitions and converts them between DTOs and in-memory records, and provides
 * builders for test fields. FieldsContainer wraps a list of Field objects: its constructor turns
 * each FieldDto into a Field, and GetDtoList turns them back, recursing into each field's list
 * items and default-entity sub-container. Field's DTO constructor always builds both nested
 * containers, while test-built fields leave them null unless they are set. Every test builder goes
 * through prepareFieldForTest, which advances a shared ID counter passed by ref and embeds the new
 * ID in the ExternalID; RemoveExternalIdDivider strips it off again.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BelneVio;
using AlveNia;
using ValriBex;

namespace DralaLix
{
    [Serializable]
    [XmlRoot("FieldsContainer")]
    public class FieldsContainer : SystemTableBase
    {
        /// <summary>
        /// This container is used for multiple purposes:
        /// 1- The records list holds different fields which belong to the same field group
        /// 2- The records list holds different fields which are required for the current operation
        /// 3- The records list holds zero or one element for a field that has a default entity as its original source
        /// </summary>
        public List<Field> Records;

        /// <summary>
        /// Each FieldDto becomes a Field with the same culture. Because each Field builds its own
        /// nested container, this recurses until a DTO has no default-entity list. A null records
        /// list gives an empty container.
        /// </summary>
        public FieldsContainer(string CultureIdentifier, List<FieldDto> records = null) : base(CultureIdentifier)
        {
            Records = new List<Field>();
            if (records != null)
            {
                foreach (var r in records)
                {
                    Records.Add(new Field(r,CultureIdentifier));
                }
            }
        }

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer; Records starts as an empty list.
        /// </summary>
        public FieldsContainer()
        {
            Records = new List<Field>();
        }

        /// <summary>
        /// Produces one FieldDto per field, recursing through FieldListItems and
        /// DefaultEntityFieldItems; nested containers that are null come out as null.
        /// </summary>
        public List<FieldDto> GetDtoList()
        {
            var recordDtos = new List<FieldDto>();

            FieldDto temp_dto;
            foreach (var x in Records)
            {
                temp_dto = new FieldDto();
                temp_dto.Deleted = x.Deleted;
                temp_dto.DisplayOrder = x.DisplayOrder;
                temp_dto.ExternalID = x.ExternalID;
                temp_dto.ID = x.ID;
                temp_dto.Inactive = x.Inactive;
                temp_dto.Locked = x.Locked;
                temp_dto.New = x.New;
                temp_dto.EntryTexts = new List<SysTableEntryText>
                                        {
                                            new SysTableEntryText
                                                {
                                                    DescLong = x.LongDescription,
                                                    DescShort = x.ShortDescription
                                                }
                                        };

                temp_dto.FieldGroupID = x.FieldGroupID;
                temp_dto.FieldType = x.FieldType;
                temp_dto.FieldLength = x.FieldLength;
                temp_dto.UseFirstAsDefault = x.UseFirstAsDefault;
                temp_dto.Mandatory = x.Mandatory;
                temp_dto.AllowMultipleSelection = x.AllowMultipleSelection;
                // Nullable IDs become 0 in the DTO, e.g. a field with no MandatoryCurrencyID sends
                // 0. The same holds for the event type, currency field, linked field and linked
                // entity IDs below.
                temp_dto.MandatoryCurrencyID = x.MandatoryCurrencyID ?? 0;
                temp_dto.DisplayFormat = x.DisplayFormat;
                temp_dto.MandatoryEventTypeID = x.MandatoryEventTypeID ?? 0;
                temp_dto.Formula = x.Formula;
                temp_dto.IsCalculatedCurrency = x.IsCalculatedCurrency;
                temp_dto.FieldIDForCurrency = x.FieldIDForCurrency ?? 0;
                temp_dto.AllowUnauthorizedUsers = x.AllowUnauthorizedUsers;
                temp_dto.LinkedFieldID = x.LinkedFieldID ?? 0;
                temp_dto.LinkedEntityID = x.LinkedEntityID ?? 0;
                temp_dto.DefaultValue = x.DefaultValue;
                temp_dto.IsWholeNumber = x.IsWholeNumber;
                temp_dto.MinimumNumericValue = x.MinimumNumericValue;
                temp_dto.MaximumNumericValue = x.MaximumNumericValue;
                temp_dto.FieldListItems = x.FieldListItems != null ? x.FieldListItems.GetDtoList() : null;
                temp_dto.DefaultEntityFieldItems = x.DefaultEntityFieldItems != null ? x.DefaultEntityFieldItems.GetDtoList() : null;
                recordDtos.Add(temp_dto);
            }
            return recordDtos;
        }
    }

    public class Field : SystemTableRecord
    {
        public long FieldGroupID { get; set; }
        public byte FieldType { get; set; }
        public int? FieldLength { get; set; }
        public bool? UseFirstAsDefault { get; set; }
        public bool? Mandatory { get; set; }
        public bool? AllowMultipleSelection { get; set; }
        public long? MandatoryCurrencyID { get; set; }
        public string DisplayFormat { get; set; }
        public long? MandatoryEventTypeID { get; set; }
        public string Formula { get; set; }
        public bool? IsCalculatedCurrency { get; set; }
        public long? FieldIDForCurrency { get; set; }
        public bool? AllowUnauthorizedUsers { get; set; }
        public long? LinkedFieldID { get; set; }
        public long? LinkedEntityID { get; set; }
        public string DefaultValue { get; set; }
        public bool? IsWholeNumber { get; set; }
        public float? MinimumNumericValue { get; set; }
        public float? MaximumNumericValue { get; set; }
        public FieldListItems FieldListItems { get; set; }
        public FieldsContainer DefaultEntityFieldItems { get; set; }

        public Field()
        {
            
        }

        /// <summary>
        /// The base record constructor receives the DTO first; the field-specific values are then
        /// copied one by one.
        /// </summary>
        public Field(FieldDto BaseDtoRecord, string CultureIdentifier) : base(BaseDtoRecord)
        {
            FieldGroupID = BaseDtoRecord.FieldGroupID;
            FieldType = BaseDtoRecord.FieldType;
            FieldLength = BaseDtoRecord.FieldLength;
            UseFirstAsDefault = BaseDtoRecord.UseFirstAsDefault;
            Mandatory = BaseDtoRecord.Mandatory;
            AllowMultipleSelection = BaseDtoRecord.AllowMultipleSelection;
            MandatoryCurrencyID = BaseDtoRecord.MandatoryCurrencyID;
            DisplayFormat = BaseDtoRecord.DisplayFormat;
            MandatoryEventTypeID = BaseDtoRecord.MandatoryEventTypeID;
            Formula = BaseDtoRecord.Formula;
            IsCalculatedCurrency = BaseDtoRecord.IsCalculatedCurrency;
            FieldIDForCurrency = BaseDtoRecord.FieldIDForCurrency;
            AllowUnauthorizedUsers = BaseDtoRecord.AllowUnauthorizedUsers;
            LinkedFieldID = BaseDtoRecord.LinkedFieldID;
            LinkedEntityID = BaseDtoRecord.LinkedEntityID;
            DefaultValue = BaseDtoRecord.DefaultValue;
            IsWholeNumber = BaseDtoRecord.IsWholeNumber;
            MinimumNumericValue = BaseDtoRecord.MinimumNumericValue;
            MaximumNumericValue = BaseDtoRecord.MaximumNumericValue;
            // Both nested containers are always created, even from null DTO lists, so a field read
            // from DTOs never has them null.
            DefaultEntityFieldItems = new FieldsContainer(CultureIdentifier, BaseDtoRecord.DefaultEntityFieldItems);
            FieldListItems = new FieldListItems(CultureIdentifier, BaseDtoRecord.FieldListItems);
        }

        /// <summary>
        /// Common base of every typed test builder. It advances the caller's ID counter by ref,
        /// then fills the record with timestamped descriptions, a random DisplayOrder in 1 to 999
        /// and the new ID. FieldType keeps its default for the calling builder to set.
        /// </summary>
        public static Field prepareFieldForTest(string descPrefix, ref int newFieldID, bool Inactive = false, bool Locked = false)
        {
            var CallerIdentity = Tests.GetCallerIdentity();
            
            var stamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            var rnd = new Random();
            // The counter moves away from zero and is written back, so calls that share one
            // variable get distinct IDs. Starting from 0 they yield -1, -2, -3; starting from 10
            // they yield 11, 12.
            newFieldID = new Field().IncrementID(newFieldID);

            return new Field()
                   {
                        Deleted = false,
                        New = true,
                        DisplayOrder = rnd.Next(1,1000),
                        Inactive = Inactive,
                        Locked = Locked,
                        LongDescription = (!string.IsNullOrEmpty(descPrefix) ? descPrefix : "Field Description ") + stamp,
                        ShortDescription = (!string.IsNullOrEmpty(descPrefix) ? descPrefix + "from " : "Field from ") + CallerIdentity + " created at " + stamp,
                        ID = newFieldID,
                        ExternalID = "External ID " + Guid.NewGuid() + "^^||^^" + newFieldID + "^^||^^"
                   };
        }

        /// <summary>
        /// This and the typed builders below call prepareFieldForTest and then set FieldType from
        /// the matching FieldTypes value. Convert.ToByte throws OverflowException if that value
        /// lies outside 0 to 255.
        /// </summary>
        public static Field PrepareTextFieldForTest(ref int newFieldID, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("Text Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.Text);

            return record;
        }

        public static Field PrepareTextAreaFieldForTest(ref int newFieldID, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("TextArea Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.TextArea);

            return record;
        }

        public static Field PrepareDateFieldForTest(ref int newFieldID, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("Date Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.Date);

            return record;
        }

        public static Field prepareNumericFieldForTest(ref int newFieldID, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("Numeric Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.Integer);

            return record;
        }

        /// <summary>
        /// The list items are edited in place, so the caller and the new field share the same
        /// FieldListItems object. Each item gets the new field's ID, which prepareFieldForTest has
        /// already advanced, so this must run after that call.
        /// </summary>
        public static Field prepareListSingleFieldForTest(ref int newFieldID, FieldListItems fieldListItems, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("List Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.ListSingle);

            // A null list, or a list with null Records, is stored as given and no IDs are changed.
            if (fieldListItems != null && fieldListItems.Records != null)
            {
                foreach (var r in fieldListItems.Records)
                {
                    r.FieldID = newFieldID;
                }
            }
            
            record.FieldListItems = fieldListItems;

            return record;
        }

        public static Field prepareBooleanFieldForTest(ref int newFieldID, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("Boolean Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.Boolean);

            return record;
        }

        public static Field prepareEventFieldForTest(ref int newFieldID, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("Event Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.EventLink);

            return record;
        }

        public static Field prepareUserFieldForTest(ref int newFieldID, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("User Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.UserLink);

            return record;
        }

        public static Field prepareDocumentFieldForTest(ref int newFieldID, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("Document Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.DocumentLink);

            return record;
        }

        public static Field prepareCurrencyFieldForTest(ref int newFieldID, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("Currency Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.Currency);

            return record;
        }

        /// <summary>
        /// DisplayFormat packs the prefix, the zero padding and the suffix into one string. For
        /// example, Prefix "INV-", PaddingZeroCount 4 and Suffix "-A" give "INV-num=4suf=-A".
        /// </summary>
        public static Field prepareAutonumberFieldForTest(ref int newFieldID, string Prefix, string Suffix, byte PaddingZeroCount, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("Autonumber Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.Autonumber);
            record.DisplayFormat = Prefix + "num=" + PaddingZeroCount + "suf=" + Suffix;
            return record;
        }

        /// <summary>
        /// A null LinkedEntityID leaves the field unlinked, and GetDtoList then sends 0.
        /// </summary>
        public static Field prepareCatalogFieldForTest(ref int newFieldID, long? LinkedEntityID, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("Catalog Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.EntityLink);
            record.LinkedEntityID = LinkedEntityID;
            
            return record;
        }

        public static Field prepareCalculatedRealNumberFieldForTest(ref int newFieldID, string Formula, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("Calculated Real Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.CalculatedRealNumber);
            record.Formula = Formula;

            return record;
        }

        /// <summary>
        /// Here the currency is fixed through MandatoryCurrencyID. The next builder instead takes
        /// it from another field through FieldIDForCurrency; each builder sets only one of the two.
        /// </summary>
        public static Field prepareCalculatedCurrencyFieldWithFixedCurrencyForTest(ref int newFieldID, long CurrencyID, string Formula, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("Calculated Currency Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.CalculatedCurrency);
            record.Formula = Formula;
            record.MandatoryCurrencyID = CurrencyID;
            return record;
        }

        public static Field prepareCalculatedCurrencyFieldWithFormulaFieldForTest(ref int newFieldID, long CurrencyFieldID, string Formula, bool Inactive = false, bool Locked = false)
        {
            var record = prepareFieldForTest("Calculated Currency Field", ref newFieldID, Inactive, Locked);
            record.FieldType = Convert.ToByte(FieldTypes.CalculatedCurrency);
            record.Formula = Formula;
            record.FieldIDForCurrency = CurrencyFieldID;

            return record;
        }

        /// <summary>
        /// Reverses the ExternalID layout made by prepareFieldForTest: "External ID
        /// &lt;guid&gt;^^||^^7^^||^^" becomes "External ID &lt;guid&gt;". A string without the
        /// divider is returned unchanged, and a null ExternalID throws NullReferenceException.
        /// </summary>
        public static string RemoveExternalIdDivider(string ExternalID)
        {
            var dividerIndex = ExternalID.IndexOf("^^||^^");
            if (dividerIndex < 0)
            {
                return ExternalID;
            }
            return ExternalID.Substring(0, dividerIndex);
        }

        /// <summary>
        /// Uses no instance state, so callers create a throwaway Field just to call it. Positive
        /// IDs go up by one and zero or negative IDs go down by one, e.g. 3 gives 4, 0 gives -1 and
        /// -4 gives -5. The caller's variable is not changed, so callers must store the result
        /// themselves.
        /// </summary>
        public int IncrementID(int id)
        {
            if (id > 0)
            {
                return (id = id + 1);
            }
            else
            {
                return (id = id - 1);
            }
        }

    }
}
