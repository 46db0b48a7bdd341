using System;
using System.Collections.Generic;

namespace DralaLix
{
    /// <summary>
    /// Structure that represents the ContractDoc system table records.
    /// </summary>
    [Serializable()]
    public class ContractDoc : ContractTableBase
    {
        public string DocName { get; set; }
        public string DocDescription { get; set; }
        public string FileName { get; set; }
        public string FileUrl { get; set; }

        public ContractDoc():base() { }

        /// <summary>
        /// ID is narrowed from EntryId with an unchecked cast, so entry IDs above int.MaxValue wrap
        /// around.
        /// </summary>
        internal ContractDoc(AlveNia.ContractDoc contractDoc)
        {
            DocName = contractDoc.DocName;
            DocDescription = contractDoc.DocDescription;
            FileName = contractDoc.FileName;
            ExternalID = contractDoc.ExternalID;
            FileUrl = contractDoc.FileUrl;
            ID = (int)contractDoc.EntryId;
            Deleted = contractDoc.Deleted;
            New = contractDoc.New;
        }

        /// <summary>
        /// Instance method that does not use its own instance. A null list throws when the loop
        /// starts.
        /// </summary>
        public List<ContractDoc> CreateContractDocList(List<AlveNia.ContractDoc> records)
        {
            List<ContractDoc> contractDocs = new List<ContractDoc>();
            foreach (var record in records)
            {
                contractDocs.Add(new ContractDoc(record));
            }
            return contractDocs;
        }

        /// <summary>
        /// This method will transform Models.ContractDoc object to AlveNia.ContractDoc object
        /// </summary>
        /// <param name="records">List of Models.ContractDoc objects which will be transformed</param>
        /// <returns>List of AlveNia.ContractDoc objects</returns>
        public static List<AlveNia.ContractDoc> GetDtoList(List<ContractDoc> records)
        {
            List<AlveNia.ContractDoc> result = new List<AlveNia.ContractDoc>();
            if (records != null)
            {
                foreach (var item in records)
                {
                    var doc = new AlveNia.ContractDoc();
                    doc.Deleted = item.Deleted;
                    doc.ExternalID = item.ExternalID;
                    doc.New = item.New;

                    doc.DocName = item.DocName;
                    doc.DocDescription = item.DocDescription;
                    doc.FileName = item.FileName;
                    doc.FileUrl = item.FileUrl;
                    if (item.ID != null)
                    {
                        doc.EntryId = item.ID.Value;
                    }

                    result.Add(doc);
                }

            }
            return result;
        }

        /// <summary>
        /// This will create new Models.ContractDoc object based on input parameters
        /// </summary>
        /// <param name="Deleted">True if contract doc is deleted</param>
        /// <param name="New">True if contract doc is new</param>
        /// <param name="ExternalID">External ID</param>
        /// <param name="DocName">Document name</param>
        /// <param name="DocDescription">Description of document</param>
        /// <param name="FileName">Name of file which is stored in Attach_System.ContractDocRecord.Attach table</param>
        /// <param name="FileUrl">Can be empty field</param>
        /// <returns>Models.ContractDoc object</returns>
        public ContractDoc PrepareContractDoc(bool Deleted, bool New,
            string ExternalID, string DocName, string DocDescription, string FileName, string FileUrl)
        {
            return new ContractDoc
            {
                Deleted = Deleted,
                New = New,
                ExternalID = ExternalID,
                DocName = DocName,
                DocDescription = DocDescription,
                FileName = FileName,
                FileUrl = FileUrl
            };
        }

        /// <summary>
        /// This method will create mock object of Models.ContractDoc type
        /// </summary>
        /// <param name="FileName">Name of file which is stored in Attach_System.ContractDocRecord.Attach table</param>
        /// <returns>Models.ContractDoc object</returns>
        public ContractDoc PrepareContractDocForTest(string FileName)
        {
            ContractDoc cd = new ContractDoc();
            // The timestamp, down to milliseconds, keeps names distinct between calls; the GUID
            // makes each external ID unique.
            String DateTimeStr = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

            cd.Deleted = false;
            cd.New = true;
            cd.ExternalID = "External ID " + Guid.NewGuid().ToString();

            cd.DocName = "DocName" + DateTimeStr;
            cd.DocDescription = "DocDescription" + DateTimeStr;
            cd.FileName = FileName;
            return cd;
        }
    }

}
