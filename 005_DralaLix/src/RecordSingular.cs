/*
 * Builds one record's set of typed field objects for a field group, choosing each field's concrete
 * class from the group's field-type model. The constructor and CreateEmptyRecord both walk the
 * supplied contract fields in EntryId then CatalogFieldID order and find the group model whose
 * EntryId equals GroupID. A field that some model field is associated to becomes a catalog
 * single-select field; otherwise its type comes from the model field with the same id. Each object
 * goes into the protected _fields dictionary, and the read-only Fields view over it is what all
 * three indexers search. Clone copies the whole record through binary serialization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BelneVio;
using AlveNia;
using AlbeRio;
using YAXLib;

namespace DralaLix
{
    /// <summary>
    /// Clone relies on this attribute, because it checks IsSerializable on the runtime type before
    /// using BinaryFormatter.
    /// </summary>
    [Serializable]
    public class RecordSingular
    {
        /// <summary>
        /// YAXLib writes this as an attribute of the record's own element rather than as a child
        /// element.
        /// </summary>
        [YAXAttributeForClass]
        public string GroupExternalID { get; set; }

        /// <summary>
        /// Each pair is written as a Field element holding a FieldIDs key and a FieldInfo value as
        /// content, with no wrapping element around the collection.
        /// </summary>
        [YAXDictionary(EachPairName = "Field", KeyName = "FieldIDs", ValueName = "FieldInfo",
            SerializeValueAs = YAXNodeTypes.Content)]
        [YAXCollection(YAXCollectionSerializationTypes.RecursiveWithNoContainingElement)]
        public ReadOnlyDictionary<FieldIDs, ContractField> Fields { get; set; }

        /// <summary>
        /// Mutable backing store filled during construction; Fields is a read-only wrapper over
        /// this same dictionary, not a copy of it.
        /// </summary>
        protected Dictionary<FieldIDs, ContractField> _fields { get; set; }

        /// <summary>
        /// Leaves Fields null, so the indexers throw IndexOutOfRangeException until something
        /// assigns it; CreateEmptyRecord uses this and fills both dictionaries itself.
        /// </summary>
        public RecordSingular()
        {
            //Intentionally left blank
        }


        public RecordSingular(List<ContractDoc> ContractDocsPointer, List<ContractActivity> ContractEventsPointer, List<AlveNia.ContractField> contractFields, long GroupID)
        {
            _fields = new Dictionary<FieldIDs, ContractField>();

            //Use the Field Group Model to map the field types since the ActionExtensions only utilize ContractCatalog fields and we will need the rest.
            var fldGroupService = new FieldGroupsOfItemsService();
            // The group models are fetched once and reused for every contract field in the loop.
            var fieldGroupModels = fldGroupService.GetFieldGroupModels();
         
            // Sorting means several catalog rows sharing an EntryId are added in ascending
            // CatalogFieldID order.
            foreach (var cFld in contractFields.OrderBy(fld => fld.EntryId).ThenBy(fld => fld.CatalogFieldID))
            {
                // Starts as Other, which has no case in the switch, so a field that no model entry
                // types is skipped and never reaches the dictionary.
                var fldType = (FieldTypes?)BelneVio.FieldTypes.Other;

                // Local copy captured by the lambdas below.
                var cFld1 = cFld;
                // If no model has EntryId equal to GroupID, FirstOrDefault returns null and
                // reading Fields throws NullReferenceException.
                var fldGroup = fieldGroupModels.Where(x => x.EntryId == GroupID).FirstOrDefault().Fields;
                var foundFld = fldGroup.Where(y => y.AssociatedToFieldID == cFld1.EntryId).FirstOrDefault();


                // A model field pointing at this field through AssociatedToFieldID takes priority
                // over any type the field's own model entry carries.
                if (foundFld != null)
                {
                    //We found it, associated fields don't have types so they are treated as catalog fields
                    fldType = FieldTypes.CatalogSingleSelect;
                }
                else
                {

                    // Same group lookup as above, repeated for the untyped case.
                    var gr = fieldGroupModels.Where(x => x.EntryId == GroupID).FirstOrDefault().Fields;
                    var fld = gr.Where(y => y.EntryId == cFld1.EntryId).FirstOrDefault();

                    if (fld != null)
                    {
                        // The model's stored FieldType is cast straight to the enum, so any value
                        // with no case below is ignored.
                        fldType = (FieldTypes)fld.FieldType;
                    }
                }

                // Dictionary.Add throws if an equal FieldIDs key is already present.
                switch (fldType)
                {
                    //Text types
                    case BelneVio.FieldTypes.Text:
                        // Text and TextArea both become a TextField.
                        _fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new TextField(cFld));
                        break;
                    case BelneVio.FieldTypes.TextArea:
                        _fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new TextField(cFld));
                        break;
                    case FieldTypes.Date:
                        _fields.Add(new FieldIDs() { FieldID = cFld.EntryId },  new DateField(cFld));
                        break;
                    case BelneVio.FieldTypes.Real:
                    // Real and Integer share NumericField.
                    case BelneVio.FieldTypes.Integer:
                        _fields.Add(new FieldIDs() { FieldID = cFld.EntryId },  new NumericField(cFld));
                        break;
                    case BelneVio.FieldTypes.Currency:
                        _fields.Add(new FieldIDs() { FieldID = cFld.EntryId },  new CurrencyField(cFld));
                        break;
                    case BelneVio.FieldTypes.ListSingle:
                        _fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new ListField(cFld));
                        break;
                    case BelneVio.FieldTypes.Boolean:
                        _fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new BooleanField(cFld));
                        break;
                    case BelneVio.FieldTypes.Autonumber:
                        _fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new AutonumberField(cFld));
                        break;
                    case BelneVio.FieldTypes.CalculatedRealNumber:
                        _fields.Add(new FieldIDs() {FieldID = cFld.EntryId}, new CalculatedRealNumberField(cFld));
                        break;
                    case BelneVio.FieldTypes.CalculatedCurrency:
                        _fields.Add(new FieldIDs() {FieldID = cFld.EntryId}, new CalculatedCurrencyField(cFld));
                        break;
                    case BelneVio.FieldTypes.EventLink:
                        // Event and document fields receive the shared lists passed to the
                        // constructor, not copies of them.
                        _fields.Add(new FieldIDs() {FieldID = cFld.EntryId},
                            new EventField(ContractEventsPointer, cFld));
                        break;
                    case BelneVio.FieldTypes.UserLink:
                        _fields.Add(new FieldIDs() {FieldID = cFld.EntryId}, new UserField(cFld));
                        break;
                    case BelneVio.FieldTypes.DocumentLink:
                        _fields.Add(new FieldIDs() {FieldID = cFld.EntryId},
                            new DocumentField(ContractDocsPointer, cFld));
                        break;
                    case BelneVio.FieldTypes.CatalogSingleSelect:
                        // Only catalog entries put CatalogFieldID into the key; the two-number
                        // indexer matches on it.
                        _fields.Add(new FieldIDs() {FieldID = cFld.EntryId, CatalogFieldID = cFld.CatalogFieldID},
                            new CatalogField(cFld));
                        break;
                }
            }

            // Created last, after all fields are in place.
            Fields = new ReadOnlyDictionary<FieldIDs, ContractField>(_fields);
            // The external id comes from ApplicationCachedData, not from the group models used
            // above.
            this.GroupExternalID = ApplicationCachedData.GetFieldGroupExternalID(GroupID);
        }

        /// <summary>
        /// Gets the indexer
        /// </summary>
        /// <param name="FieldID">The Database ID of the field</param>
        /// <param name="CatalogFieldID">The Database ID of the catalog field</param>
        public ContractField this[long FieldID, long CatalogFieldID]
        {
            get
            {
                // Each lookup is a linear scan run twice, Any then First, rather than a hashed key
                // lookup; a missing match or a null Fields ends in IndexOutOfRangeException.
                if (Fields != null && Fields.Any(fld => fld.Key.FieldID == FieldID
                                                        && fld.Key.CatalogFieldID == CatalogFieldID))
                {
                    return (Fields.First(fld => fld.Key.FieldID == FieldID
                                        && fld.Key.CatalogFieldID == CatalogFieldID)).Value;
                }
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the indexer
        /// </summary>
        /// <param name="FieldID">The Database ID of the field</param>
        public ContractField this[long FieldID]
        {
            get
            {
                // Matches on FieldID alone, so for a catalog field with several catalog rows it
                // returns the first entry the dictionary enumerates.
                if (Fields != null && Fields.Any(fld => fld.Key.FieldID == FieldID))
                {
                    return (Fields.First(fld => fld.Key.FieldID == FieldID)).Value;
                }
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the indexer
        /// </summary>
        /// <param name="FieldExternalID">The External ID of the field</param>
        /// <param name="CatalogFieldExternalID">The External ID of the catalog field</param>
        public ContractField this[string FieldExternalID, string CatalogFieldExternalID]
        {
            get
            {
                // Matches on the field object's ExternalID; an unknown external id falls through
                // to IndexOutOfRangeException.
                if (Fields != null && Fields.Any(fld => fld.Value.ExternalID == FieldExternalID))
                {
                    // A null catalog id returns the first match whatever its type; a non-null one
                    // is rejected with ArgumentException unless that first match is a
                    // CatalogField.
                    if (CatalogFieldExternalID == null)
                        return Fields.First(f => f.Value.ExternalID == FieldExternalID).Value;
                    else if (!(Fields.First(f => f.Value.ExternalID == FieldExternalID).Value is CatalogField))
                        throw new ArgumentException("Field is not of type catalog, so CatalogFieldExternalID must be null");

                    // Scans every entry sharing the external id for the requested catalog external
                    // id; with no hit it also ends in IndexOutOfRangeException.
                    foreach (var fld in Fields.Where(f => f.Value.ExternalID == FieldExternalID))
                    {
                        if ((fld.Value as CatalogField).CatalogFieldExternalID == CatalogFieldExternalID)
                            return fld.Value;
                    }
                }
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Uses nothing from the current instance and builds a separate record from scratch; note
        /// its parameters come in a different order from the constructor's. It mirrors the
        /// constructor's type mapping but passes an extra true to every field constructor and sets
        /// IsSelectorField on catalog fields.
        /// </summary>
        internal RecordSingular CreateEmptyRecord(List<AlveNia.ContractField> contractFields, long GroupID,
            List<ContractDoc> ContractDocsPointer, List<ContractActivity> ContractEventsPointer)
        {
            var rec = new RecordSingular();
            rec._fields = new Dictionary<FieldIDs, ContractField>();


            //Use the Field Group Model to map the field types since the ActionExtensions only utilize ContractCatalog fields and we will need the rest.
            var fldGroupService = new FieldGroupsOfItemsService();
            // Fetched once for type mapping; the catalog branch below fetches the models again for
            // each catalog field.
            var fieldGroupModels = fldGroupService.GetFieldGroupModels();

            foreach (var cFld in contractFields.OrderBy(fld => fld.EntryId).ThenBy(fld => fld.CatalogFieldID))
            {
                // Other is skipped by the switch, exactly as in the constructor.
                var fldType = (FieldTypes?)BelneVio.FieldTypes.Other;

                var cFld1 = cFld;
                // Throws NullReferenceException when no model has EntryId equal to GroupID.
                var fldGroup = fieldGroupModels.Where(x => x.EntryId == GroupID).FirstOrDefault().Fields;
                var foundFld = fldGroup.Where(y => y.AssociatedToFieldID == cFld1.EntryId).FirstOrDefault();


                // Association wins over the model entry's own type, as in the constructor.
                if (foundFld != null)
                {
                    //We found it, associated fields don't have types so they are treated as catalog fields
                    fldType = (FieldTypes)FieldTypes.CatalogSingleSelect;
                }
                else
                {

                    var gr = fieldGroupModels.Where(x => x.EntryId == GroupID).FirstOrDefault().Fields;
                    var fld = gr.Where(y => y.EntryId == cFld1.EntryId).FirstOrDefault();

                    if (fld != null)
                    {
                        fldType = (FieldTypes)fld.FieldType;
                    }
                }


                // As in the constructor, an equal key already present makes Add throw.
                switch (fldType)
                {
                        //Text types
                    case BelneVio.FieldTypes.Text:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new TextField(cFld, true));
                        break;
                    case BelneVio.FieldTypes.TextArea:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new TextField(cFld, true));
                        break;
                    case FieldTypes.Date:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new DateField(cFld, true));
                        break;
                    case BelneVio.FieldTypes.Real:
                    case BelneVio.FieldTypes.Integer:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new NumericField(cFld, true));
                        break;
                    case BelneVio.FieldTypes.Currency:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new CurrencyField(cFld, true));
                        break;
                    case BelneVio.FieldTypes.ListSingle:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new ListField(cFld, true));
                        break;
                    case BelneVio.FieldTypes.Boolean:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new BooleanField(cFld, true));
                        break;
                    case BelneVio.FieldTypes.Autonumber:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new AutonumberField(cFld, true));
                        break;
                    case BelneVio.FieldTypes.CalculatedRealNumber:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new CalculatedRealNumberField(cFld, true));
                        break;
                    case BelneVio.FieldTypes.CalculatedCurrency:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new CalculatedCurrencyField(cFld, true));
                        break;
                    case BelneVio.FieldTypes.EventLink:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new EventField(ContractEventsPointer, cFld, true));
                        break;
                    case BelneVio.FieldTypes.UserLink:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new UserField(cFld, true));
                        break;
                    case BelneVio.FieldTypes.DocumentLink:
                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId }, new DocumentField(ContractDocsPointer, cFld, true));
                        break;
                    case BelneVio.FieldTypes.CatalogSingleSelect:
                        // The selector flag defaults to false and stays so unless the model lookup
                        // below finds this field.
                        var cat = new CatalogField(cFld, true);
                        var isSelector = false;

                        var fldGrpService = new FieldGroupsOfItemsService();
                        var allFGs = fldGrpService.GetFieldGroupModels();

                        // The selector lookup uses the contract field's own FieldGroupID rather
                        // than the GroupID parameter.
                        if (allFGs.Count() > 0 && allFGs.Any(fg => fg.EntryId == cFld.FieldGroupID))
                        {
                            // Single throws if more than one model shares that EntryId; the Any
                            // check above only rules out zero.
                            var ftsInSelectedGrp = allFGs.Single(fg => fg.EntryId == cFld.FieldGroupID).Fields;

                            if (ftsInSelectedGrp.Any(fld => fld.EntryId == cFld.EntryId))
                            {
                                // Single throws if the group lists this field id more than once.
                                var fTypeFromDB = allFGs.Single(fg => fg.EntryId == cFld.FieldGroupID).Fields.Single(fld => fld.EntryId == cFld.EntryId);

                                isSelector = fTypeFromDB.IsSelectorField;
                            }
                        }

                        cat.IsSelectorField = isSelector;

                        rec._fields.Add(new FieldIDs() { FieldID = cFld.EntryId, CatalogFieldID = cFld.CatalogFieldID },
                            cat);
                        break;
                }
            }

            // Wraps the new record's own dictionary, so the returned record is complete and
            // independent of this instance.
            rec.Fields = new ReadOnlyDictionary<FieldIDs, ContractField>(rec._fields);
            rec.GroupExternalID = ApplicationCachedData.GetFieldGroupExternalID(GroupID);
            return rec;
        }

        /// <summary>
        /// Returns a deep copy of the whole object graph, including field objects and the document
        /// and event lists they reference, typed as object so callers must cast. Returns null when
        /// the runtime type lacks the serializable marker, and Serialize throws if any object
        /// reached is not serializable.
        /// </summary>
        internal object Clone()
        {
            using (MemoryStream ms = new MemoryStream())
            {

                if (this.GetType().IsSerializable)
                {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(ms, this);
                    // Rewinds the stream so Deserialize reads from the bytes just written rather
                    // than from the end.
                    ms.Position = 0;
                    return (formatter.Deserialize(ms));
                }
                return null;
            }
        }
    }
}
