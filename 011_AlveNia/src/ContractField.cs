/*
 * Wraps one stored contract field row as a serializable object. The internal constructor copies
 * columns from the entity-framework row and looks up selector and default-entity flags in the
 * application field-group caches. It then formats dates and link details for display, loads list
 * options, and evaluates the formula of calculated types. Formula evaluation has two steps:
 * evaluateFormula replaces field tokens with values read from this contract, its parent or its
 * children, and calculateFieldValue hands the resulting expression to CalcEngine.
 * UpdateEntityInherited copies the editable values back onto a row, and the public helpers each
 * open or reuse a TopContractsV01Entities context for one lookup.
 */
using System;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Linq;
using System.Runtime.Serialization.Json;
using System.Globalization;

using Resx = ValriBex;

using CyleFen;
using AlveNia.RepositoryUtility;
using BelneVio;
using BelneVio.Diagnostics;

namespace AlveNia
{
    /// <summary>
    /// Represents a single instance of a field of a contract, including its value.
    /// Inherits most of its data by its base type which is an entry (object = description + type + access).
    /// </summary>
    /// <version>16.3</version>
    /// 
    public class ContractField : ContractRelatedEntryManyToMany<CyleFen.ContractField>
    {
        #region Properties

            /// <summary>
            /// Value of the field.
            /// </summary>
            [XmlElement(ElementName = "FieldValue")]
            public string FieldValue { get; set; }

            /// <summary>
            /// Field Type.
            /// </summary>
            [XmlIgnore]
            public FieldTypes FieldType { get; set; }

            /// <summary>
            /// general notes.
            /// </summary>
            [XmlIgnore]
            public string Remarks { get; set; }

            /// <summary>
            /// An external ID, used for e-business purposes.
            /// </summary>
            [XmlIgnore]
            public string ExternalID { get; set; }

            /// <summary>
            /// Counter of the record (for 1-n fields).
            /// </summary>
            [XmlElement(ElementName = "RecordCounter")]
            public long RecordCounter { get; set; }

            /// <summary>
            /// Shows if field's value is selectorfield
            /// </summary>
            [XmlIgnore]
            public string IsSelectorFieldValue { get; set; }


            /// <summary>
            /// The Currency ID of a field of type Money.
            /// </summary>
            [XmlElement(ElementName = "FieldCurrencyID")]
            public long FieldCurrencyID { get; set; }

            /// <summary>
            /// The Event ID of a field of type Link to Event.
            /// </summary>
            [XmlElement(ElementName = "LinkedEventID")]
            public long LinkedEventID { get; set; }

            /// <summary>
            /// The Document ID of a field of type Link to Document.
            /// </summary>
            [XmlElement(ElementName = "LinkedDocumentID")]
            public long LinkedDocumentID { get; set; }

            /// <summary>
            /// The User ID of a field of type Link to User.
            /// </summary>
            [XmlElement(ElementName = "LinkedUserID")]
            public long LinkedUserID { get; set; }

            /// <summary>
            /// Fieldempty=0, Blackempty=1, Full=100
            /// </summary>
            [XmlIgnore]
            public long FieldValueNumeric { get; set; }


            /// <summary>
            ///  CatalogFieldID.
            /// </summary>
            [XmlElement(ElementName = "LinkedFieldID")]
            public long LinkedFieldID { get; set; }

           /// <summary>
            /// The CatalogFieldID of a field of type Expense Entry (for Contracts with Time-Budget) / Quantity (for Contracts with Mix-Budget).
            /// </summary>
            [XmlElement(ElementName = "CatalogFieldID")]
            public long CatalogFieldID { get; set; }

           /// <summary>
            /// The CatalogFieldType of a catalog field CatalogFieldID.
            /// </summary>
            [XmlIgnore]
            public FieldTypes CatalogFieldType { get; set; }


            /// <summary>
            ///  CatalogFieldOptionIDs.
            /// </summary>
            [XmlIgnore]
            public List<string> CatalogFieldOptionIDs { get; internal set; }

            /// <summary>
            ///  CatalogFieldOptionValues.
            /// </summary>
            [XmlIgnore]
            public List<string> CatalogFieldOptionValues { get; internal set; }


            /// <summary>
            /// ID of field's group within the contract (an instance of the field group defined for the flow corresponding to the Contract's type).
            /// </summary>
            [XmlIgnore]
            public long FieldGroupID { get; internal set; }



            /// <summary>
            ///  FieldOptionIDs.
            /// </summary>
            [XmlIgnore]
            public List<string> FieldOptionIDs { get; internal set; }

            /// <summary>
            ///  FieldOptionValues.
            /// </summary>
            [XmlIgnore]
            public List<string> FieldOptionValues { get; internal set; }


        /// <summary>
        /// The Format of a numeric or date field.
        /// </summary>
        [XmlIgnore]
        public string DisplayFormat { get; set; }

        /// <summary>
        /// The name of the linked document of a field of type Link to Document.
        /// </summary>
        [XmlIgnore]
        public string DocumentName { get; internal set; }
        /// <summary>
        /// The Event Date of a field of type Link to Event.
        /// </summary>
        [XmlIgnore]
        public DateTime? EventDate { get; internal set; }
        #endregion

