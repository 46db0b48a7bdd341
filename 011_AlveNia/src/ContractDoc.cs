using System;
using System.Linq;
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

        [XmlIgnore]
        public string FileType { get; set; }

        [XmlIgnore]
        public string DocText { get; set; }

        [XmlIgnore]
        public string FileDirectory { get; set; }

        /// <summary>
        /// Set for documents listed from an outside file system; not stored.
        /// </summary>
        [XmlIgnore]
        public string FileSize { get; set; }

        public ContractDoc() { }

        internal ContractDoc(CyleFen.ContractDoc efContractDoc, object contextOrConnectionString = null)
            : base(efContractDoc, contextOrConnectionString)
        {
            this.DocName = efContractDoc.DocName;
            this.DocDescription = efContractDoc.DocDescription;
            this.FileName = efContractDoc.FileName;
            this.ExternalID = efContractDoc.ExternalID;
            this.FileType = efContractDoc.FileType;
            this.DocText = efContractDoc.DocText;
            this.FileDirectory = efContractDoc.FileDirectory;
        }

        /// <summary>
        /// The name of the contract's document stored under the file name, or null.
        /// </summary>
        public static string GetDocNameByFileNameFileDiretory(long ContractID, string FileName, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = contextOrConnectionString is CyleFen.TopContractsV01Entities ? (CyleFen.TopContractsV01Entities)contextOrConnectionString : new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            return context.ContractDocs.Where(d => d.ContractID == ContractID && d.FileName == FileName).Select(d => d.DocName).FirstOrDefault();
        }

        protected override Exception UpdateEntityInherited(ref CyleFen.ContractDoc efContractDoc, long ParentID)
        {
            try
            {
                efContractDoc.DocName = this.DocName;
                efContractDoc.DocDescription = this.DocDescription;
                efContractDoc.FileName = this.FileName;
                efContractDoc.ExternalID = this.ExternalID;
                efContractDoc.FileType = this.FileType;
                efContractDoc.DocText = this.DocText;
                efContractDoc.FileDirectory = this.FileDirectory;
            }
            catch (Exception e)
            {
                return e;
            }
            return null;
        }
    }
}
