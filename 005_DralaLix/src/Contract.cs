/*
 * Converts a contract between the data-layer model and the core model, and back. The constructor
 * copies metadata, properties and the child lists. It then sorts each data-layer field group into
 * a single-record or a multiple-record dictionary, using the SingleRecord flag held in the
 * application cache, and exposes both dictionaries as read-only views. GetDALContractObject
 * reverses this: it rebuilds properties and lists and flattens both group dictionaries into
 * data-layer field groups through GetContractFieldsDTO, which turns each record's typed fields
 * into ContractField rows via GetListFieldsFromRecord. Clone makes a deep copy by binary
 * serialization, and AddUserToAuthorizedUsersList appends a new user entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using DralaLix;
using AlbeRio;
using AlveNia;
using AlveNia.Models.EventTypeModels;
using CyleFen;
using BelneVio;
using BelneVio.Diagnostics;
using YAXLib;
using ValriBex;

namespace DralaLix
{
    /// <summary>
    /// Serializable is what lets Clone copy the object with BinaryFormatter; every type reachable
    /// from its fields must be serializable as well, or Clone throws.
    /// </summary>
    [Serializable]
    public class Contract
    {
        /// <summary>
        /// YAXLib writes each pair as a RecordGroup element, with the group id as a key attribute
        /// and the record as content.
        /// </summary>
        [YAXSerializeAs("SingleRecordGroups")]
        [YAXDictionary(EachPairName = "RecordGroup", SerializeKeyAs = YAXNodeTypes.Attribute, KeyName = "key", SerializeValueAs = YAXNodeTypes.Content, ValueName = "Fields"
        )]
        public ReadOnlyDictionary<long, RecordSingular> SingleRecordGroups { get; set; }
        /// <summary>
        /// Backing store filled by the constructor. SingleRecordGroups wraps it in a
        /// ReadOnlyDictionary, which reads through to this dictionary, so callers cannot add or
        /// remove groups but changes made here still show.
        /// </summary>
        private Dictionary<long, RecordSingular> _singleRecordGroups { get; set; }

        [YAXSerializeAs("MultipleRecordGroups")]
        [YAXDictionary(EachPairName = "RecordGroup", SerializeKeyAs = YAXNodeTypes.Attribute, KeyName = "key", SerializeValueAs = YAXNodeTypes.Content, ValueName = "Records"
        )]
        public ReadOnlyDictionary<long, MultipleRecordsGroup> MultipleRecordGroups { get; set; }
        /// <summary>
        /// Backing store for MultipleRecordGroups, filled and wrapped the same way as
        /// _singleRecordGroups.
        /// </summary>
        private Dictionary<long, MultipleRecordsGroup> _multipleRecordGroups { get; set; }

        /// <summary>
        /// Deleted and New are runtime flags copied from the data layer and kept out of both XML
        /// outputs.
        /// </summary>
        [YAXDontSerialize]
        [XmlIgnore]
        public bool Deleted { get; set; }

        [YAXDontSerialize]
        [XmlIgnore]
        public bool New { get; set; }

        /// <summary>
        /// Both serializers write the id as an attribute of the contract element rather than as a
        /// child element.
        /// </summary>
        [YAXAttributeForClassAttribute]
        [XmlAttribute("ID")]
        public long ID { get; set; }

        [XmlElement("ContractProperties")]
        public ContractProperties ContractProperties { get; set; }

        [XmlArray(ElementName = "ContractEvents")]
        [XmlArrayItem(ElementName = "Event")]
        public List<ContractActivity> ContractActivities { get; set; }

        [XmlIgnore]
        [YAXDontSerialize]
        public List<ContractDoc> ContractDocs { get; set; }

        [XmlIgnore]
        [YAXDontSerialize]
        public List<ContractGallery> ContractGalleries { get; set; }

        [XmlIgnore]
        [YAXDontSerialize]
        public List<ContractTodo> ContractTodos { get; set; }

        /// <summary>
        /// Users appear only in YAXLib output, each as a User element; XmlSerializer skips them.
        /// </summary>
        [YAXSerializeAs("ContractUsers")]
        [YAXCollection(YAXCollectionSerializationTypes.Recursive, EachElementName = "User")]
        [XmlIgnore]
        public List<ContractUser> ContractUsers { get; set; }

        [YAXDontSerialize]
        [XmlIgnore]
        public List<ChildContract> ChildContracts { get; set; }

        [XmlIgnore]
        [YAXDontSerialize]
        public List<ContractRelation> ContractRelations { get; set; }


        /// <summary>
        /// Leaves the property set and every collection null; being private, it cannot be called
        /// from outside the class, so outside code builds contracts from a data-layer object.
        /// </summary>
        private Contract()
        {
        }

        /// <summary>
        /// Builds the core contract from a data-layer contract. A null argument leaves every member
        /// at its default, with no collections or properties created.
        /// </summary>
        public Contract(AlveNia.Contract DAL_Contract)
        {
            if (DAL_Contract != null)
            {
                Logger.WriteGeneralVerbose("Contract class - CTOR",
                    "Conversion of DAL contract object into Core contract object started.");

                // Copy contract metadata
                Deleted = DAL_Contract.Deleted;
                New = DAL_Contract.New;
                ID = DAL_Contract.ID;

                // Create subsets of contract fields (properties)
                ContractProperties = new ContractProperties(DAL_Contract.Properties);

                // Docs and activities are built before the record groups because each group's
                // constructor receives these two lists.
                ContractActivities = new ContractActivity().CreateContractActivityList(DAL_Contract.ContractActivities);
                ContractDocs = new ContractDoc().CreateContractDocList(DAL_Contract.ContractDocs);
                ContractGalleries = new ContractGallery().CreateContractGalleryList(DAL_Contract.ContractGalleries);
                ContractTodos = new ContractTodo().CreateContractTodoList(DAL_Contract.ContractTodos);
                ContractUsers = new ContractUser().CreateContractUserList(DAL_Contract.ContractUsers);

                //Create single and multiple record groups
                _singleRecordGroups = new Dictionary<long, RecordSingular>();
                _multipleRecordGroups = new Dictionary<long, MultipleRecordsGroup>();
                Logger.WriteGeneralVerbose("Contract class - CTOR",
                    "Starting converting DAL contract field groups into Core contract field groups.");
                // Each group is classified by looking up its EntryId in the first entry of
                // ApplicationCachedData.FieldGroupsOfItems; First throws if that cache is empty.
                foreach (var cFldGrp in DAL_Contract.ContractFieldGroups)
                {
                    var isSinlgeRecord = false;


                    // Any guards the Single call below, which would throw for a missing id; Single
                    // still throws if the cache lists the same id twice.
                    if (
                        ApplicationCachedData.FieldGroupsOfItems.First().Value.Any(
                            fg => fg.FieldGroupID == cFldGrp.EntryId))
                    {
                        var x = ApplicationCachedData.FieldGroupsOfItems.First().Value.Single( fg => fg.FieldGroupID == cFldGrp.EntryId).SingleRecord;

                        // A group missing from the cache, or one whose SingleRecord flag is null,
                        // goes to the multiple-record dictionary. For example, a cached flag of
                        // true for group 7 sends it to _singleRecordGroups.
                        if (x != null)
                        {
                            isSinlgeRecord = Convert.ToBoolean(x);
                        }
                        else
                            isSinlgeRecord = false;
                    }
                    else
                        isSinlgeRecord = false;




                    // Dictionary.Add throws ArgumentException if two data-layer groups share an
                    // EntryId.
                    if (isSinlgeRecord)
                        _singleRecordGroups.Add(cFldGrp.EntryId, new RecordSingular(ContractDocs, ContractActivities, cFldGrp.ContractFields, cFldGrp.EntryId));
                    else
                        _multipleRecordGroups.Add(cFldGrp.EntryId, new MultipleRecordsGroup(cFldGrp.ContractFields, cFldGrp.EntryId, ContractDocs, ContractActivities));
                }

                // Both views are set even when the contract has no field groups, so they are then
                // empty rather than null.
                SingleRecordGroups = new ReadOnlyDictionary<long, RecordSingular>(_singleRecordGroups);
                MultipleRecordGroups = new ReadOnlyDictionary<long, MultipleRecordsGroup>(_multipleRecordGroups);

                // A null child list on the data object leaves ChildContracts null rather than
                // empty; GetDALContractObject checks for that null.
                if (DAL_Contract.ChildContracts != null)
                {
                    this.ChildContracts = new List<ChildContract>();
                    foreach (var x in DAL_Contract.ChildContracts)
                    {
                        this.ChildContracts.Add(new ChildContract(x));
                    }
                }

                // Relations follow the same null-preserving rule as child contracts.
                if (DAL_Contract.ContractRelations != null)
                {
                    this.ContractRelations = new List<ContractRelation>();
                    foreach (var y in DAL_Contract.ContractRelations)
                    {
                        this.ContractRelations.Add(new ContractRelation(y));
                    }
                }

                Logger.WriteGeneralVerbose("Contract class - CTOR",
                    "Conversion of DAL contract field groups into Core contract field groups completed successfully.");
            }
        }

        /// <summary>
        /// Rebuilds a data-layer contract from this object. ContractProperties must be set, since
        /// its members are read without a null check. The contract-level Deleted and New flags are
        /// not copied to the result.
        /// </summary>
        public AlveNia.Contract GetDALContractObject()
        {
            Logger.WriteGeneralVerbose("Contract class - GetDALContractObject()",
                "Conversion of Core contract object into DAL contract object started.");

            var dalContract = new AlveNia.Contract();

            dalContract.ID = ID;

            dalContract.Properties.Name = this.ContractProperties.Name;
            dalContract.Properties.ContractTypeID = this.ContractProperties.ContractTypeID;
            dalContract.Properties.StatusID = this.ContractProperties.StatusID;
            dalContract.Properties.ExternalID = this.ContractProperties.ExternalID;
            dalContract.Properties.OrganizationIdentifier = this.ContractProperties.OrganizationIdentifier;
            dalContract.Properties.DisplayCurrencyID = this.ContractProperties.DisplayCurrencyID;
            dalContract.Properties.Description = this.ContractProperties.Description;
            dalContract.Properties.ParentContractID = this.ContractProperties.ParentContractID;
            dalContract.Properties.ParentContractName = this.ContractProperties.ParentContractName;
            dalContract.Properties.DateCreated = this.ContractProperties.DateCreated;

            // Each GetDtoList is static and builds new data-layer objects;
            // ContractActivity.GetDtoList returns an empty list for a null input.
            dalContract.ContractActivities = ContractActivity.GetDtoList(this.ContractActivities);
            dalContract.ContractDocs = ContractDoc.GetDtoList(this.ContractDocs);
            dalContract.ContractGalleries = ContractGallery.GetDtoList(this.ContractGalleries);
            dalContract.ContractTodos = ContractTodo.GetDtoList(this.ContractTodos);
            dalContract.ContractUsers = ContractUser.GetDtoList(this.ContractUsers);

            dalContract.ContractFieldGroups = this.GetContractFieldsDTO();

            // The ParentContractName copied above is replaced by a name looked up through
            // ContractService whenever the parent id is positive; for 0 or a negative id the
            // copied name stays.
            long parentContractID = this.ContractProperties.ParentContractID;
            if (parentContractID > 0)
            {
                var parent = new ContractService().GetItemNameByID(ContractProperties.ParentContractID);
                dalContract.Properties.ParentContractName = parent;
            }

            // ChildContracts
            if (this.ChildContracts != null)
            {
                // Null child or relation lists here leave those data-layer lists as the new
                // data-layer contract created them.
                dalContract.ChildContracts = new ChildContract().GetDALChildContracts(this.ChildContracts);
            }

            // ContractRelations
            if (this.ContractRelations != null)
            {
                dalContract.ContractRelations = new ContractRelation().GetDALContractRelations(this.ContractRelations);
            }


            Logger.WriteGeneralVerbose("Contract class - GetDALContractObject()",
                "Successfully converted Core contract object into DAL contract object.");

            return dalContract;
        }


        /// <summary>
        /// Makes a copy of Contract object using binary serialization.
        /// </summary>
        /// <returns>Copy of original object if its type is marked as serializable</returns>
        /// <remarks>If the object's type is not serializable null value is returned.</remarks>
        public object Clone()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The check is on the runtime type, so a subclass that is not marked Serializable
                // makes Clone return null.
                if (GetType().IsSerializable)
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(ms, this);
                    // The stream must be rewound after writing, or Deserialize would start reading
                    // at its end.
                    ms.Position = 0;
                    return formatter.Deserialize(ms);
                }

                return null;
            }
        }

        /// <summary>
        /// Turns both group dictionaries into data-layer field groups, one per dictionary entry,
        /// with EntryId and EntryOriginalId both set to the key. Single-record groups come first in
        /// the result, then multiple-record groups.
        /// </summary>
        protected List<AlveNia.ContractFieldGroup> GetContractFieldsDTO()
        {
            Logger.WriteGeneralVerbose("Contract class - GetContractFieldsDTO()",
                "Starting converting Core contract field groups into DAL contract field groups.");

            var retVal = new List<AlveNia.ContractFieldGroup>();
            List<AlveNia.ContractField> lstFields = new List<AlveNia.ContractField>();

            // Reads the public read-only views, so it relies on the constructor having set them.
            foreach (var record in this.SingleRecordGroups)
            {
                AlveNia.ContractFieldGroup fldGrp = new AlveNia.ContractFieldGroup();

                fldGrp.EntryId = record.Key;
                fldGrp.EntryOriginalId = record.Key;

                lstFields = GetListFieldsFromRecord(record.Value);

                fldGrp.ContractFields.AddRange(lstFields);

                retVal.Add(fldGrp);
            }
            foreach (var multirecord in this.MultipleRecordGroups)
            {
                var tmpMultiRecordGroup = multirecord.Value;
                AlveNia.ContractFieldGroup fldGrp = new AlveNia.ContractFieldGroup();

                fldGrp.EntryId = multirecord.Key;
                fldGrp.EntryOriginalId = multirecord.Key;

                // A multiple-record group with no records still writes the fields of its
                // EmptyRecord, so the group keeps its field rows; their flags and record counter
                // come from whatever EmptyRecord carries.
                if (tmpMultiRecordGroup.Records.Count == 0)
                {
                    lstFields = GetListFieldsFromRecord(tmpMultiRecordGroup.EmptyRecord);
                    fldGrp.ContractFields.AddRange(lstFields);
                }
                else
                {
                    // All records of one group go into one flat field list, and rows are told
                    // apart by RecordCounter. For example, two records of three fields each give
                    // six ContractField rows in this group.
                    foreach (var rec in tmpMultiRecordGroup.Records)
                    {
                        lstFields = GetListFieldsFromRecord(rec.Value);

                        fldGrp.ContractFields.AddRange(lstFields);
                    }
                }

                retVal.Add(fldGrp);
            }

            Logger.WriteGeneralVerbose("Contract class - GetContractFieldsDTO()",
                "Conversion of Core contract field groups into DAL contract field groups completed successfully.");

            return retVal;
        }

        /// <summary>
        /// Makes one data-layer ContractField per entry in the record's Fields, with EntryId taken
        /// from the key's FieldID. Which value members are filled depends on the runtime type of
        /// the field value.
        /// </summary>
        protected List<AlveNia.ContractField> GetListFieldsFromRecord(RecordSingular Record)
        {
            List<AlveNia.ContractField> lstFields = new List<AlveNia.ContractField>();

            foreach (var field in Record.Fields)
            {
                var contractField = new AlveNia.ContractField();
                contractField.EntryId = field.Key.FieldID;

                // A RecordPlural carries its own deleted and new flags and its record number; a
                // plain RecordSingular is written as neither deleted nor new.
                if (Record is RecordPlural)
                {
                    contractField.Deleted = (Record as RecordPlural).Deleted;
                    contractField.New = (Record as RecordPlural).New;
                    contractField.RecordCounter = (Record as RecordPlural).RecordIdentifier;
                }
                else
                {
                    contractField.Deleted = false;
                    contractField.New = false;
                    // A single record is the group's record 1, as the data layer stores it.
                    contractField.RecordCounter = 1;
                }

                // The switch compares the exact runtime type name, so a value whose type has any
                // other name, a subclass included, matches no case and its row gets only its id,
                // flags and record counter.
                var typeName = field.Value.GetType().Name;
                TextField ObjAsTextField;
                DateField ObjAsDateField;
                NumericField ObjAsNumericField;
                ListField ObjAsListField;
                BooleanField ObjAsBooleanField;
                AutonumberField ObjAsAutonumberField;
                CurrencyField ObjAsCurrencyField;
                CalculatedRealNumberField ObjAsCalculatedField;
                CalculatedCurrencyField ObjAsCalculatedCurrencyField;
                EventField ObjAsEventField;
                UserField ObjAsUserField;
                DocumentField ObjAsDocumentField;
                CatalogField ObjAsCatalogField;
                switch (typeName)
                {
                    case "TextField":
                        ObjAsTextField = (TextField)field.Value;
                        contractField.FieldValue = ObjAsTextField.FieldValue;
                        contractField.ExternalID = ObjAsTextField.ExternalID;
                        break;
                    case "DateField":
                        ObjAsDateField = (DateField)field.Value;
                        // DateTime.MinValue stands for no date and becomes an empty string; other
                        // dates are formatted by Convert.ToString, which uses the current culture.
                        contractField.FieldValue = (!ObjAsDateField.FieldValue.Equals(DateTime.MinValue)) ? Convert.ToString(ObjAsDateField.FieldValue) : "";
                        contractField.ExternalID = ObjAsDateField.ExternalID;
                        break;
                    case "NumericField":
                        ObjAsNumericField = (NumericField)field.Value;
                        // Only a missing value is written as an empty string.
                        contractField.FieldValue = (ObjAsNumericField.FieldValue.HasValue) ? Convert.ToString(ObjAsNumericField.FieldValue) : "";
                        contractField.ExternalID = ObjAsNumericField.ExternalID;
                        break;
                    case "ListField":
                        ObjAsListField = (ListField)field.Value;
                        // A list selection of 0 or below counts as no selection, so 0 becomes an
                        // empty string and 5 becomes "5".
                        contractField.FieldValue = (ObjAsListField.FieldValue > 0) ? Convert.ToString(ObjAsListField.FieldValue) : "";
                        contractField.ExternalID = ObjAsListField.ExternalID;
                        break;
                    case "BooleanField":
                        ObjAsBooleanField = (BooleanField)field.Value;
                        // True, false and null become "1", "0" and "" in that order.
                        contractField.FieldValue = ObjAsBooleanField.FieldValue.HasValue ? (ObjAsBooleanField.FieldValue.Value ? "1" : "0") : "";
                        contractField.ExternalID = ObjAsBooleanField.ExternalID;
                        break;
                    case "AutonumberField":
                        ObjAsAutonumberField = (AutonumberField)field.Value;
                        // Autonumber fields write FieldValueNumeric and DisplayFormat instead of
                        // FieldValue.
                        contractField.FieldValueNumeric = ObjAsAutonumberField.FieldValueNumeric;
                        contractField.DisplayFormat = ObjAsAutonumberField.DisplayFormat;
                        contractField.ExternalID = ObjAsAutonumberField.ExternalID;
                        break;
                    case "CurrencyField":
                        ObjAsCurrencyField = (CurrencyField)field.Value;
                        // The value is a float, which keeps about seven digits. For example,
                        // 1234567.89 prints as about 1234568.
                        contractField.FieldValue = (ObjAsCurrencyField.FieldValue.HasValue) ? ObjAsCurrencyField.FieldValue.Value.ToString() : "";
                        contractField.FieldCurrencyID = ObjAsCurrencyField.FieldCurrencyID;
                        contractField.ExternalID = ObjAsCurrencyField.ExternalID;
                        break;
                    case "CalculatedRealNumberField":
                        // Calculated fields write no value here, only their identifiers and, for
                        // currency, the currency id.
                        ObjAsCalculatedField = (CalculatedRealNumberField)field.Value;
                        contractField.ExternalID = ObjAsCalculatedField.ExternalID;
                        break;
                    case "CalculatedCurrencyField":
                        ObjAsCalculatedCurrencyField = (CalculatedCurrencyField)field.Value;
                        contractField.FieldCurrencyID = ObjAsCalculatedCurrencyField.FieldCurrencyID;
                        contractField.ExternalID = ObjAsCalculatedCurrencyField.ExternalID;
                        break;
                    case "EventField":
                        ObjAsEventField = (EventField)field.Value;
                        // Event, user and document links write 0 when no id is set.
                        contractField.LinkedEventID = (ObjAsEventField.FieldValue.HasValue) ? ObjAsEventField.FieldValue.Value : 0;
                        contractField.ExternalID = ObjAsEventField.ExternalID;
                        break;
                    case "UserField":
                        ObjAsUserField = (UserField)field.Value;
                        contractField.LinkedUserID = (ObjAsUserField.FieldValue.HasValue) ? ObjAsUserField.FieldValue.Value : 0;
                        contractField.ExternalID = ObjAsUserField.ExternalID;
                        break;
                    case "DocumentField":
                        ObjAsDocumentField = (DocumentField)field.Value;
                        contractField.LinkedDocumentID = (ObjAsDocumentField.FieldValue.HasValue) ? ObjAsDocumentField.FieldValue.Value : 0;
                        contractField.ExternalID = ObjAsDocumentField.ExternalID;
                        break;
                    case "CatalogField":
                        // The CatalogFieldID that ends up on the row is the one taken from the
                        // field key, because that assignment comes after the one from the value.
                        ObjAsCatalogField = (CatalogField)field.Value;
                        contractField.FieldValue = ObjAsCatalogField.FieldValue;
                        contractField.CatalogFieldID = ObjAsCatalogField.CatalogFieldID;
                        contractField.ExternalID = ObjAsCatalogField.ExternalID;
                        contractField.CatalogFieldID = field.Key.CatalogFieldID;
                        contractField.FieldCurrencyID = ObjAsCatalogField.FieldCurrencyID;
                        break;
                }

                lstFields.Add(contractField);
            }

            return lstFields;
        }

        /// <summary>
        /// Appends a user entry marked New with the given role. ContractUsers must not be null, and
        /// nothing checks for an existing entry, so two calls with the same user add two entries.
        /// </summary>
        public void AddUserToAuthorizedUsersList(long userID, long roleID)
        {
            ContractUser contractUser = new ContractUser();
            contractUser.UserId = userID;
            contractUser.RoleID = roleID;
            contractUser.New = true;

            this.ContractUsers.Add(contractUser);
        }

    }
}
