using System;
using System.Xml.Serialization;

namespace AlveNia
{
    /// <summary>
    /// A document attached to a contract. The file itself lives in the storage; the row keeps
    /// its name, description and file name.
    /// </summary>
    public class ContractDoc : ContractRelatedEntryOneToMany<CyleFen.ContractDoc>
    {
        [XmlElement(ElementName = "DocName")]
        public string DocName { get; set; }

        [XmlElement(ElementName = "DocDescription")]
        public string DocDescription { get; set; }

        [XmlIgnore]
        public string FileName { get; set; }

        [XmlIgnore]
        public string ExternalID { get; set; }

        [XmlIgnore]
        public string FileUrl { get; set; }

        public ContractDoc() { }

        internal ContractDoc(CyleFen.ContractDoc efContractDoc, object contextOrConnectionString = null)
            : base(efContractDoc, contextOrConnectionString)
        {
            this.DocName = efContractDoc.DocName;
            this.DocDescription = efContractDoc.DocDescription;
            this.FileName = efContractDoc.FileName;
            this.ExternalID = efContractDoc.ExternalID;
        }

        protected override Exception UpdateEntityInherited(ref CyleFen.ContractDoc efContractDoc, long ParentID)
        {
            try
            {
                efContractDoc.DocName = this.DocName;
                efContractDoc.DocDescription = this.DocDescription;
                efContractDoc.FileName = this.FileName;
                efContractDoc.ExternalID = this.ExternalID;
            }
            catch (Exception e)
            {
                return e;
            }
            return null;
        }
    }
}
