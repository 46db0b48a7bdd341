/*
 * Holds one external file's details as GetFileInfos fills them from the Quarera listing, with one
 * object for a listed file. Only code in this assembly can set UrlToFile.
 */
using System;

namespace TopContractsStorage
{
    public class ExternalFileInfo
    {
        public string DocName { get; set; }
        public string DocFolderName { get; set; }
        public string DocDescription { get; set; }
        public string FileName { get; set; }
        public string FileDirectory { get; set; }
        public string ExternalID { get; set; }
        public string UrlToFile { get; internal set; }
        public string FileSize { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string UpdateUserName { get; set; }
        /// <summary>
        /// GetFileInfos numbers files 1, 2, 3 in listing order within one response.
        /// </summary>
        public long? UniqueID { get; set; }
    }
}
