/*
 * One localized pair of short and long descriptions, keyed by a culture written as the XML
 * attribute Culture.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using CyleFen;

namespace AlveNia
{
    [Serializable]
    public class Texts
    {
        [XmlAttribute("Culture")]
        public string CultureID { get; set; }

        [XmlElement("DescShort")]
        public string DescShort { get; set; }

        [XmlElement("DescLong")]
        public string DescLong { get; set; }
    }
}
