/*
 * Serializable role mapping for a field group: the role's ID and external ID, plus whether that
 * role may view or edit.
 */
using System;
using System.Xml.Serialization;

namespace AlveNia
{
    [Serializable]
    public class RoleMapped
    {
        [XmlElement("ID")]
        public long ID { get; set; }

        [XmlElement("ExternalID")]
        public string ExternalID { get; set; }

        [XmlElement("CanView")]
        public bool CanView { get; set; }

        [XmlElement("CanEdit")]
        public bool CanEdit { get; set; }
    }
}