        #region Constructors
        /// <summary>
        /// (obsolete)
        /// </summary>
        public ContractField() : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="efContractField">a field (EF model's definition) used to create new instance of a contract's field.</param>
        internal ContractField(CyleFen.ContractField efContractField, object contextOrConnectionString = null)
            : base(efContractField, contextOrConnectionString)
        {
            // The plain columns are copied first because the cache lookup and the formatting
            // further down depend on FieldGroupID, CatalogFieldID and FieldType already being set.
            Remarks = efContractField.Remarks;
            ExternalID = efContractField.ExternalID;
            FieldGroupID = efContractField.FieldGroupID;
            // A missing record counter becomes the FieldNotDefined value of
            // BelneVio.RecordCounter, so RecordCounter is never left unset, and
            // UpdateEntityInherited later writes that value back as it is.
            RecordCounter = Convert.ToInt64(efContractField.RecordCounter.HasValue ? efContractField.RecordCounter : Convert.ToInt64((int)BelneVio.RecordCounter.FieldNotDefined));
            FieldType = (FieldTypes)efContractField.Field.FieldType;
            // Nullable foreign keys are flattened to 0 when absent, so 0 means no currency, event,
            // document or user. CatalogFieldID below follows the same rule, and
            // UpdateEntityInherited reverses it by writing null for 0.
            FieldCurrencyID = efContractField.FieldCurrencyID == null ? 0 : efContractField.FieldCurrencyID.Value;
            LinkedEventID = efContractField.LinkedEventID == null ? 0 : efContractField.LinkedEventID.Value;
            LinkedDocumentID = efContractField.LinkedDocumentID == null ? 0 : efContractField.LinkedDocumentID.Value;
            LinkedUserID = efContractField.LinkedUserID == null ? 0 : efContractField.LinkedUserID.Value;
            LinkedFieldID = efContractField.Field.LinkedFieldID == null ? 0 : efContractField.Field.LinkedFieldID.Value;
            // DisplayFormat is taken from the field definition only for Date fields and is null
            // for every other type, numeric types included.
            DisplayFormat = efContractField.Field.FieldType == Convert.ToInt32(BelneVio.FieldTypes.Date) ? efContractField.Field.DisplayFormat : null;
            // A null numeric value is stored as 0.
            FieldValueNumeric = efContractField.FieldValueNumeric == null ? 0 : Convert.ToInt64(efContractField.FieldValueNumeric);
            CatalogFieldID = efContractField.CatalogFieldID == null ? 0 : Convert.ToInt64(efContractField.CatalogFieldID);

            // Both flags stay false unless a matching cache entry below sets them. They decide
            // whether a selector value is fetched and whether a Date value is passed through
            // without reformatting.
            bool IsSelectorField = false;
            bool IsDefaultEntityField = false;

            ContractFieldGroupCache fGroupCacheData = null;
            // Only the first entry of FieldGroupsOfItemsTemp is examined. All remaining
            // initialization, including setting FieldValue, sits inside this loop, so when that
            // cache is empty FieldValue, DocumentName, EventDate and the option lists all keep
            // their default values.
            foreach (KeyValuePair<string, List<ContractFieldGroupCache>> temp in ApplicationCachedData.FieldGroupsOfItemsTemp.ToList().Take(1))
            {

                // Finds this field's group in the item cache by group id. SingleOrDefault throws
                // if the cache holds two groups with the same id.
                fGroupCacheData = temp.Value.SingleOrDefault(fg => fg.EntryId == FieldGroupID);
                // When the group is not an item group, the first entry of
                // FieldGroupsOfCatalogsTemp is searched instead. First throws if that cache is
                // empty.
                if (fGroupCacheData == null)
                    fGroupCacheData = ApplicationCachedData.FieldGroupsOfCatalogsTemp.First().Value.SingleOrDefault(fg => fg.EntryId == FieldGroupID);

                if (fGroupCacheData != null)
                {
                    ContractFieldCache catFld = null;
                    // A catalog-sourced value is matched on the catalog field id and on its
                    // association to this field's EntryId. An ordinary value is matched on EntryId
                    // alone.
                    if (efContractField.CatalogFieldID != null && efContractField.CatalogFieldID > 0)
                        catFld = fGroupCacheData.FieldsCache.SingleOrDefault(fld => fld.EntryId == CatalogFieldID && fld.AssociatedToFieldID == this.EntryId);
                    else
                        catFld = fGroupCacheData.FieldsCache.SingleOrDefault(fld => fld.EntryId == this.EntryId);

                    if (catFld != null)
                    {
                        // A missing cache entry leaves both flags false, so neither the selector
                        // lookup nor the date passthrough applies.
                        IsSelectorField = catFld.IsSelectorField;
                        IsDefaultEntityField = catFld.IsDefaultEntityField;
                    }
                }

                // For catalog-sourced values the selector value is looked up through the catalog
                // field; otherwise it is looked up through this field itself. In both cases the
                // field must be both a default-entity field and a selector field.
                if (efContractField.CatalogFieldID != null && efContractField.CatalogFieldID > 0)
                {
                    if (IsDefaultEntityField && IsSelectorField)
                    {
                        long DefaultEntityRecordValue;
                        // The stored value of such a field is read as a contract id. TryParse
                        // leaves 0 when the text is not numeric, and the lookup then searches
                        // contract 0.
                        long.TryParse(efContractField.FieldValue, out DefaultEntityRecordValue);

                        // GetSelectorEntityFieldValue returns the value of the catalog field in
                        // the referenced contract, reformatted when that field is a Date.
                        IsSelectorFieldValue = GetSelectorEntityFieldValue(DefaultEntityRecordValue, Convert.ToInt64(efContractField.CatalogFieldID),contextOrConnectionString);
                    }
                }
                else
                {
                    if (IsDefaultEntityField)
                    {
                        if (IsSelectorField)
                        {
                            long DefaultEntityRecordValue;
                            long.TryParse(efContractField.FieldValue, out DefaultEntityRecordValue);

                            // Same lookup as the catalog branch, but keyed on this field's own
                            // FieldID.
                            IsSelectorFieldValue = GetSelectorEntityFieldValue(DefaultEntityRecordValue, efContractField.FieldID, contextOrConnectionString);
                        }
                    }
                }

                
                // An entity link takes its display behaviour from the linked field definition
                // Field1, so a link to a Date field is formatted as a date. FieldType itself stays
                // EntityLink.
                FieldTypes _FieldType = FieldType;
                if (FieldType == (FieldTypes)FieldTypes.EntityLink)
                    _FieldType = (FieldTypes)efContractField.Field1.FieldType;

                switch (_FieldType)
                {
                    case FieldTypes.DocumentLink:
                        // DocumentName and EventDate are read from the navigation properties only
                        // when the link id is present and otherwise stay null. FieldValue is not
                        // assigned for either link type.
                        if (efContractField.LinkedDocumentID != null)
                            DocumentName = efContractField.ContractDoc.DocName;
                        break;

                    case FieldTypes.EventLink:
                        if (efContractField.LinkedEventID != null)
                            EventDate = efContractField.ContractActivity.ActivityStart;
                        break;

                    case FieldTypes.Date:
                        // An empty stored date leaves FieldValue null.
                        if (!string.IsNullOrEmpty(efContractField.FieldValue))
                        {
                            // Values of default-entity fields are passed through as stored. Only
                            // other dates are converted for display.
                            if (!IsDefaultEntityField)
                            {
                                // The stored value is read by position: characters 0-3 give the
                                // year, 4-5 the month and 6-7 the day. A shorter or non-numeric
                                // string, or an impossible date, throws here.
                                DateTime d = (new DateTime(Convert.ToInt32(efContractField.FieldValue.Substring(0, 4)), Convert.ToInt32(efContractField.FieldValue.Substring(4, 2)), Convert.ToInt32(efContractField.FieldValue.Substring(6, 2))));
                                // The "d" format gives the short date pattern of the current
                                // culture, so FieldValue now holds a display string rather than
                                // the stored digits.
                                FieldValue = d.ToString("d", CultureInfo.CreateSpecificCulture(CultureRepositoryUtility.CurrentCultureID));

                            }
                            else
                            {
                                FieldValue = efContractField.FieldValue;

                            }

                        }
                        break;
                    default:
                        // All other types keep the stored text unchanged.
                        FieldValue = efContractField.FieldValue;
                        break;
                }
                // initData is called for every type; it fills option lists only for list types.
                initData(efContractField.Field);

                Tuple<string, long?> tpleFieldUpdated = null;

                // Calculated types overwrite whatever the switch set with the formula result. On
                // failure that result is an error marker built from ErrorCalculatingFieldValue and
                // a code, not a number.
                if (FieldType == FieldTypes.CalculatedRealNumber)
                {
                    tpleFieldUpdated = calculateFieldValue(efContractField,contextOrConnectionString);
                    FieldValue = tpleFieldUpdated.Item1;
                }

                if (FieldType == FieldTypes.CalculatedCurrency)
                {
                    tpleFieldUpdated = calculateFieldValue(efContractField, contextOrConnectionString);
                    FieldValue = tpleFieldUpdated.Item1;

                    // A mandatory currency on the field definition takes priority. Otherwise the
                    // currency of the first Currency-type source value met during evaluation is
                    // used, and FieldCurrencyID keeps its stored value when neither exists.
                    if (efContractField.Field.MandatoryCurrencyID != null)
                        FieldCurrencyID = efContractField.Field.MandatoryCurrencyID.Value;
                    else if (tpleFieldUpdated.Item2 != null)
                        FieldCurrencyID = tpleFieldUpdated.Item2.Value;
                }
            }
        }

        /// <summary>
        /// Returns the displayable result together with the currency id picked up from the source
        /// fields. Every failure path returns an error marker with a null currency instead of
        /// throwing.
        /// </summary>
        private Tuple<string, long?> calculateFieldValue(CyleFen.ContractField efContractField,object contextOrConnectionString = null)
        {
            // A missing formula is treated as empty and reported below with the Syntax code.
            string formulaValue = efContractField.Field.Formula ?? string.Empty;
            long? bugdetCurrencyId = null;

            // Ordinary spaces and non-breaking spaces (U+00A0) are both removed, so tokens match
            // their prefixes regardless of spacing, and a formula of only whitespace counts as
            // missing.
            formulaValue = formulaValue.Replace(" ", "");
            formulaValue = formulaValue.Replace(((char)0x00A0).ToString(), "");
            if (string.IsNullOrEmpty(formulaValue))
            {
                Logger.WriteGeneralWarning("ContractField - calculateFieldValue()", "Formula missing - Contract ID = {0} GroupID={1} FieldID={2} Record={3}.", efContractField.ContractID, efContractField.FieldID, efContractField.FieldGroupID, efContractField.RecordCounter);
                // In this marker the error code is the enum's numeric value.
                return new Tuple<string, long?>("#" + Resx.RscMain.ErrorCalculatingFieldValue + "(" + Convert.ToInt32(formulaParseError.Syntax).ToString() + ")#", null);
            }

            Logger.WriteGeneralVerbose("ContractField - calculateFieldValue()", "Calculating field value for fieldId = {0} and contractId = {1} ", efContractField.FieldID, efContractField.ContractID);
            try
            {

                formulaParseError ParseResult = formulaParseError.None;
                // evaluateFormula rewrites formulaValue in place, replacing field tokens with
                // values. On some failures it instead replaces the whole formula with an error
                // marker.
                var tpleEvaluateformula = evaluateFormula(efContractField, ref formulaValue,contextOrConnectionString);
                ParseResult = tpleEvaluateformula.Item1;
                bugdetCurrencyId = tpleEvaluateformula.Item2;

                // ReplaceValuesGroups runs only when token substitution succeeded, and its result
                // becomes the new parse status.
                if (ParseResult == formulaParseError.None)
                    ParseResult = BelneVio.Utilities.ReplaceValuesGroups(ref formulaValue);

                if (ParseResult != formulaParseError.None)
                {
                    Logger.WriteGeneralWarning("ContractField - calculateFieldValue()", "Calculation failed - Contract ID = {0} GroupID={1} FieldID={2} Record={3}.", efContractField.ContractID, efContractField.FieldGroupID, efContractField.FieldID, efContractField.RecordCounter);
                    // ParseResult is concatenated directly, so this marker shows the enum name
                    // where the other markers show its number.
                    return new Tuple<string, long?>("#" + Resx.RscMain.ErrorCalculatingFieldValue + "(" + ParseResult + ")#", null);
                }

                Logger.WriteGeneralVerbose("ContractField - calculateFieldValue()", "Final calculating formula is {0}.", formulaValue);
                // A new CalcEngine evaluates the fully substituted expression. Its result is cast
                // to string, and any exception, including one from that cast, is caught below.
                CalcEngine.CalcEngine myCalcEng = new CalcEngine.CalcEngine();
                return new Tuple<string, long?>((string)myCalcEng.Parse(formulaValue), bugdetCurrencyId);
            }
            catch (Exception e)
            {
                Logger.WriteExceptionError("ContractField - calculateFieldValue()", e, "Calculation failed - Contract ID = {0} GroupID={1} FieldID={2} Record={3}.", efContractField.ContractID, efContractField.FieldGroupID, efContractField.FieldID, efContractField.RecordCounter);
                // Any exception during substitution or evaluation, such as a non-numeric token id,
                // is reported with the LayoutMismatch code.
                return new Tuple<string, long?>("#" + Resx.RscMain.ErrorCalculatingFieldValue + "(" + Convert.ToInt32(formulaParseError.LayoutMismatch).ToString() + ")#", null);
            }
        }

        /// <summary>
        /// Replaces every field token in parsedFormula with the values it refers to. A token is a
        /// region prefix, a field id and optionally a dot plus a catalog field id, closed by three
        /// right braces. For example, {{{Field.12.34}}} names field 12 with catalog field 34 in the
        /// current group and record. Returns the parse status and the currency of the first
        /// Currency-type value used.
        /// </summary>
        private Tuple<formulaParseError, long?> evaluateFormula(CyleFen.ContractField efContractField, ref string parsedFormula,object contextOrConnectionString = null)
        {
            long? bugdetCurrencyId = null;
            string stringToBeShown = string.Empty;
            string OriginalParsedFormula = parsedFormula;
            // Only the numbers of opening and closing round brackets are compared, not their
            // order.
            if (parsedFormula.Count(c => c == '(') != parsedFormula.Count(c => c == ')'))
            {
                Logger.WriteGeneralWarning("ContractField - calculateFieldValue()", "Invalid formula came for parsing - Contract ID = {0} GroupID={1} FieldID={2} Record={3}.", efContractField.ContractID, efContractField.FieldID, efContractField.FieldGroupID, efContractField.RecordCounter);
                return new Tuple<formulaParseError, long?>(formulaParseError.Brackets, null);
            }

            TopContractsV01Entities db = null;

            // Set when any token resolves to more than one record. It then requires an aggregate
            // call and triggers value-group replacement at the end.
            bool multipleRecords = false;

            // Each FormulaRegion value is visited in enum order. The nested conditions below skip
            // a region whose prefix does not appear in the formula.
            foreach (FormulaRegion regionType in Enum.GetValues(typeof(FormulaRegion)))
            {
                string fullToken = null;
                string token = null;
                // fieldID and catalogFieldID start as the calculated field's own ids and are
                // overwritten for each token. The region queries below capture fieldID in their
                // lambdas and run only when enumerated later, so they filter on the id of the
                // token being resolved, not on this starting value.
                long fieldID = efContractField.FieldID;
                long? catalogFieldID = efContractField.CatalogFieldID;
                string regionIdentifier = null;
                IEnumerable<CyleFen.ContractField> foundCFlds = null;
                if (regionType != FormulaRegion.MainGroup || parsedFormula.Contains("{{{Field."))
                {
                    if (regionType != FormulaRegion.OtherGroup || parsedFormula.Contains("{{Group{Field."))
                    {
                        if (regionType != FormulaRegion.Parent || parsedFormula.Contains("{Parent{Group{Field."))
                        {
                            if (regionType != FormulaRegion.Children || parsedFormula.Contains("{Children{Group{Field."))
                            {
                                if (regionType == FormulaRegion.MainGroup || regionType == FormulaRegion.OtherGroup)
                                {
                                    if (regionType == FormulaRegion.MainGroup)
                                    {
                                        regionIdentifier = "{{{Field.";
                                        // MainGroup tokens read the same record (RecordCounter)
                                        // from the current contract's loaded fields.
                                        foundCFlds = efContractField.Contract.ContractFields.Where(cFld => cFld.FieldID == fieldID && cFld.RecordCounter == efContractField.RecordCounter);
                                    }
                                    else
                                    {
                                        regionIdentifier = "{{Group{Field.";
                                        // OtherGroup tokens read every record of the field in the
                                        // current contract, which can yield several values.
                                        foundCFlds = efContractField.Contract.ContractFields.Where(cFld => cFld.FieldID == fieldID);
                                    }
                                }
                                if (regionType == FormulaRegion.Parent)
                                {
                                    regionIdentifier = "{Parent{Group{Field.";
                                    // The context is created lazily once and reused by all regions
                                    // and tokens of this evaluation. A passed-in
                                    // TopContractsV01Entities is used as is.
                                    if (db == null)
                                        db = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

                                    // Parent tokens query the database for the field in the
                                    // contract named as this contract's parent.
                                    foundCFlds = db.ContractFields.Where(cf => cf.ContractID == efContractField.Contract.ParentContractID && cf.FieldID == fieldID);
                                }
                                if (regionType == FormulaRegion.Children)
                                {
                                    regionIdentifier = "{Children{Group{Field.";
                                    if (db == null)
                                        db = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

                                    // Children tokens collect the field from every contract whose
                                    // parent is this contract.
                                    foundCFlds = db.ContractFields.Where(cf => cf.Contract.ParentContractID == efContractField.Contract.ContractID && cf.FieldID == fieldID);
                                }

                                // foundCFlds is null only when no branch above assigned it. A
                                // single-record group then fails with NoFieldFoundInContract and
                                // has its whole formula replaced by the marker, while a
                                // multi-record group leaves the region's tokens in place.
                                if (foundCFlds == null)
                                {
                                    if (efContractField.FieldGroup.SingleRecord == true)
                                    {
                                        Logger.WriteGeneralWarning("ContractField - evaluateFormula()", "Single-Record field not found in contract - Contract ID = {0} GroupID={1} FieldID={2} Record={3}.", efContractField.ContractID, efContractField.FieldID, efContractField.FieldGroupID, efContractField.RecordCounter);
                                        parsedFormula = string.Concat("#", Resx.RscMain.ErrorCalculatingFieldValue, "(", Convert.ToInt32(formulaParseError.NoFieldFoundInContract).ToString(), ")#");
                                        return new Tuple<formulaParseError, long?>(formulaParseError.NoFieldFoundInContract, null);
                                    }
                                }
                                else
                                {
                                    // Each pass resolves the first remaining token of this region.
                                    // Replace below removes every identical copy at once, so the
                                    // loop ends when no prefix of this region is left.
                                    while (parsedFormula.Contains(regionIdentifier))
                                    {
                                        int startingPosition = parsedFormula.IndexOf(regionIdentifier);
                                        // endingPosition is the index of the last brace of the
                                        // closing triple. For {{{Field.12}}}+1, the start is 0,
                                        // the triple is found at 11, the end is 11 + 3 - 1 = 13,
                                        // fullToken is the 14 characters {{{Field.12}}}, and token
                                        // becomes 12.
                                        int endingPosition = parsedFormula.IndexOf("}}}", startingPosition) + "}}}".Length - 1;

                                        fullToken = parsedFormula.Substring(startingPosition, endingPosition - startingPosition + 1);
                                        token = fullToken.Remove(fullToken.Length - "}}}".Length, "}}}".Length);
                                        token = token.Remove(0, regionIdentifier.Length);

                                        // A dotted token supplies both the field id and the
                                        // catalog field id. long.Parse throws on anything
                                        // non-numeric.
                                        if (token.Contains('.'))
                                        {
                                            string[] fieldIDs = token.Split('.');
                                            fieldID = long.Parse(fieldIDs[0]);
                                            catalogFieldID = long.Parse(fieldIDs[1]);
                                        }
                                        else
                                        {
                                            // Without a dot, catalogFieldID keeps the value from
                                            // the previous token, or the calculated field's own
                                            // CatalogFieldID for the first token.
                                            fieldID = long.Parse(token);
                                        }

                                        List<CyleFen.ContractField> foundFldValue = null;
                                        if (db == null)
                                            db = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
                                        // The referenced field definition decides both how values
                                        // are read and which neutral starting value is used.
                                        var element = db.Fields.FirstOrDefault(fld => fld.FieldID == fieldID);
                                        // Entity-link values are read from the database only when
                                        // the catalog field has an entry in
                                        // ContractTypesFieldsToCreateDefaults. MainGroup limits
                                        // them to this group and record, while every other region,
                                        // Parent and Children included, reads the other groups of
                                        // the current contract.
                                        if (element.FieldType == (int)FieldTypes.EntityLink)
                                        {
                                            if (db.ContractTypesFieldsToCreateDefaults.FirstOrDefault(t => t.FieldID == catalogFieldID) != null)
                                            {
                                                if (regionType == FormulaRegion.MainGroup)
                                                {
                                                    foundFldValue = (db.ContractFields.Where(cf => cf.Contract.ContractID == efContractField.Contract.ContractID && cf.FieldGroupID == efContractField.FieldGroupID && cf.FieldID == fieldID && cf.CatalogFieldID == catalogFieldID && cf.RecordCounter == efContractField.RecordCounter)).ToList();
                                                }
                                                else
                                                {
                                                    foundFldValue = (db.ContractFields.Where(cf => cf.Contract.ContractID == efContractField.Contract.ContractID && cf.FieldGroupID != efContractField.FieldGroupID && cf.FieldID == fieldID && cf.CatalogFieldID == catalogFieldID)).ToList();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Non-link fields use the region query built above,
                                            // which runs now with the token's fieldID.
                                            foundFldValue = foundCFlds.ToList();
                                        }

                                        string value = null;
                                        // Number-like types start at 0 and all others at an empty
                                        // string, so a token with no records becomes 0 or vanishes
                                        // from the formula.
                                        if (element.FieldType == (int)FieldTypes.CalculatedRealNumber || element.FieldType == (int)FieldTypes.Time || element.FieldType == (int)FieldTypes.CalculatedCurrency || element.FieldType == (int)FieldTypes.Integer || element.FieldType == (int)FieldTypes.Currency)
                                        {
                                            value = "0";
                                        }
                                        else
                                        {
                                            value = "";
                                        }

                                        // All records are folded into one value by getCSValue.
                                        // Catalog entity-link records use the linked field's type
                                        // (Field1), others their own type. The first Currency-type
                                        // record fixes bugdetCurrencyId for the whole formula.
                                        foreach (CyleFen.ContractField fld in foundFldValue)
                                        {
                                            if (fld.Field.FieldType == (int)FieldTypes.EntityLink && fld.CatalogFieldID != null)
                                            {
                                                value = BelneVio.Utilities.getCSValue(value, fld.FieldValue, (FieldTypes)fld.Field1.FieldType);
                                                if (bugdetCurrencyId == null && fld.Field1.FieldType == (int)FieldTypes.Currency)
                                                    bugdetCurrencyId = fld.FieldCurrencyID;
                                            }
                                            else
                                            {
                                                value = BelneVio.Utilities.getCSValue(value, fld.FieldValue, (FieldTypes)fld.Field.FieldType);
                                                if (bugdetCurrencyId == null && fld.Field.FieldType == (int)FieldTypes.Currency)
                                                    bugdetCurrencyId = fld.FieldCurrencyID;
                                            }
                                        }

                                        // A non-blank value built from several records is wrapped
                                        // in ├ and ┤ to mark it as a group of values. Such marked
                                        // groups are handed to ReplaceValuesGroups at the end.
                                        if (!string.IsNullOrWhiteSpace(value) && foundFldValue.Count() > 1)
                                        {
                                            multipleRecords = true;
                                            value = '├' + value + '┤';
                                        }

                                        // this replace is not working if we have two or more same ContractFIeldss
                                        parsedFormula = parsedFormula.Replace(fullToken, value);

                                        if (parsedFormula == string.Empty && foundFldValue.Count < 0)
                                        {
                                            Logger.WriteGeneralWarning("ContractField - evaluateFormula()", "Formula is not evaluating properly due to field not found in Contractfield - Contract ID = {0} GroupID={1} FieldID={2}.", efContractField.ContractID, efContractField.FieldGroupID, fieldID);
                                            parsedFormula = "#" + Resx.RscMain.ErrorCalculatingFieldValue + "(" + Convert.ToInt32(formulaParseError.NoFieldFoundInContract).ToString() + ")#";
                                            return new Tuple<formulaParseError, long?>(formulaParseError.NoFieldFoundInContract, null);
                                        }

                                    }

                                    // This summary is overwritten for each region and logged only
                                    // on the single-value path at the end.
                                    stringToBeShown = String.Format("Parsed the formula for the Calculated type fields where original and parsed formulas are : {0} and {1}.", OriginalParsedFormula, parsedFormula);
                                }
                            }
                        }
                    }
                }
            }

            if (multipleRecords == true)
            {
                // When grouped values are present, the formula must contain at least one opening
                // bracket, read as an aggregate call. F(├…┤) passes, while ├…┤*2 fails with
                // MultipleIterationWithoutWithEmbracedFunction.
                if (parsedFormula.Count(c => c == '(') == 0)
                {
                    Logger.WriteGeneralWarning("ContractField - evaluateFormula()", "Cannot evaluate multiple-records-group fields with no aggregate function - Contract ID = {0} GroupID={1} FieldID={2} Record={3}.", efContractField.ContractID, efContractField.FieldID, efContractField.FieldGroupID, efContractField.RecordCounter);
                    parsedFormula = "#" + Resx.RscMain.ErrorCalculatingFieldValue + "(" + Convert.ToInt32(formulaParseError.MultipleIterationWithoutWithEmbracedFunction).ToString() + ")#";
                    return new Tuple<formulaParseError, long?>(formulaParseError.MultipleIterationWithoutWithEmbracedFunction, null);
                }
            }

            if (multipleRecords)
                return new Tuple<formulaParseError, long?>(BelneVio.Utilities.ReplaceValuesGroups(ref parsedFormula), bugdetCurrencyId);

            Logger.WriteGeneralVerbose("ContractField - evaluateFormula()", "{0}", stringToBeShown);
            return new Tuple<formulaParseError, long?>(formulaParseError.None, bugdetCurrencyId);
        }
            

        /// <summary>
        /// Builds a field with no stored value from a field definition. The record counter is
        /// FieldNotDefined, and only the list options are loaded, from the Field row fetched by the
        /// definition's id.
        /// </summary>
        internal ContractField(SystemTables.Field field,object contextOrConnectionString = null)
        {
            EntryId = field.ID.Value;
            FieldValue = null;
            Remarks = null;
            ExternalID = null;
            RecordCounter = Convert.ToInt64((int)BelneVio.RecordCounter.FieldNotDefined);
            FieldGroupID = field.FieldGroupID;
            FieldType = (FieldTypes)field.FieldType;

            // A passed TopContractsV01Entities is used as it is. Any other argument goes through
            // Utilities.getTestEnvName to build a new context, and every helper below follows the
            // same pattern.
            TopContractsV01Entities db = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // SingleOrDefault returns null when the id is unknown and throws when it matches more
            // than one row.
            CyleFen.Field efField = db.Fields.Where(fl => fl.FieldID == field.ID).SingleOrDefault<CyleFen.Field>();
            initData(efField);
        }
        #endregion

        /// <summary>
        /// Fills FieldOptionIDs and FieldOptionValues in matching order, one entry per list item,
        /// and only for ListSingle and ListMultiple. For other types both lists stay null.
        /// </summary>
        private void initData(CyleFen.Field efField)
        {
            if (FieldType == FieldTypes.ListSingle || FieldType == FieldTypes.ListMultiple)
            {
                FieldOptionIDs = new List<string>();
                FieldOptionValues = new List<string>();

                // Items are sorted by DisplayOrder only when every item has one. A single missing
                // DisplayOrder switches the whole list to sorting by the localized short
                // description.
                if (!efField.FieldListItems.Any(lst => lst.DisplayOrder == null))
                {
                    foreach (CyleFen.FieldListItem fldListItem in efField.FieldListItems.OrderBy(x => x.DisplayOrder).ToList())
                    {
                        FieldOptionIDs.Add(fldListItem.FieldListItemID.ToString());
                        // The label is the short description in the current culture, with culture
                        // ids compared after trimming, or null if no translation exists. Inactive
                        // items get an asterisk prefix, so an inactive item with no translation
                        // shows as the asterisk alone.
                        FieldOptionValues.Add(fldListItem.Inactive ? ("*" + fldListItem.FieldListItemsLNGs.Where(lng => lng.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID).Select(lng => lng.DescShort).FirstOrDefault()) : fldListItem.FieldListItemsLNGs.Where(lng => lng.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID).Select(lng => lng.DescShort).FirstOrDefault());
                    }
                }
                else
                {
                    // The sort key is the current-culture description. The ?. operator gives items
                    // without a translation a null key, and these sort ahead of the others.
                    foreach (CyleFen.FieldListItem fldListItem in efField.FieldListItems.OrderBy(x => x.FieldListItemsLNGs.FirstOrDefault(lng => lng.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)?.DescShort).ToList())
                    {
                        FieldOptionIDs.Add(fldListItem.FieldListItemID.ToString());
                        FieldOptionValues.Add(fldListItem.Inactive ? ("*" + fldListItem.FieldListItemsLNGs.Where(lng => lng.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID).Select(lng => lng.DescShort).FirstOrDefault()) : fldListItem.FieldListItemsLNGs.Where(lng => lng.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID).Select(lng => lng.DescShort).FirstOrDefault());
                    }
                }
            }
        }

        /// <summary>
        /// Updates the field value and record status (add,update,delete) according to object's properties.
        /// </summary>
        /// <param name="data">parent data source.</param>
        protected override Exception UpdateEntityInherited(ref CyleFen.ContractField efContractField, long ParentID)
        {
            // Writes the editable values onto the given entity row, taking the field id from
            // EntryId. Exceptions are returned rather than thrown, and null means success.
            try
            {
                efContractField.FieldID = EntryId;
                efContractField.FieldValue = FieldValue;
                efContractField.Remarks = Remarks;
                efContractField.ExternalID = ExternalID;
                efContractField.RecordCounter = RecordCounter;

                // 0 is turned back into null, the reverse of the constructor's mapping.
                if(CatalogFieldID == 0)
                efContractField.CatalogFieldID = null;
                else
                efContractField.CatalogFieldID = CatalogFieldID;
            }
            catch (Exception e)
            {
                return e;
            }
            return null;
        }
        #region Utility Method
        /// <summary>
        /// Reads from the CachedData.FieldsLNG cache instead of the database. SingleOrDefault
        /// throws if two rows match the field and culture, and an empty string is returned when no
        /// translation exists.
        /// </summary>
        public string getNameOfField(long FieldId, string CultureIdentifier, object contextOrConnectionString = null)
        {
            if (CachedData.FieldsLNG.Any(fld => fld.CultureId.Trim() == CultureIdentifier && fld.FieldID == FieldId))
            {
                return CachedData.FieldsLNG.SingleOrDefault(fld => fld.CultureId.Trim() == CultureIdentifier && fld.FieldID == FieldId).DescShort;
            }
            return string.Empty;
        }
        public string getNameOfFieldList(long FieldListId, string CultureIdentifier, object contextOrConnectionString = null)
        {

            TopContractsV01Entities db = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // Returns the short description of a list item in the given culture, or an empty
            // string. Two rows for one item and culture make SingleOrDefault throw.
            if (db.FieldListItemsLNGs.Any(fld => fld.CultureId.Trim() == CultureIdentifier && fld.FieldListItemID == FieldListId))
            {
                return db.FieldListItemsLNGs.Where(fld => fld.CultureId.Trim() == CultureIdentifier && fld.FieldListItemID == FieldListId).SingleOrDefault().DescShort;
            }
            return string.Empty;
        }

        public string getNameOfEntityFieldRecord(long FieldId, long contractId, object contextOrConnectionString = null)
        {
            TopContractsV01Entities db = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // Reads the stored value of the field in the given contract. SingleOrDefault throws
            // when the field has several records there.
            return db.ContractFields.Where(fld => fld.FieldID == FieldId && fld.ContractID == contractId).SingleOrDefault().FieldValue;
        }


        public CyleFen.FieldGroup GetFieldGroupById(long fieldGroupId, object contextOrConnectionString = null)
        {

            TopContractsV01Entities db = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // Returns the first matching group, or null.
            return db.FieldGroups.Where(t => t.FieldGroupID == fieldGroupId).FirstOrDefault();
        }

        public Boolean isSelectorField(long ContractTypeID, long FieldID, object contextOrConnectionString = null)
        {
            Boolean sField = false;
            TopContractsV01Entities db = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // Returns true only when the contract type exists, has a SelectorFieldID, and that id
            // equals FieldID. Each check is a separate query.
            if (db.ContractTypes.Any(ct => ct.ContractTypeID == ContractTypeID))
            {
                if (db.ContractTypes.SingleOrDefault(ct => ct.ContractTypeID == ContractTypeID).SelectorFieldID != null)
                {
                    if (Convert.ToInt64(db.ContractTypes.SingleOrDefault(ct => ct.ContractTypeID == ContractTypeID).SelectorFieldID) == FieldID)
                    {
                        sField = true;
                    }
                }
            }
            return sField;
        }

        /// <summary>
        /// Returns the stored value of field FieldId in contract ContractID, limited to the field's
        /// own group. Returns an empty string when the field id is unknown and null when that
        /// contract holds no such value.
        /// </summary>
        public static string GetSelectorEntityFieldValue(long ContractID, long FieldId, object contextOrConnectionString = null)
        {
            string getNameOfSelectorEntityField = "";
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            if (context.Fields.Any(fld => fld.FieldID == FieldId))
            {
                var cf = from ctFld in context.ContractFields
                         where ctFld.FieldGroupID == context.Fields.FirstOrDefault(fld => fld.FieldID == FieldId).FieldGroupID &&
                         ctFld.FieldID == FieldId &&
                         ctFld.ContractID == ContractID
                         select ctFld;

                // SingleOrDefault throws if the contract holds several records of this field.
                getNameOfSelectorEntityField = cf.Select(cFld => cFld.FieldValue).SingleOrDefault();
                // Dates are reformatted as in the constructor: positions 0-3, 4-5 and 6-7 become
                // year, month and day, shown in the current culture's short pattern.
                if (context.Fields.FirstOrDefault(fld => fld.FieldID == FieldId).FieldType == (int)FieldTypes.Date && !string.IsNullOrEmpty(getNameOfSelectorEntityField))
                {
                    DateTime d = (new DateTime(Convert.ToInt32(getNameOfSelectorEntityField.Substring(0, 4)), Convert.ToInt32(getNameOfSelectorEntityField.Substring(4, 2)), Convert.ToInt32(getNameOfSelectorEntityField.Substring(6, 2))));
                    getNameOfSelectorEntityField = d.ToString("d", CultureInfo.CreateSpecificCulture(CultureRepositoryUtility.CurrentCultureID));
                }
            }
            return getNameOfSelectorEntityField;
        }

        public List<EntityRecordValues> GetSelectorFieldRecords(long FieldID, long FieldGroupID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities db = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // Projects every record of the field in the given group, across all contracts, into
            // EntityRecordValues, or returns an empty list when there are none.
            if (db.ContractFields.Any(ct => ct.FieldID == FieldID && ct.FieldGroupID == FieldGroupID))
            {
                var data = from ContFld in db.ContractFields
                           where ContFld.FieldID == FieldID && ContFld.FieldGroupID == FieldGroupID
                           select new EntityRecordValues
                           {
                               FieldValue = ContFld.FieldValue,
                               FieldID = ContFld.FieldID,
                               FieldGroupID = ContFld.FieldGroupID,
                               ContractID = ContFld.ContractID
                           };
                return data.ToList();
            }
            return new List<EntityRecordValues>();
        }

        
        /// <summary>
        /// Returns the currency id of a field value, with 0 meaning none.
        /// </summary>
        public long GetContractFieldDetailbyContractandField(long FieldID, long ContractID, long RecordCounter, object contextOrConnectionString = null)
        {
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            long? CurrencyId = 0;
            // An exact match on field, contract and record counter is tried first.
            if (context.ContractFields.Any(ct => ct.FieldID == FieldID && ct.ContractID == ContractID && ct.RecordCounter== RecordCounter))
            {
                var data = from ContFld in context.ContractFields
                           where ContFld.FieldID == FieldID && ContFld.ContractID == ContractID && ContFld.RecordCounter==RecordCounter
                            select ContFld.FieldCurrencyID;
                CurrencyId = data.FirstOrDefault();
                if (CurrencyId == null)
                    return 0;
                return Convert.ToInt64(CurrencyId);

            }
            else
            {
                // If there is no exact match, any record of the field in this contract with a
                // non-empty value supplies the currency. FirstOrDefault without an ordering does
                // not define which record that is.
                if (context.ContractFields.Any(ct => ct.FieldID == FieldID && ct.ContractID == ContractID && ct.FieldValue != null && ct.FieldValue!= ""))
                {
                    var data = from ContFld in context.ContractFields
                                                     where ContFld.FieldID == FieldID && ContFld.ContractID == ContractID && ContFld.FieldValue != null && ContFld.FieldValue !=""
                               select ContFld.FieldCurrencyID;
                    CurrencyId = data.FirstOrDefault();
                    if (CurrencyId == null)
                        return 0;
                    return Convert.ToInt64(CurrencyId);

                }
            }
          
            // Reached only when neither query found a row, so CurrencyId is still 0.
            return Convert.ToInt32(CurrencyId);
        }
        public static Boolean CheckFieldExistLinkedDocumentID(long LinkedDocumentID, object contextOrConnectionString = null)
        {
            Boolean CheckField = false;
            TopContractsV01Entities db = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // Returns true when any contract field row links to the document.
            if (db.ContractFields.Any(ct => ct.LinkedDocumentID == LinkedDocumentID))
            {
                CheckField = true;
            }
            return CheckField;
        }


        public static CyleFen.FieldGroupsContractTypesMAP GetMappedFieldGroupIdwithContractTypeId(long contractTypeId, object contextOrConnectionString = null)
        {

            TopContractsV01Entities db = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // Returns the first mapping row for the contract type, or null. A type mapped to
            // several groups yields only one of them.
            return db.FieldGroupsContractTypesMAPs.Where(t => t.ContractTypeID == contractTypeId).FirstOrDefault();
        }

        /// <summary>
        /// Initializes the ListOptions Properties for a contract.
        /// </summary>
        /// <param name="efField">Field from DataBase for Which the ListOptions are initialized.</param>
        public void InitListOptions(CyleFen.Field efField, ref ContractField ContractFieldItem)
        {
            // The lists are created on the passed item, not on this instance, and hold the catalog
            // field's options in matching order.
            ContractFieldItem.CatalogFieldOptionIDs = new List<string>();
            ContractFieldItem.CatalogFieldOptionIDs = new List<string>();
            ContractFieldItem.CatalogFieldOptionValues = new List<string>();

            // Same ordering rule as initData: any missing DisplayOrder switches to sorting by
            // current-culture description. Here SingleOrDefault in the sort key throws if an item
            // has two translations for the culture.
            if (efField.FieldListItems.Any(itm => itm.DisplayOrder == null))
            {
                foreach (CyleFen.FieldListItem fldListItem in efField.FieldListItems.OrderBy(x => x.FieldListItemsLNGs.SingleOrDefault(lng => lng.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)?.DescShort).ToList())
                {
                    // Uses the same label rule as initData: current-culture short description,
                    // with an asterisk prefix for inactive items.
                    ContractFieldItem.CatalogFieldOptionValues.Add(fldListItem.Inactive ? ("*" + fldListItem.FieldListItemsLNGs.Where(lng => lng.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID).Select(lng => lng.DescShort).FirstOrDefault()) : fldListItem.FieldListItemsLNGs.Where(lng => lng.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID).Select(lng => lng.DescShort).FirstOrDefault());
                    ContractFieldItem.CatalogFieldOptionIDs.Add(fldListItem.FieldListItemID.ToString());
                }
            }
            else
            {
                foreach (CyleFen.FieldListItem fldListItem in efField.FieldListItems.OrderBy(x => x.DisplayOrder).ToList())
                {
                    ContractFieldItem.CatalogFieldOptionValues.Add(fldListItem.Inactive ? ("*" + fldListItem.FieldListItemsLNGs.Where(lng => lng.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID).Select(lng => lng.DescShort).FirstOrDefault()) : fldListItem.FieldListItemsLNGs.Where(lng => lng.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID).Select(lng => lng.DescShort).FirstOrDefault());
                    ContractFieldItem.CatalogFieldOptionIDs.Add(fldListItem.FieldListItemID.ToString());
                }
            }
        }

        /// <summary>
        /// Returns type information for the contract's field records. A record is added only when
        /// no entry already in the list has the same FieldID and CatalogFieldID.
        /// </summary>
        public List<FieldsWithType> GetContractFieldsType(long ContractID, object contextOrConnectionString = null)
        {
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            var list = new List<FieldsWithType>();
            FieldsWithType typeObj;
            foreach (CyleFen.ContractField efContractFld in context.ContractFields.Where(cFld => cFld.ContractID == ContractID).ToList())
            {
                if (!list.Any(ty => ty.FieldID == efContractFld.FieldID && ty.CatalogFieldID == efContractFld.CatalogFieldID))
                {

                    typeObj = new FieldsWithType();
                    typeObj.FieldID = efContractFld.FieldID;
                    typeObj.FieldType = efContractFld.Field.FieldType;
                    // Only entity links fill the catalog id and type, taken from the linked field
                    // definition Field1. Other fields leave both unset.
                    if (efContractFld.Field.FieldType == (int)FieldTypes.EntityLink)
                    {
                        typeObj.CatalogFieldID = efContractFld.Field1.FieldID;
                        typeObj.CatalogFieldType = efContractFld.Field1.FieldType;
                    }

                    list.Add(typeObj);
                }
            }
            return list;
        }
        #endregion
    }
}
