/*
 * Defines the message-type table and the container for repeating field groups. MsgTypes wraps each
 * DTO in a MsgType on load, and GetDtoList maps the records back. The Prepare methods build
 * standalone MsgType instances for new or test records. MultipleRecordsGroup splits a group's
 * contract fields by RecordCounter into RecordPlural entries keyed by that counter. It keeps an
 * empty template built from the highest counter's fields and clones that template to append
 * records under the next free counter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using BelneVio;
using AlveNia;
using YAXLib;

namespace DralaLix
{
    #region MsgTypes
    [Serializable]
    [XmlRoot("MsgTypes")]
    public class MsgTypes : SystemTableBase
    {
        /// <summary>
        /// A null records argument gives an empty table; each MsgTypeDto becomes one MsgType
        /// through its copy constructor.
        /// </summary>
        public MsgTypes(string CultureIdentifier, List<MsgTypeDto> records = null) : base(CultureIdentifier)
        {
            Records = new List<MsgType>();
            if (records != null)
            {
                foreach (MsgTypeDto rec in records)
                {
                    Records.Add(new MsgType(rec));
                }
            }
        }
        public List<MsgType> Records;
        public MsgTypes()
        {
            Records = new List<MsgType>();
        }
        public List<MsgTypeDto> GetDtoList()
        {
            List<MsgTypeDto> ReturnList = new List<MsgTypeDto>();
            foreach (var op in Records)
            {
                // Each DTO gets one EntryTexts entry built from the record's long and short
                // descriptions, followed by a one-to-one copy of every message setting.
                var record = new MsgTypeDto()
                {
                    Deleted = op.Deleted,
                    DisplayOrder = op.DisplayOrder,
                    ExternalID = op.ExternalID,
                    ID = op.ID,
                    Inactive = op.Inactive,
                    Locked = op.Locked,
                    New = op.New,
                    EntryTexts = new List<SysTableEntryText> { new SysTableEntryText { DescLong = op.LongDescription, DescShort = op.ShortDescription } },
                    ContractTypesVisibility = op.ContractTypesVisibility,
                    IncludeSysCodeSubject = op.IncludeSysCodeSubject,
                    IncludeSysCodeBody = op.IncludeSysCodeBody,
                    IncludeID1Subject = op.IncludeID1Subject,
                    IncludeID1Body = op.IncludeID1Body,
                    IncludeID2Subject = op.IncludeID2Subject,
                    IncludeID2Body = op.IncludeID2Body,
                    IncludeNameSubject = op.IncludeNameSubject,
                    IncludeNameBody = op.IncludeNameBody,
                    LinkInSubject = op.LinkInSubject,
                    LinkInBody = op.LinkInBody,
                    MsgSubjectPrefix = op.MsgSubjectPrefix,
                    MsgBodyPrefix = op.MsgBodyPrefix,
                };
                ReturnList.Add(record);
            }
            return ReturnList;
        }
    }

    public class MsgType : SystemTableRecord
    {
        #region Public Properties
        /// <summary>
        /// Only ContractTypesVisibility is non-nullable. The flags below stay null until set, while
        /// PrepareMsgType and PrepareMsgTypeForTest fill every one with true or false.
        /// </summary>
        public byte ContractTypesVisibility { get; set; }
        public bool? IncludeSysCodeSubject { get; set; }
        public bool? IncludeSysCodeBody { get; set; }
        public bool? IncludeID1Subject { get; set; }
        public bool? IncludeID1Body { get; set; }
        public bool? IncludeID2Subject { get; set; }
        public bool? IncludeID2Body { get; set; }
        public bool? IncludeNameSubject { get; set; }
        public bool? IncludeNameBody { get; set; }
        public bool? LinkInSubject { get; set; }
        public bool? LinkInBody { get; set; }
        public string MsgSubjectPrefix { get; set; }
        public string MsgBodyPrefix { get; set; }
        #endregion

        #region Constructors
        public MsgType()
        {
        }

        /// <summary>
        /// base(BaseDtoRecord) runs first, and this body then copies the message settings one by
        /// one.
        /// </summary>
        public MsgType(MsgTypeDto BaseDtoRecord) : base(BaseDtoRecord)
        {
            ContractTypesVisibility = BaseDtoRecord.ContractTypesVisibility;
            IncludeSysCodeSubject = BaseDtoRecord.IncludeSysCodeSubject;
            IncludeSysCodeBody = BaseDtoRecord.IncludeSysCodeBody;
            IncludeID1Subject = BaseDtoRecord.IncludeID1Subject;
            IncludeID1Body = BaseDtoRecord.IncludeID1Body;
            IncludeID2Subject = BaseDtoRecord.IncludeID2Subject;
            IncludeID2Body = BaseDtoRecord.IncludeID2Body;
            IncludeNameSubject = BaseDtoRecord.IncludeNameSubject;
            IncludeNameBody = BaseDtoRecord.IncludeNameBody;
            LinkInSubject = BaseDtoRecord.LinkInSubject;
            LinkInBody = BaseDtoRecord.LinkInBody;
            MsgSubjectPrefix = BaseDtoRecord.MsgSubjectPrefix;
            MsgBodyPrefix = BaseDtoRecord.MsgBodyPrefix;
        }
        #endregion
        /// <summary>
        /// Builds a new, independent MsgType from explicit values without reading or changing the
        /// instance it is called on; Inactive and Locked default to false.
        /// </summary>
        public MsgType PrepareMsgType(
            byte ContractTypesVisibility,
            bool IncludeSysCodeSubject,
            bool IncludeSysCodeBody,
            bool IncludeID1Subject,
            bool IncludeID1Body,
            bool IncludeID2Subject,
            bool IncludeID2Body,
            bool IncludeNameSubject,
            bool IncludeNameBody,
            bool LinkInSubject,
            bool LinkInBody,
            string MsgSubjectPrefix,
            string MsgBodyPrefix,
            string ShortDesc, 
            string LongDesc, 
            bool Deleted, 
            bool New, 
            int DisplayOrder, 
            string ExternalID,
            bool Inactive = false,
            bool Locked = false)
        {
            return new MsgType()
            {
                Deleted = Deleted,
                New = New,
                DisplayOrder = DisplayOrder,
                ExternalID = ExternalID,
                Inactive = Inactive,
                Locked = Locked,
                LongDescription = LongDesc,
                ShortDescription = ShortDesc,
                ContractTypesVisibility = ContractTypesVisibility,
                IncludeSysCodeSubject = IncludeSysCodeSubject,
                IncludeSysCodeBody = IncludeSysCodeBody,
                IncludeID1Subject = IncludeID1Subject,
                IncludeID1Body = IncludeID1Body,
                IncludeID2Subject = IncludeID2Subject,
                IncludeID2Body = IncludeID2Body,
                IncludeNameSubject = IncludeNameSubject,
                IncludeNameBody = IncludeNameBody,
                LinkInSubject = LinkInSubject,
                LinkInBody = LinkInBody,
                MsgSubjectPrefix = MsgSubjectPrefix,
                MsgBodyPrefix = MsgBodyPrefix,
            };
        }
        /// <summary>
        /// Fills a MsgType with generated identity values so test records can be told apart. New is
        /// true and Deleted false, and only the message settings plus the Locked and Inactive flags
        /// come from the caller.
        /// </summary>
        public MsgType PrepareMsgTypeForTest(
            byte ContractTypesVisibility,
            bool IncludeSysCodeSubject,
            bool IncludeSysCodeBody,
            bool IncludeID1Subject,
            bool IncludeID1Body,
            bool IncludeID2Subject,
            bool IncludeID2Body,
            bool IncludeNameSubject,
            bool IncludeNameBody,
            bool LinkInSubject,
            bool LinkInBody,
            string MsgSubjectPrefix,
            string MsgBodyPrefix,
            bool Locked = false, bool Inactive = false)
        {
            string MyIdentifier = Tests.GetCallerIdentity();
            var rec = new MsgType();
            // The same millisecond timestamp goes into both descriptions, tying them to this one
            // call.
            var DteStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            var rnd = new Random();
            rec.Deleted = false;
            rec.New = true;
            // Random.Next excludes its upper bound, so DisplayOrder falls in 1 to 999.
            rec.DisplayOrder = rnd.Next(1, 1000);
            // A fresh Guid makes ExternalID distinct across calls.
            rec.ExternalID = "External ID " + Guid.NewGuid();
            rec.Inactive = Inactive;
            rec.Locked = Locked;
            rec.LongDescription = "Long Description " + DteStamp;
            rec.ShortDescription = "MeesageType from " + MyIdentifier + " created at " + DteStamp;
            rec.ContractTypesVisibility = ContractTypesVisibility;
            rec.IncludeSysCodeSubject = IncludeSysCodeSubject;
            rec.IncludeSysCodeBody = IncludeSysCodeBody;
            rec.IncludeID1Subject = IncludeID1Subject;
            rec.IncludeID1Body = IncludeID1Body;
            rec.IncludeID2Subject = IncludeID2Subject;
            rec.IncludeID2Body = IncludeID2Body;
            rec.IncludeNameSubject = IncludeNameSubject;
            rec.IncludeNameBody = IncludeNameBody;
            rec.LinkInSubject = LinkInSubject;
            rec.LinkInBody = LinkInBody;
            rec.MsgSubjectPrefix = MsgSubjectPrefix;
            rec.MsgBodyPrefix = MsgBodyPrefix;
            return rec;
        }

    }
    #endregion


    /// <summary>
    /// Holds every record of one repeating field group, keyed by RecordCounter, together with an
    /// empty template used for new records.
    /// </summary>
    [Serializable]
    public class MultipleRecordsGroup
    {
        /// <summary>
        /// YAXLib writes each pair as a Record element, with the counter as an attribute and the
        /// RecordPlural as content, and puts no wrapping element around the collection.
        /// </summary>
        [YAXCollection(YAXCollectionSerializationTypes.RecursiveWithNoContainingElement)]
        [YAXDictionary(EachPairName = "Record", KeyName = "counter", ValueName = "Fields", SerializeKeyAs = YAXNodeTypes.Attribute, SerializeValueAs = YAXNodeTypes.Content)]
        public ReadOnlyDictionary<long, RecordPlural> Records { get { return _recordsReadOnly; } }
        [YAXDontSerialize] [XmlIgnore] public RecordSingular EmptyRecord { get; private set; }
        /// <summary>
        /// Looks a record up by its counter. A missing counter, or a group with no dictionary,
        /// throws IndexOutOfRangeException rather than KeyNotFoundException.
        /// </summary>
        public RecordPlural this[long recordCounter]
        {
            get
            {
                if (_recordsReadOnly != null && _recordsReadOnly.Any(rec => rec.Key == recordCounter))
                    return _recordsReadOnly.First(rec => rec.Key == recordCounter).Value;
                else
                    throw new IndexOutOfRangeException();
            }
        }

        #region ***** Private properties *****
        private ReadOnlyDictionary<long, RecordPlural> _recordsReadOnly { get; set; }
        /// <summary>
        /// _records is the mutable store, and _recordsReadOnly wraps it as the view that Records
        /// and the indexer expose.
        /// </summary>
        private Dictionary<long, RecordPlural> _records { get; set; }
        private long fieldGroupID { get; set; }
        #endregion


        public MultipleRecordsGroup(List<AlveNia.ContractField> contractFields, long GroupID, List<ContractDoc> ContractDocsPointer, List<ContractActivity> ContractEventsPointer)
        {
            List<AlveNia.ContractField> contractFieldsRecordRelated;

            _records = new Dictionary<long, RecordPlural>();
            fieldGroupID = GroupID;
            // contractFields must hold at least one field, since Max on an empty sequence throws
            // InvalidOperationException.
            var highestRecordIdentifier = contractFields.Max(fld => fld.RecordCounter);
            // If every field carries the counter -999999, no RecordPlural is built and the group
            // starts empty. Otherwise each distinct counter, that value included, gets one record.
            if (contractFields.Any(f => f.RecordCounter != -999999L))
            {
                // Counters are visited in ascending order, one pass per distinct value. For
                // example, counters 2, 1, 2, 1 give records 1 and 2, each built from its own two
                // fields.
                foreach (var recordIdentifier in contractFields.OrderBy(x => x.RecordCounter).Select(y => y.RecordCounter).Distinct())
                {
                    contractFieldsRecordRelated = contractFields.Where(fld => fld.RecordCounter == recordIdentifier).ToList();
                    var rec = new RecordPlural(contractFieldsRecordRelated, GroupID, recordIdentifier, ContractDocsPointer, ContractEventsPointer);
                    _records.Add(recordIdentifier, rec);
                }
            }
            // The template comes from the fields of the highest counter, so with counters 1 and 2
            // it is built from record 2's fields. When all counters are -999999, it uses every
            // field.
            EmptyRecord = new RecordSingular().CreateEmptyRecord(contractFields.Where(fld => fld.RecordCounter == highestRecordIdentifier).ToList(), GroupID, ContractDocsPointer, ContractEventsPointer);
            _recordsReadOnly = new ReadOnlyDictionary<long, RecordPlural>(_records);
        }

        public RecordPlural CreateNewRecord()
        {
            // The new counter is one above the current highest key, or 1 when there are none; keys
            // 1, 2 and 5 give 6.
            long NewRecordIdentifier = Records.Any() ? Records.Max(rec => rec.Key) + 1 : 1;
            // The record is built from a clone of EmptyRecord, not from EmptyRecord itself.
            var NewEmptyRecord = (RecordSingular)EmptyRecord.Clone();
            var p = new RecordPlural(NewEmptyRecord, NewRecordIdentifier);
            // The copy constructor sets New to false, so it is switched on here after
            // construction.
            p.New = true;
            _records.Add(NewRecordIdentifier, p);
            // The read-only view is rebuilt after the add, and the caller gets the same instance
            // that is now stored under the new key.
            _recordsReadOnly = new ReadOnlyDictionary<long, RecordPlural>(_records);
            return p;
        }
    }
}
