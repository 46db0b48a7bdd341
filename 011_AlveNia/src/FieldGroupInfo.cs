/*
 * Describes a field group for XML exchange: its localized texts, the fields it contains (each of
 * which may carry list items), and the contract types and roles it is mapped to. The VisibleToAll
 * flags sit beside the mapping lists. ID is written as an attribute and everything else as
 * elements or wrapped arrays.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveNia
{
    [Serializable]
    public class FieldGroupInfo
    {
        [XmlAttribute("ID")]
        public long ID { get; set; }

        [XmlElement("ExternalID")]
        public string ExternalID { get; set; }

        [XmlElement("DisplayOrder")]
        public int? DisplayOrder { get; set; }

        [XmlElement("Inactive")]
        public bool Inactive { get; set; }

        [XmlElement("SingleRecord")]
        public bool SingleRecord { get; set; }

        [XmlElement("DisplayIndependent")]
        public bool DisplayIndependent { get; set; }

        [XmlArray("FieldGroupTexts")]
        [XmlArrayItem("Text")]
        public List<Texts> FieldGroupTexts { get; set; }
                
        [XmlArray("MappedContractTypes")]
        [XmlArrayItem("ContractType")]
        public List<ContractTypeMapped> MappedContractTypes { get; set; }

        /// <summary>
        /// The XML element is named VisibleToAllTypes rather than after the property. Renaming the
        /// property leaves the XML unchanged, but changing this element name breaks existing
        /// documents.
        /// </summary>
        [XmlElement("VisibleToAllTypes")]
        public bool VisibleToAllContractTypes { get; set; }

        [XmlArray("MappedRoles")]
        [XmlArrayItem("Role")]
        public List<RoleMapped> MappedRoles { get; set; }

        [XmlElement("VisibleToAllRoles")]
        public bool VisibleToAllRoles { get; set; }

        [XmlArray("GroupFields")]
        [XmlArrayItem("Field")]
        public List<FieldInfo> Fields { get; set; }

        /// <summary>
        /// All four lists start empty, so a new group can be filled without null checks.
        /// </summary>
        public FieldGroupInfo()
        {
            FieldGroupTexts = new List<Texts>();
            Fields = new List<FieldInfo>();
            MappedContractTypes = new List<ContractTypeMapped>();
            MappedRoles = new List<RoleMapped>();
        }

    }
}
