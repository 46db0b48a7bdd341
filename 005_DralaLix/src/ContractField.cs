/*
 * Wraps raw AlveNia.ContractField records in typed field objects that serialize through YAXLib and
 * XmlSerializer, resolving external IDs and display text as they go. Each subclass constructor
 * parses the record's string FieldValue into its own value type, unless ignoreValue is true, in
 * which case the value keeps its default. It then copies FieldType and looks up the ExternalID
 * from the record's EntryId. External-ID properties query the AlveNia.SystemTables lookups on
 * every read, and several DisplayValue getters create a service and query it on each call, so
 * reading them in a loop repeats that work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveNia;
using AlveNia.SystemTables;
using AlbeRio;
using YAXLib;
using System.Xml.Serialization;
using System.Globalization;
using System.Runtime.Serialization;
using BelneVio;
using AlveNia.Models.ContractFieldGroupModels;

namespace DralaLix
{
    /// <summary>
    /// Non-generic base, so fields of different value types can be handled through one reference
    /// type. The field types are named for the services, whose messages carry fields of each.
    /// </summary>
    [System.Serializable]
    [KnownType(typeof(TextField)), KnownType(typeof(NumericField)), KnownType(typeof(DateField)), KnownType(typeof(ListField)), KnownType(typeof(CatalogField))]
    [KnownType(typeof(AutonumberField)), KnownType(typeof(BooleanField)), KnownType(typeof(CalculatedCurrencyField)), KnownType(typeof(CalculatedRealNumberField))]
    [KnownType(typeof(CurrencyField)), KnownType(typeof(DocumentField)), KnownType(typeof(EventField)), KnownType(typeof(UserField))]
    public abstract class ContractField
    {
        /// <summary>
        /// Identification external-key for a field
        /// </summary>
        [YAXSerializeAsAttribute("FieldExternalID")]
        public string ExternalID { get; set; }

        /// <summary>
        /// Identification of a field
        /// </summary>
        public long FieldID { get; protected set; }

        /// <summary>
        /// Value of the list or catalog field as can be displayed as it is
        /// </summary>
        public virtual string DisplayValue { get; set; }

        /// <summary>
        /// Value of the list or catalog field as can be displayed in the given format
        /// </summary>
        /// <param name="Format">Representation format for the field value</param>
        /// <returns>Value of the list or catalog field in a particular format</returns>
        public virtual string GetDisplayValueWithFormat(string Format) { return null; }
    }

    /// <summary>
    /// Holds the typed value. Subclasses fill FieldType from the source record, because this class
    /// never sets it.
    /// </summary>
    [System.Serializable]
    public class ContractField<T> : ContractField
    {
        // This private constructor must remain like this
        // Otherwise, XML serialization would not initate a parameterless constructor causing an exception
        private ContractField() { }
        /// <summary>
        /// Sets FieldID and ExternalID from the record's EntryId. Every subclass below repeats the
        /// ExternalID lookup after this runs.
        /// </summary>
        public ContractField(AlveNia.ContractField cFld)
        {
            FieldID = cFld.EntryId;
            ExternalID = AlveNia.SystemTables.Field.GetFieldExternalID(cFld.EntryId);
        }

        /// <summary>
        /// Value of the generic field
        /// </summary>
        [YAXSerializeAsAttribute("FieldValue")]
        public T FieldValue { get; set; }

        /// <summary>
        /// Type of the field
        /// </summary>
        [YAXAttributeForClass]
        public FieldTypes FieldType { get; protected set; }
    }

    /// <summary>
    /// Text type of field class
    /// </summary>
    [System.Serializable]
    public class TextField : ContractField<string>
    {
        /// <summary>
        /// Value of the field
        /// Does not need to be decorated by a serialization attribute since
        /// CDataValue holds the serializable value.
        /// </summary>
        [XmlIgnore]
        [YAXDontSerialize]
        public string FieldValue { get; set; }

        /// <summary>
        /// The value reaches YAX output through this property, because the FieldValue it reads is
        /// the TextField one, which hides the inherited generic property and is excluded from both
        /// serializers.
        /// </summary>
        [YAXSerializeAsAttribute("FieldCDataValue")]
        public string CDataValue
        {
            get
            {
                // Empty or null text serializes as no attribute value (null) rather than as an
                // empty CDATA block.
                if (!String.IsNullOrEmpty(FieldValue))
                    return BelneVio.Utilities.GetCDataText(FieldValue);
                else return null;
            }
            set
            {
                // Every CDATA opening and closing marker is removed, including any inside the
                // text. For example "<![CDATA[a]]>" becomes "a", and an empty input becomes null.
                FieldValue = !String.IsNullOrEmpty(value) ?
                    value.Replace("<![CDATA[", String.Empty).Replace("]]>", String.Empty) :
                    null;

            }
        }

        /// <summary>
        /// Only the getter is overridden. Assigning DisplayValue goes to the base auto-property and
        /// does not change what this getter returns.
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                return FieldValue;
            }
        }

        /// <summary>
        /// Format is ignored because text has no formatting.
        /// </summary>
        public override string GetDisplayValueWithFormat(string Format)
        {
            return DisplayValue;
        }

        public TextField(AlveNia.ContractField cFld, bool ignoreValue = false) : base(cFld)
        {
            // With ignoreValue set, FieldValue stays null and only the metadata is copied.
            if (!ignoreValue)
            {
                this.FieldValue = cFld.FieldValue;
            }
            this.FieldType = cFld.FieldType;
            this.ExternalID = AlveNia.SystemTables.Field.GetFieldExternalID(cFld.EntryId);
        }
    }

    /// <summary>
    /// Numeric type of field class
    /// </summary>
    [System.Serializable]
    public class NumericField : ContractField<float?>
    {
        public NumericField(AlveNia.ContractField cFld, bool ignoreValue = false) : base(cFld)
        {
            if (!ignoreValue)
            {
                // The value is reset first, so empty or unparsable text leaves null. For example
                // "abc" gives null.
                FieldValue = null;
                float tempValue;
                // float.TryParse uses the current culture, so "12.5" parses to 12.5 only where '.'
                // is the decimal separator.
                if (!String.IsNullOrEmpty(cFld.FieldValue) && float.TryParse(cFld.FieldValue, out tempValue))
                    FieldValue = tempValue;
            }
            this.FieldType = cFld.FieldType;
            this.ExternalID = AlveNia.SystemTables.Field.GetFieldExternalID(cFld.EntryId);
        }

        public override string DisplayValue
        {
            get
            {
                // float.ToString also follows the current culture, so the text can differ from the
                // stored string.
                if (FieldValue == null)
                    return null;
                else return FieldValue.ToString();
            }
        }

        public override string GetDisplayValueWithFormat(string Format)
        {
            // Format is passed to float.ToString. For example a value of 3.14159 with "F2" gives
            // "3.14".
            if (FieldValue == null)
                return null;
            else return FieldValue.Value.ToString(Format);
        }
    }

    /// <summary>
    /// DateFime tye of field class
    /// </summary>
    [System.Serializable]
    public class DateField : ContractField<DateTime?>
    {
        public DateField(AlveNia.ContractField cFld, bool ignoreValue = false) 
            : base(cFld)
        {
            if (!ignoreValue)
            {
                // Unlike the numeric path, Convert.ToDateTime throws a FormatException on a
                // non-empty string it cannot parse.
                if (!String.IsNullOrEmpty(cFld.FieldValue))
                    FieldValue = Convert.ToDateTime(cFld.FieldValue);
                else FieldValue = null;
            }
            this.FieldType = cFld.FieldType;
            this.ExternalID = AlveNia.SystemTables.Field.GetFieldExternalID(cFld.EntryId);
        }

        public override string DisplayValue
        {
            get
            {
                if (FieldValue == null) return null;
                else
                {
                    // A new CultureService is created on each read, and its current culture
                    // identifier selects the short date pattern. For example, under a culture
                    // whose pattern is "M/d/yyyy", a value on the 5th of March would print as
                    // "3/5/…" with its year.
                    CultureService cs = new CultureService();
                    CultureInfo ci = new CultureInfo(cs.CurrentCultureID);
                    string ShortDatePattern = ci.DateTimeFormat.ShortDatePattern;
                    return FieldValue.Value.ToString(ShortDatePattern);
                }
            }
        }

        public override string GetDisplayValueWithFormat(string Format)
        {
            // Format is a DateTime format string, such as "yyyy-MM-dd".
            if (FieldValue == null)
                return null;
            else return FieldValue.Value.ToString(Format);
        }
    }

    /// <summary>
    /// List type of field class
    /// </summary>
    [System.Serializable]
    public class ListField : ContractField<long?>
    {
        /// <summary>
        /// The option lists are copied from the source record in the constructor and are excluded
        /// from both serializers.
        /// </summary>
        [YAXDontSerialize]
        [XmlIgnore]
        public List<string> FieldOptionIDs { get; internal set; }

        [YAXDontSerialize]
        [XmlIgnore]
        public List<string> FieldOptionValues { get; internal set; }

        [YAXDontSerialize]
        [XmlIgnore]
        private string FieldListItemExtID;

        [YAXSerializeAsAttribute("ListItemExternalID")]
        public string ListItemExternalID
        {
            get
            {
                // A null value, or an item ID of zero or less, yields null without a lookup. Only
                // a positive ID is resolved to the list item's external ID.
                if (FieldValue == null)
                    return null;
                else
                {
                    if (FieldValue > 0)
                    {
                        return AlveNia.SystemTables.FieldListItem.GetFieldListItemExternalID(Convert.ToInt64(FieldValue));
                    }
                    return null;
                }
            }
            set
            {
                FieldListItemExtID = value;
            }
        }

        public ListField(AlveNia.ContractField cFld, bool ignoreValue = false) : base(cFld)
        {
            if (!ignoreValue)
            {
                // Convert.ToInt64 throws on non-numeric text, while empty text gives a null value.
                if (!String.IsNullOrEmpty(cFld.FieldValue))
                    FieldValue = Convert.ToInt64(cFld.FieldValue);
                else FieldValue = null;
            }
            this.FieldType = cFld.FieldType;
            this.ExternalID = AlveNia.SystemTables.Field.GetFieldExternalID(cFld.EntryId);
            // These are the record's own list references, not copies.
            this.FieldOptionIDs = cFld.FieldOptionIDs;
            this.FieldOptionValues = cFld.FieldOptionValues;
        }

        public override string DisplayValue
        {
            get
            {
                if (FieldValue == null) return null;
                else
                {
                    // Each read creates a ListTypeFieldService and loads the whole item list for
                    // this FieldID, then takes the first item whose key equals the stored ID.
                    var ltfService = new AlbeRio.ListTypeFieldService();
                    return (ltfService.GetFieldValueList(FieldID)
                        .FirstOrDefault(lstItm => lstItm.Key == FieldValue)).Value;
                }
            }
        }

        public override string GetDisplayValueWithFormat(string Format)
        {
            // Format is ignored, and the list item's text is returned as is.
            return DisplayValue;
        }
    }

    /// <summary>
    /// Catalog type of field class
    /// Due to the nondeterministic nature of the type of the value set for this type of field, there is no immediate need for a generic type parameter
    /// </summary>
    [System.Serializable]
    public class CatalogField : ContractField<string>
    {
        /// <summary>
        /// Identification external-key for a catalog field
        /// </summary>
        [XmlIgnore]
        [YAXDontSerialize]
        public long CatalogFieldID { get; set; }

        /// <summary>
        /// Value indicating whether the catalog field is indicator for its attachee
        /// </summary>
        [XmlIgnore]
        [YAXSerializeAs("IsSelectorField")]
        public bool IsSelectorField { get; set; }

        /// <summary>
        /// This uses the same CDATA wrapping and stripping as CDataValue, but on the
        /// _IsSelectorFieldValue backing field. It is kept out of XmlSerializer output.
        /// </summary>
        [YAXSerializeAsAttribute("IsSelectorFieldValue")]
        [XmlIgnore]
        public string IsSelectorFieldValue
        {
            get
            {
                if (!String.IsNullOrEmpty(_IsSelectorFieldValue))
                    return BelneVio.Utilities.GetCDataText(_IsSelectorFieldValue);
                else return null;
            }
            set
            {
                _IsSelectorFieldValue = !String.IsNullOrEmpty(value) ?
                    value.Replace("<![CDATA[", String.Empty).Replace("]]>", String.Empty) :
                    null;
            }
        }

        private string _IsSelectorFieldValue;

        /// <summary>
        /// Represents the type of the catalog sub field
        /// </summary>
        [YAXAttributeForClass]
        public FieldTypes CatalogFieldType { get; set; }

        /// <summary>
        /// The external identification of the catalog field that is associated with another catalog field
        /// </summary>
        [YAXSerializeAs("CatalogFieldExternalID")]
        public string CatalogFieldExternalID
        {
            get
            {
                // A CatalogFieldID of zero or less gives an empty string rather than null.
                if (CatalogFieldID > 0)
                {
                    return AlveNia.SystemTables.Field.GetFieldExternalID(CatalogFieldID);
                }
                else return string.Empty;
            }
            set
            {
                CatalogFieldExtID = value;
            }
        }

        [YAXSerializeAs("ListItemExternalID")]
        public string ListItemExternalID
        {
            get
            {
                // The external ID is looked up only for ListSingle catalog fields. Convert.ToInt64
                // throws if such a field holds non-numeric text.
                if ((CatalogFieldType == FieldTypes.ListSingle) &&
                    (!String.IsNullOrEmpty(FieldValue)))
                    return AlveNia.SystemTables.FieldListItem.GetFieldListItemExternalID(Convert.ToInt64(FieldValue));
                else return string.Empty;
            }
        }

        [YAXSerializeAs("FieldCurrencyExternalID")]
        public string FieldCurrencyExternalID
        {
            get
            {
                // The external ID is resolved only when the catalog type is Currency and
                // FieldCurrencyID is positive; otherwise the result is an empty string.
                if ((this.CatalogFieldType == FieldTypes.Currency) && (this.FieldCurrencyID > 0))
                {
                    return AlveNia.SystemTables.Currency.GetCurrencyExternalID(this.FieldCurrencyID);
                }
                else return string.Empty;
            }
        }

        [YAXSerializeAs("FieldCurrencyID")]
        public long FieldCurrencyID { get; set; }

        /// <summary>
        /// Value of the field
        /// </summary>
        [XmlIgnore]
        [YAXDontSerialize]
        public string FieldValue { get; set; }

        [YAXSerializeAsAttribute("FieldCDataValue")]
        public string CDataValue
        {
            get
            {
                if (!String.IsNullOrEmpty(FieldValue))
                {
                    // Only Text or TextArea values that are not selector fields get wrapped in
                    // CDATA. Every other value, including selector text, is written raw.
                    if (this.CatalogFieldType == FieldTypes.Text || this.CatalogFieldType == FieldTypes.TextArea)
                    {
                        if (!IsSelectorField)
                            return BelneVio.Utilities.GetCDataText(FieldValue);
                    }
                }
                return FieldValue;
            }
            set
            {
                // An empty input becomes String.Empty here, whereas TextField's setter gives null.
                FieldValue = !String.IsNullOrEmpty(value) ?
                    value.Replace("<![CDATA[", String.Empty).Replace("]]>", String.Empty) :
                    String.Empty;
            }
        }

        [XmlIgnore]
        [YAXDontSerialize]
        private string CatalogFieldExtID = string.Empty;

        public CatalogField(AlveNia.ContractField cFld, bool ignoreValue = false) : base(cFld)
        {
            if (!ignoreValue)
            {
                this.FieldValue = cFld.FieldValue;
            }
            this.FieldType = cFld.FieldType;
            this.ExternalID = AlveNia.SystemTables.Field.GetFieldExternalID(cFld.EntryId);
            // FieldID is set again here, to the same EntryId the base constructor used.
            this.FieldID = cFld.EntryId;
            this.CatalogFieldID = cFld.CatalogFieldID;
            this.CatalogFieldType = cFld.CatalogFieldType;

            // IsSelectorField comes from the field-group configuration. It is taken from the
            // field, within the group whose EntryId equals the record's FieldGroupID, whose
            // EntryId is CatalogFieldID and whose AssociatedToFieldID is this field's EntryId. If
            // there is no such group or field, the result is false. Single throws if more than one
            // group or field matches.
            var isSelectorValue = false;
            var fieldGroupsBL = new AlbeRio.FieldGroupsOfItemsService();
            var fieldGroupModels = fieldGroupsBL.GetFieldGroupModels();
            if (fieldGroupModels.Count() > 0)
            {
                if (fieldGroupModels.Any(fg => fg.EntryId == cFld.FieldGroupID))
                    if (fieldGroupModels.Single(fg => fg.EntryId == cFld.FieldGroupID).Fields
                        .Any(fld => fld.EntryId == cFld.CatalogFieldID && fld.AssociatedToFieldID == cFld.EntryId))
                        isSelectorValue = fieldGroupModels.Single(fg => fg.EntryId == cFld.FieldGroupID).Fields
                            .Single(fld => fld.EntryId == cFld.CatalogFieldID && fld.AssociatedToFieldID == cFld.EntryId).IsSelectorField;
            }

            this.IsSelectorField = isSelectorValue;
            // The backing field is assigned directly, so the setter's CDATA stripping is not
            // applied to the record's value.
            this._IsSelectorFieldValue = cFld.IsSelectorFieldValue;

            this.FieldCurrencyID = cFld.FieldCurrencyID;
        }

        public override string DisplayValue
        {
            get
            {
                // Non-numeric values give null. A selector field that cannot be found also
                // gives null.
                if (this.FieldValue == null) return null;
                else
                {
                    // The value must parse as a long record ID. For example "42" gives 42, while
                    // "abc" or an empty string returns null.
                    long catalogRecordID = 0;
                    if (!long.TryParse(this.FieldValue, out catalogRecordID))
                        return null;

                    var fgService = new AlbeRio.FieldGroupsOfItemsService();
                    // Fields are searched across all field groups, and the first match on
                    // CatalogFieldID and FieldID wins. The constructor instead searches only the
                    // record's own group.
                    ContractFieldViewModel selectableField = fgService.GetFieldGroupModels().SelectMany(x => x.Fields)
                        .FirstOrDefault(fld => fld.EntryId == CatalogFieldID && fld.AssociatedToFieldID == FieldID);
                    if (selectableField == null)
                        return null;

                    var catalogService = new AlbeRio.CatalogService();

                    // The selector list is loaded for the matched field's linked entity, and the
                    // entry whose key equals the parsed record ID is taken.
                    var selectorFieldValue = catalogService.GetSelectorFieldList(selectableField.LinkedEntityID)
                            .FirstOrDefault(rec => rec.Key == catalogRecordID);

                    // When nothing matches, FirstOrDefault yields a default pair, and this
                    // comparison detects it so null is returned instead of reading its empty
                    // Value.
                    if (selectorFieldValue.Equals(default(KeyValuePair<long, CatalogValueForCache>)))
                        return null;
                    else return selectorFieldValue.Value.Value;
                }
            }
        }

        public override string GetDisplayValueWithFormat(string Format)
        {
            // Format is ignored, and the resolved catalog text is returned as is.
            return DisplayValue;
        }
    }
}
