/*
 * One choice in a field's list, serialized with ID as an attribute and with external ID, display
 * order, inactive flag and localized texts as elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using CyleFen;

namespace AlveNia
{
    [Serializable]
    public class ListItemInfo
    {
        [XmlAttribute("ID")]
        public long ID { get; set; }

        [XmlElement("ExternalID")]
        public string ExternalID { get; set; }

        [XmlElement("DisplayOrder")]
        public int? DisplayOrder { get; set; }

        [XmlElement("Inactive")]
        public bool Inactive { get; set; }

        [XmlArray("ListItemTexts")]
        [XmlArrayItem("Text")]
        public List<Texts> ListItemTexts { get; set; }

        /// <summary>
        /// The text list starts empty, so texts can be added at once.
        /// </summary>
        public ListItemInfo()
        {
            ListItemTexts = new List<Texts>();
        }

    }
}
