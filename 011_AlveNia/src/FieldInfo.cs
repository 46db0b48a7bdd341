/*
 * Describes one field for XML exchange. ID and FieldType are written as attributes; texts,
 * formula, linked catalog, display format and list items are written as elements.
 */
using System;
using System.Collections.Generic;
using CyleFen;
using System.Xml.Serialization;

namespace AlveNia
{
    [Serializable]
    public class FieldInfo
    {
        [XmlAttribute("ID")]
        public long ID { get; set; }

        [XmlElement("ExternalID")]
        public string ExternalID { get; set; }

        [XmlElement("DisplayOrder")]
        public int? DisplayOrder { get; set; }

        [XmlElement("Inactive")]
        public bool Inactive { get; set; }

        [XmlArray("FieldTexts")]
        [XmlArrayItem("Text")]
        public List<Texts> FieldTexts { get; set; }

        [XmlAttribute("FieldType")]
        public byte FieldType { get; set; }

        [XmlElement("Formula")]
        public string Formula { get; set; }

        [XmlElement("LinkedCatalogID")]
        public string LinkedCatalogID { get; set; }

        [XmlElement("DisplayFormat")]
        public string DisplayFormat { get; set; }
        
        [XmlArray("FieldListItems")]
        [XmlArrayItem("ListItem")]
        public List<ListItemInfo> FieldListItems { get; set; }

        /// <summary>
        /// Only FieldTexts is created here. FieldListItems stays null until it is assigned, unlike
        /// the lists in FieldGroupInfo.
        /// </summary>
        public FieldInfo()
        {
            FieldTexts = new List<Texts>();
        }

    }

}
