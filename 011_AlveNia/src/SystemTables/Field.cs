/*
 * Converts field definitions between client DTOs, rows of the Storage entity context and this
 * class, and offers static lookups and bulk edits over the Fields table. GetListFromDto fills in
 * any missing language lists and then builds each Field through the DTO constructor. The internal
 * constructor copies a Storage row, builds per-culture texts, and loads either list items or
 * default entity fields, depending on the field type. Each static helper either reuses a passed
 * TopContractsV01Entities context or opens a new one. Passing the context on lets nested loads and
 * saves work against the same tracked entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlveNia.SystemTables
{
    using BelneVio;
    using Storage = CyleFen;
    using ValriBex;

    /// <summary>
    /// Holds one field definition; the base class supplies ID, ExternalID, DisplayOrder, Inactive,
    /// Locked, EntryTexts and OrganizationIdentifier, which the Storage constructor fills directly.
    /// </summary>
    public class Field : SysTableEntryBase
    {
        public long FieldGroupID { get; set; }
        public byte FieldType { get; set; }
        public int? FieldLength { get; set; }
        public bool? UseFirstAsDefault { get; set; }
        public FieldListItems FieldListItems { get; set; } // Only used for selectors, will hold the DropDown List Items of the selector.
        public List<Field> DefaultEntityFieldItems { get; set; } // Only used in case of entity fields, will hold the default set of fields for the entity.
        public bool? Mandatory { get; set; }
        public bool? AllowMultipleSelection { get; set; }
        public long? MandatoryCurrencyID { get; set; }
        public string DisplayFormat { get; set; }
        public long? MandatoryEventTypeID { get; set; }
        public string Formula { get; set; }
        /// <summary>
        /// Computed on each read from the current Formula through Utilities.FlipRTLCharAndUnify;
        /// nothing is cached, so changing Formula changes this value at once.
        /// </summary>
        public string FormulaRTL
        {
            get
            {
                return AlveNia.Utilities.FlipRTLCharAndUnify(Formula);
            }
        }
        public bool? IsCalculatedCurrency { get; set; }
        public long? FieldIDForCurrency { get; set; }
        public bool? AllowUnauthorizedUsers { get; set; }
        public long? LinkedFieldID { get; set; }
        public long? LinkedEntityID { get; set; }
        public string DefaultValue { get; set; }
        public bool? IsWholeNumber { get; set; }
        public float? MinimumNumericValue { get; set; }
        public float? MaximumNumericValue { get; set; }

        /// <summary>
        /// Returns base-typed entries so callers can mix them with other system-table lists; a null
        /// input list gives an empty list, not null.
        /// </summary>
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<FieldDto> list, string cultureIdentifier = null, object contextOrConnectionString = null)
        {
            List<SysTableEntryBaseOfBase> ret = new List<SysTableEntryBaseOfBase>();
            if (list != null)
            {
                foreach (FieldDto dto in list)
                {
                    // Languages.Get is called again for every DTO that lacks a language list, and
                    // the list is set on the caller's DTO object, so the input list is changed as
                    // a side effect.
                    if (dto.Languages == null)  // Used in initialization, when multi-language entries are not set in client. It is not passed to client to reduce I/O.
                    {
                        Languages langs = Languages.Get(cultureIdentifier, contextOrConnectionString);
                        dto.Languages = new List<string>();
                        dto.Languages.AddRange(langs.Entries.Select(entry => entry.CultureId));
                    }
                    // The context or connection string is passed on so list items without
                    // languages can load them the same way.
                    Field s = new Field(dto, contextOrConnectionString: contextOrConnectionString);
                    ret.Add(s);
                }
            }
            return ret;
        }
        // Constructors
        public Field() { }

        /// <summary>
        /// Accepts any SysTableEntryBaseDto; when it is not a FieldDto, only the members set by the
        /// base constructor are filled and every field-specific property keeps its default.
        /// </summary>
        public Field(SysTableEntryBaseDto sysTableEntryDto, object contextOrConnectionString = null)
            : base(sysTableEntryDto)
        {
            if (sysTableEntryDto is FieldDto)
            {
                FieldDto dto = sysTableEntryDto as FieldDto;
                this.FieldGroupID = dto.FieldGroupID;
                this.FieldType = dto.FieldType;
                this.FieldLength = dto.FieldLength;
                this.UseFirstAsDefault = dto.UseFirstAsDefault;
                this.Mandatory = dto.Mandatory;
                this.AllowMultipleSelection = dto.AllowMultipleSelection;
                // A DTO value of 0 means no reference and is stored as null; any other value is
                // copied unchanged. The same rule is applied to MandatoryEventTypeID,
                // FieldIDForCurrency, LinkedFieldID and LinkedEntityID below.
                if (dto.MandatoryCurrencyID == 0)
                    this.MandatoryCurrencyID = null;
                else
                    this.MandatoryCurrencyID = dto.MandatoryCurrencyID;
                this.DisplayFormat = dto.DisplayFormat;
                if (dto.MandatoryEventTypeID == 0)
                    this.MandatoryEventTypeID = null;
                else
                    this.MandatoryEventTypeID = dto.MandatoryEventTypeID;
                this.Formula = dto.Formula;
                this.IsCalculatedCurrency = dto.IsCalculatedCurrency;
                if (dto.FieldIDForCurrency == 0)
                    this.FieldIDForCurrency = null;
                else
                    this.FieldIDForCurrency = dto.FieldIDForCurrency;
                this.AllowUnauthorizedUsers = dto.AllowUnauthorizedUsers;
                if (dto.LinkedFieldID == 0)
                    this.LinkedFieldID = null;
                else
                    this.LinkedFieldID = dto.LinkedFieldID;
                if (dto.LinkedEntityID == 0)
                    this.LinkedEntityID = null;
                else
                    this.LinkedEntityID = dto.LinkedEntityID;
                this.DefaultValue = dto.DefaultValue;
                this.IsWholeNumber = dto.IsWholeNumber;
                this.MinimumNumericValue = dto.MinimumNumericValue;
                this.MaximumNumericValue = dto.MaximumNumericValue;
                // Deal With field list items
                if (dto.FieldListItems != null && dto.FieldListItems.Count > 0)
                {
                    // FieldListItems is created only when the DTO carries at least one item, so an
                    // empty or missing list leaves the property null rather than an empty
                    // collection.
                    FieldListItems = new FieldListItems();
                    FieldListItems.Entries = new List<FieldListItem>();
                    foreach(FieldListItemDto FliDto in dto.FieldListItems)
                    {
                        if (FliDto.Languages == null)  // Used in initialization, when multi-language entries are not set in client. It is not passed to client to reduce I/O.
                        {
                            // Unlike GetListFromDto, no culture identifier is passed here; null is
                            // used, while the same context or connection string is reused.
                            Languages langs = Languages.Get(null, contextOrConnectionString);
                            FliDto.Languages = new List<string>();
                            FliDto.Languages.AddRange(langs.Entries.Select(entry => entry.CultureId));
                        }
                        FieldListItems.Entries.Add(new FieldListItem(FliDto));
                    }
                }
            }
        }

        /// <summary>
        /// Builds a Field from a database row; unlike the DTO constructor, zero IDs are not mapped
        /// to null here, because the row values are copied as they are.
        /// </summary>
        internal Field(Storage.Field efField, bool IncludeInactiveEntries = false, string CultureIdentifier = null, object contextOrConnectionString = null)
            : base()
        {
            // Left null, so the ToDictionary below always uses the inline selector.
            Func<Storage.FieldsLNG, SysTableEntryText> select = null;

            this.FieldGroupID = efField.FieldGroupID;
            this.DisplayOrder = efField.DisplayOrder;
            this.ExternalID = efField.ExternalID;
            this.ID = efField.FieldID;
            this.Inactive = efField.Inactive;
            this.Locked = efField.Locked;
            // Texts are keyed by the trimmed culture ID; ToDictionary throws if two translations
            // trim to the same culture. An inactive field gets a "*" prefix on its short text, so
            // "Amount" becomes "*Amount".
            this.EntryTexts = efField.FieldsLNGs.OrderByDescending(lngent => lngent.Language.Locked).ToDictionary(k => k.CultureId.Trim(), select ?? (e => new SysTableEntryText() { DescLong = e.DescLong, DescShort = (efField.Inactive ? "*" : "") + e.DescShort }));
            this.FieldType = efField.FieldType;
            this.FieldLength = efField.FieldLength;
            this.UseFirstAsDefault = efField.UseFirstAsDefault;
            this.Mandatory = efField.Mandatory;
            this.AllowMultipleSelection = efField.AllowMultipleSelection;
            this.MandatoryCurrencyID = efField.MandatoryCurrencyID;
            this.DisplayFormat = efField.DisplayFormat;
            this.MandatoryEventTypeID = efField.MandatoryEventTypeID;
            this.Formula = efField.Formula;
            this.IsCalculatedCurrency = efField.IsCalculatedCurrency;
            this.FieldIDForCurrency = efField.FieldIDForCurrency;
            this.AllowUnauthorizedUsers = efField.AllowUnauthorizedUsers;
            this.LinkedFieldID = efField.LinkedFieldID;
            this.LinkedEntityID = efField.LinkedEntityID;
            this.DefaultValue = efField.DefaultValue;
            this.IsWholeNumber = efField.IsWholeNumber;
            this.MinimumNumericValue = efField.MinimumNumericValue;
            this.MaximumNumericValue = efField.MaximumNumericValue;
            this.OrganizationIdentifier = efField.OrganizationIdentifier;
            // Deal With field list items
            if (efField.FieldListItems.Count > 0 && efField.FieldType == (byte)FieldTypes.ListSingle) // obsolete attribute FieldsListType.List (Values = FieldTypes.List)
                this.FieldListItems = FieldListItems.Get(this.ID.Value, IncludeInactiveEntries, true, CultureIdentifier, contextOrConnectionString);
            // Deal With Default Fields If Type is Entity It becomes an entity field -- when calling from Eaf to get Entity info 
            else if (efField.FieldType == (byte)FieldTypes.EntityLink)
            {
                // An entity-link field without LinkedEntityID gets no default fields, and
                // DefaultEntityFieldItems stays null.
                if (efField.LinkedEntityID.HasValue)
                {
                    DefaultEntityFieldItems = ContractTypesFieldsToCreateDefault.GetDefaultEntityFields(Convert.ToInt64(efField.LinkedEntityID), contextOrConnectionString);
                }
            }
        }

        public static Field GetFieldByID(long fieldId, object contextOrConnectionString = null)
        {
            // An existing TopContractsV01Entities context is reused and its changes are shared. Any
            // other value is passed to Utilities.getTestEnvName to build a new context. Every
            // method below opens its context the same way.
            Storage.TopContractsV01Entities ent = contextOrConnectionString is Storage.TopContractsV01Entities ? (Storage.TopContractsV01Entities)contextOrConnectionString : new Storage.TopContractsV01Entities(AlveNia.Utilities.getTestEnvName(contextOrConnectionString));
            // Checks existence first and then loads the row; SingleOrDefault throws if more than
            // one row has the ID. Inactive list items are included, and the context is passed on
            // so nested loads share it.
            if (ent.Fields.Any(fld => fld.FieldID == fieldId))
                return new Field(ent.Fields.SingleOrDefault(fld => fld.FieldID == fieldId), IncludeInactiveEntries: true, contextOrConnectionString: ent);
            else
                return null;
        }

        /// <summary>
        /// Returns the short text of one list item in one culture, or null when listItemID is null,
        /// the field does not exist, is not a single-select list, lacks the item, or has no
        /// translation for cultureID.
        /// </summary>
        public static string GetValueOfListTypeFieldByID(long fieldId, long? listItemID, string cultureID, object contextOrConnectionString = null)
        {
            if (listItemID == null)
                return null;
            Storage.TopContractsV01Entities ent = contextOrConnectionString is Storage.TopContractsV01Entities ? (Storage.TopContractsV01Entities)contextOrConnectionString : new Storage.TopContractsV01Entities(AlveNia.Utilities.getTestEnvName(contextOrConnectionString));
            if (ent.Fields.Any(fld => fld.FieldID == fieldId))
            {
                Storage.Field field = ent.Fields.First(fld => fld.FieldID == fieldId);
                if (field.FieldType != (byte)FieldTypes.ListSingle)
                    return null;
                Storage.FieldListItem fli = field.FieldListItems.FirstOrDefault(eff => eff.FieldListItemID == listItemID);
                // Stored culture IDs are trimmed before comparison but cultureID itself is not, so
                // the caller must pass it without padding.
                Storage.FieldListItemsLNG fliLn = fli?.FieldListItemsLNGs.FirstOrDefault(flng => flng.CultureId.Trim() == cultureID);

                return fliLn?.DescShort;
            }
            else
                return null;
        }

        /// <summary>
        /// Looks a field up by the entity it links to; SingleOrDefault throws if several fields
        /// link to the same entity.
        /// </summary>
        public static Field GetFieldByLinkedID(long LinkedEntityId, object contextOrConnectionString = null)
        {
            Storage.TopContractsV01Entities ent = contextOrConnectionString is Storage.TopContractsV01Entities ? (Storage.TopContractsV01Entities)contextOrConnectionString : new Storage.TopContractsV01Entities(AlveNia.Utilities.getTestEnvName(contextOrConnectionString));
            if (ent.Fields.Any(fld => fld.LinkedEntityID == LinkedEntityId))
                return new Field(ent.Fields.SingleOrDefault(fld => fld.LinkedEntityID == LinkedEntityId), IncludeInactiveEntries: true, contextOrConnectionString: ent);
            else
                return null;
        }
        /// <summary>
        /// Reads the contract type whose ID equals the given value and returns its SelectorFieldID.
        /// There is no 0 fallback: a missing contract type or a null SelectorFieldID raises an
        /// exception.
        /// </summary>
        public static long GetSelectorFieldIDByLinkedID(long LinkedEntityId, object contextOrConnectionString = null)
        {
            Storage.TopContractsV01Entities ent = contextOrConnectionString is Storage.TopContractsV01Entities ? (Storage.TopContractsV01Entities)contextOrConnectionString : new Storage.TopContractsV01Entities(AlveNia.Utilities.getTestEnvName(contextOrConnectionString));
            return (ent.ContractTypes.SingleOrDefault(fld => fld.ContractTypeID == LinkedEntityId)).SelectorFieldID.Value;
        }

        public static void RemoveEntityFieldsDividerIfAny(object contextOrConnectionString = null)
        {
            Storage.TopContractsV01Entities ent = contextOrConnectionString is Storage.TopContractsV01Entities ? (Storage.TopContractsV01Entities)contextOrConnectionString : new Storage.TopContractsV01Entities(AlveNia.Utilities.getTestEnvName(contextOrConnectionString));
            // Cuts each matching ExternalID at the first "^^||^^" marker, so "Amount^^||^^12"
            // becomes "Amount". The query is materialized with ToList before the loop changes the
            // entities.
            foreach (Storage.Field field in ent.Fields.Where(f => f.ExternalID.Contains("^^||^^")).ToList())
                field.ExternalID = field.ExternalID.Substring(0, field.ExternalID.IndexOf("^^||^^"));
            // When a shared context is passed, this save also commits any other pending changes
            // tracked in that context.
            ent.SaveChanges();
        }
        /// <summary>
        /// Maps old field IDs (int keys) to new IDs (long values) and rewrites references to them
        /// in calculated-field formulas, then saves once.
        /// </summary>
        public static void CorrectCalculatedFieldsFormula(Dictionary<int, long> newFieldIDsDictionary, object contextOrConnectionString = null)
        {
            Storage.TopContractsV01Entities ent = contextOrConnectionString is Storage.TopContractsV01Entities ? (Storage.TopContractsV01Entities)contextOrConnectionString : new Storage.TopContractsV01Entities(AlveNia.Utilities.getTestEnvName(contextOrConnectionString));
            List<Storage.Field> calculatedFieldsList = new List<Storage.Field>();
            // Get calculated fields list
            calculatedFieldsList = ent.Fields.Where(fld => (fld.FieldType == (int)FieldTypes.CalculatedRealNumber || fld.FieldType == (int)FieldTypes.CalculatedDate) && fld.Formula != null && fld.Formula != "").ToList();
            foreach (KeyValuePair<int, long> kvp in newFieldIDsDictionary)
            {
                string oldFieldId = kvp.Key.ToString();
                string newFieldId = kvp.Value.ToString();
                // Only formulas that contain the old ID followed by "}}}" are picked, and every
                // "Field." + old ID + "}}}" reference in the formula is replaced. Keys are applied
                // in dictionary order on the same loaded entities, so a formula already rewritten
                // from one key can be matched again by a later key whose text appears in the new
                // ID.
                foreach (Storage.Field fld in calculatedFieldsList.Where(form => (form.Formula.Contains(oldFieldId + "}}}"))))
                {
                    string newFormula = fld.Formula;
                    // Whole references are swapped, so with old ID -1 and new ID 507, a formula
                    // holding {{{Field.-1}}} and {{{Field.-12}}} becomes {{{Field.507}}} and {{{Field.-12}}}.
                    newFormula = newFormula.Replace("Field." + oldFieldId + "}}}", "Field." + newFieldId + "}}}");
                    fld.Formula = newFormula;
                }
            }
            // A single save covers every rewritten formula; if the dictionary is empty or nothing
            // matches, the save runs with no field changes.
            ent.SaveChanges();
        }
        public static Storage.Field GetEfFieldByID(long FieldID, object contextOrConnectionString = null)
        {
            Storage.TopContractsV01Entities ent = contextOrConnectionString is Storage.TopContractsV01Entities ? (Storage.TopContractsV01Entities)contextOrConnectionString : new Storage.TopContractsV01Entities(AlveNia.Utilities.getTestEnvName(contextOrConnectionString));
            // Single throws when no field or more than one field has this ID, so callers get an
            // exception instead of null.
            return (ent.Fields.Single(ct => ct.FieldID == FieldID));
        }
        public static Storage.Field GetEfFieldByExternalID(string FieldExternalId, object contextOrConnectionString = null)
        {
            Storage.TopContractsV01Entities ent = contextOrConnectionString is Storage.TopContractsV01Entities ? (Storage.TopContractsV01Entities)contextOrConnectionString : new Storage.TopContractsV01Entities(AlveNia.Utilities.getTestEnvName(contextOrConnectionString));
            // The external ID is compared as given, without trimming, and Single throws on zero or
            // several matches.
            return (ent.Fields.Single(ct => ct.ExternalID == FieldExternalId));
        }
        public static long GetFieldIDByExternalID(string ExternalID, object contextOrConnectionString = null)
        {
            Storage.TopContractsV01Entities ent = contextOrConnectionString is Storage.TopContractsV01Entities ? (Storage.TopContractsV01Entities)contextOrConnectionString : new Storage.TopContractsV01Entities(AlveNia.Utilities.getTestEnvName(contextOrConnectionString));
            // The argument is trimmed before comparison, but stored external IDs are not, so " X "
            // matches a stored "X" and a stored "X " is never matched; no match returns 0.
            if (ent.Fields.Any(ct => ct.ExternalID == ExternalID.Trim()))
                return (ent.Fields.Single(ct => ct.ExternalID == ExternalID.Trim()).FieldID);
            else
                return 0;
        }
        /// <summary>
        /// Returns string.Empty rather than null when no field has the ID; a stored null ExternalID
        /// is returned as null.
        /// </summary>
        public static string GetFieldExternalID(long FieldID, object contextOrConnectionString = null)
        {
            Storage.TopContractsV01Entities ent = contextOrConnectionString is Storage.TopContractsV01Entities ? (Storage.TopContractsV01Entities)contextOrConnectionString : new Storage.TopContractsV01Entities(AlveNia.Utilities.getTestEnvName(contextOrConnectionString));
            if (ent.Fields.Any(et => et.FieldID == FieldID))
                return (ent.Fields.Single(et => et.FieldID == FieldID).ExternalID);
            else
                return string.Empty;
        }
    }
}
