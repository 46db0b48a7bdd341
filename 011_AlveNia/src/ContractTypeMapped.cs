/*
 * Serializable reference to one contract type, with ID and ExternalID both written as child XML
 * elements.
 */
using System;
using System.Xml.Serialization;

namespace AlveNia
{
    [Serializable]
    public class ContractTypeMapped
    {
        [XmlElement("ID")]
        public long ID { get; set; }

        [XmlElement("ExternalID")]
        public string ExternalID { get; set; }
    }
}
