/*
 * Represents one numbered entry of a repeating field group: a RecordSingular plus a
 * RecordIdentifier and in-memory Deleted and New flags. It is built in one of two ways. One copies
 * the field map of an existing singular record, as MultipleRecordsGroup.CreateNewRecord does with
 * a cloned empty record. The other hands one counter's contract fields to the base constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using CyleFen;


namespace DralaLix
{
    [Serializable]
    public class RecordPlural : RecordSingular
    {
        #region ***** Constructors *****
        private RecordPlural()
        {
        }
        private RecordPlural(long RecordIdentifier)
        {
            this.RecordIdentifier = RecordIdentifier;
        }
        internal RecordPlural(RecordSingular singularRecord, long RecordIdentifier)
        {
            GroupExternalID = singularRecord.GroupExternalID;
            this.RecordIdentifier = RecordIdentifier;
            foreach (KeyValuePair<FieldIDs, ContractField> entry in singularRecord.Fields)
            {
                // The dictionary is created only when the first entry arrives. Fields then wraps
                // that same dictionary, so it shows _fields itself rather than a snapshot.
                if (_fields == null)
                    _fields = new Dictionary<FieldIDs, ContractField>();
                _fields.Add(entry.Key, entry.Value);
            }
            Fields = new ReadOnlyDictionary<FieldIDs, ContractField>(_fields);
            Deleted = false;
            New = false;
        }
        internal RecordPlural(List<AlveNia.ContractField> contractFields, long GroupID, long RecordIdentifier, List<ContractDoc> ContractDocsPointer, List<ContractActivity> ContractEventsPointer) :
            base(ContractDocsPointer, ContractEventsPointer, contractFields, GroupID)
        {
            this.RecordIdentifier = RecordIdentifier;
            // First() throws on an empty list, and the first field's Deleted and New flags stand
            // for the whole record.
            Deleted = contractFields.First().Deleted;
            New = contractFields.First().New;
        }
        #endregion


        #region Public properties
        [XmlIgnore]
        [YAXLib.YAXDontSerialize] 
        public bool Deleted { get; set; }
        [XmlIgnore]
        [YAXLib.YAXDontSerialize] 
        public bool New { get; set; }
        public long RecordIdentifier { get; private set; }
        public Guid? RecordTempIdentifier { get; set; }
        #endregion
    }
}
