using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelneVio
{
    /// <summary>
    /// The definition of a catalogue that an outside system synchronises, exchanged as XML.
    /// </summary>
    public class CatalogueDefinition
    {
        public CatalogueItem Catalog { get; set; }
        public bool ForceUpdateWithNoCompare { get; set; }
        public bool RunAsTransaction { get; set; }
        public RecordKeyType RecordKeyType { get; set; }
        public RecordCompareType RecordCompareType { get; set; }
        /// <summary>
        /// The fields whose values find a record's contract when RecordKeyType is FieldsContainer.
        /// </summary>
        public List<long> RecordKeyFieldIDs { get; set; } = new List<long>();
    }

    /// <summary>
    /// The records an outside system sends to synchronise a catalogue, exchanged as XML.
    /// </summary>
    public class CatalogueSyncData
    {
        public List<Record> Records { get; set; }
    }

    /// <summary>
    /// The catalogue (its contract type) a definition is for.
    /// </summary>
    public class CatalogueItem
    {
        [XmlAttribute]
        public string id { get; set; }
        [XmlAttribute]
        public string name { get; set; }
    }

    /// <summary>
    /// One record of the outside system: its id there, when it changed, and its field values.
    /// </summary>
    public class Record
    {
        public string ExternalID { get; set; }
        public string UpdateDate { get; set; }
        public List<FieldItem> Fields { get; set; }
    }

    public class FieldItem
    {
        [XmlAttribute]
        public string id { get; set; }
        [XmlText]
        public string Value { get; set; }
    }
}
