/*
 * Serializable error detail carried in service faults, written by the XmlSerializer as a root
 * element with Code, Description, Location and Advice as XML attributes.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using AlveNia;
using CyleFen;
using BelneVio.Instrumentation;

namespace ObreVia
{
    [Serializable]
    [XmlRoot("errorMessagesByLanguages")]
    public class Error
    {
        [XmlAttribute("ErrorCode")]
        public int Code { get; set; }

        [XmlAttribute("Description")]
        public string Description { get; set; }

        [XmlAttribute("Location")]
        public string Location { get; set; }

        [XmlAttribute("Advice")]
        public string Advice { get; set; }

        /// <summary>
        /// The parameterless constructor is needed for XmlSerializer to rebuild the object.
        /// </summary>
        public Error() { }

        public Error(int Code, string Description, string Location = null, string Advice = null)
        {
            this.Code = Code;
            this.Description = Description;
        }
        public Error(ErrorCodes Code, string Description = null, string Location = null, string Advice = null)
        {
            this.Code = (int)Code;
            // With no description given, the text comes from Utils.ErrorNameFromEnum for the code.
            if (Description == null)
                this.Description = Utils.ErrorNameFromEnum(Code);
            else
                this.Description = Description;
        }
    }
}
