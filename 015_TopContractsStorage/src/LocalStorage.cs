using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Search.Interop;
using BelneVio;
using BelneVio.Configuration;
using BelneVio.Configuration.Sections;
using BelneVio.Diagnostics;
using System.Data.OleDb;


namespace TopContractsStorage
{
    /// <summary>
    /// IStorage backed by a folder tree with one folder per contract id under Config.RootFolder,
    /// published under Config.RootUrl.
    /// </summary>
    public class LocalStorage : IStorage
    {
        #region common-functions



        /// <summary>
        /// Save the file data into the given directory
        /// </summary>
        /// <param name="basePath">Save destination path</param>
        /// <param name="fileName">Destination file name</param>
        /// <param name="fileData">Full file-data as array-of-bytes</param>
        public void SaveFile(string basePath, string fileName, byte[] fileData)
        {

            // Creates the folder if needed and overwrites any file of the same name
            // (FileMode.Create). Errors, including null fileData, are logged and rethrown.
            Logger.WriteGeneralInformation("TopContractsStorage - LocalStorage - SaveFile",
                "Start saving file {0} into directory {1}", fileName, basePath);

            try
            {
                EnsureBucket(basePath);

                // construct the path where the file is gonna be saved
                var filePath = Path.Combine(basePath, fileName);
                Logger.WriteGeneralVerbose("TopContractsStorage - LocalStorage - SaveFile",
                    "Saving files with the following parameters: filePath=[{0}], file URL=[{1}]",
                    filePath, string.Format("{0}{1}", Config.RootUrl, Path.GetFileName(filePath)));

                using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(fileData, 0, fileData.Length);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteExceptionCritical("TopContractsStorage - LocalStorage - SaveFile", ex,
                    "Saving file failed with the following parameters: file name=[{0}] + path=[{1}]",
                    fileName, basePath);
                throw;
            }
        }

        




        /// <summary>
        /// Move a file from one directory to another
        /// </summary>
        /// <param name="fromBucket">path from where should we copy</param>
        /// <param name="fromFile">file to copy</param>
        /// <param name="toBucket">path to copy to</param>
        /// <param name="toFile">file name to copy to</param>
        public void CopyFile(string fromBucket, string fromFile, string toBucket, string toFile)
        {
            // Despite its name this moves the file, so the source is gone afterwards. A null
            // fromFile is only logged.
            if (fromFile == null)
            {
                Logger.WriteGeneralWarning("TopContractsStorage - LocalStorage - CopyFile", 
                    "An attempt was made to add file with no 'From' path");

                return;
            }

            // This runs before the try, so a null fromBucket, toBucket or toFile throws from
            // Path.Combine to the caller.
            Logger.WriteGeneralVerbose("TopContractsStorage - LocalStorage - CopyFile",
                "Moving file {0} to file {1}",
                Path.Combine(fromBucket, fromFile), Path.Combine(toBucket, toFile));

            try
            {
                var filePath = Path.Combine(fromBucket, fromFile);
                var copyToFile = Path.Combine(toBucket, toFile);

                // File.Move does not create missing folders, so the target folder is ensured
                // first.
                EnsureBucket(toBucket);
                // Throws IOException if the target already exists. The exception is caught and
                // logged, and the source stays in place.
                File.Move(filePath, copyToFile);

                
            }
            catch (Exception ex)
            {
                Logger.WriteExceptionCritical("TopContractsStorage - LocalStorage - CopyFile", ex,
                    "Copying file failed with the following parameters: [{0}] [{1}] [{2}] [{3}]",
                    fromBucket, fromFile, toBucket, toFile);
            }
        }

        #endregion common-functions


        #region Properties

        /// <summary>
        /// Root path on local-storage for requested contract
        /// </summary>
        /// <param name="contractId">Contract-Identification string</param>
        /// <returns>Path to contract's base-storage-directory (i.e. r:\Storage\1234567\)</returns>
        public string BuildRootPath(long contractId)
        {
            // Drops one trailing separator, so "r:\Storage" and "r:\Storage\" both give
            // "r:\Storage\1234567". An empty RootFolder makes Last() throw.
            string rootDir = Config.RootFolder;
            if (rootDir.Last() == Path.DirectorySeparatorChar)
            {
                rootDir = rootDir.Remove(rootDir.Length - 1, 1);
            }
            return Path.Combine(rootDir, contractId.ToString());
        }


        /// <summary>
        /// Buil URL to root-path on local-storage for requested contract
        /// </summary>
        /// <param name="contractId">Contract-Identification string</param>
        /// <returns>URL to contract's base-storage-directory (i.e. "http://ServerName/Storage/1234567/")</returns>
        public string BuildRootUrl(long contractId)
        {
            // Drops one trailing '/', so a root URL with or without it gives a single '/' before
            // the id.
            string rootDir = Config.RootUrl;
            if (rootDir.Last() == '/')
            {
                rootDir = rootDir.Remove(rootDir.Length - 1, 1);
            }
            return $@"{rootDir}/{contractId}";
        }


        /// <summary>
        /// Build the output-folder for the gallery
        /// </summary>
        /// <param name="contractId">Current contract-id</param>
        /// <param name="galleryId">Unique gallery identifyer (i.e. date or sequence number)</param>
        /// <returns>local disk path to the gallery's root path</returns>
        public string BuildGalleryRootPath(long contractId, long galleryId)
        {
            string rootDir = Config.RootFolder;
            if (rootDir.Last() == Path.DirectorySeparatorChar)
            {
                rootDir = rootDir.Remove(rootDir.Length - 1, 1);
            }
            return Path.Combine(rootDir, contractId.ToString(), "Galleries", galleryId.ToString());

        }


        /// <summary>
        /// Build the output-folder for the gallery
        /// </summary>
        /// <param name="contractId">Current contract-id</param>
        /// <param name="galleryId">Unique gallery identifyer (i.e. date or sequence number)</param>
        /// <returns>URL to the gallery's root path</returns>
        public string BuildGalleryRootUrl(long contractId, long galleryId)
        {
            return $@"{Config.RootUrl}/{contractId}/Galleries/{galleryId}";
        }


        /// <summary>
        /// Path.Combine returns TempDir alone if TempDir is a rooted path.
        /// </summary>
        public string TempFilePath { get { return Path.Combine(Config.RootFolder, Config.TempDir); } }

        /// <summary>
        /// Get URL to temporary directory with contract file data
        /// </summary>
        public string TempFileUrl
        {
            get
            {
                string rootDir = Config.RootUrl;
                if (rootDir.Last() == '/')
                {
                    rootDir = rootDir.Remove(rootDir.Length - 1, 1);
                }
                return $@"{rootDir}/{Config.TempDir}";
            }
        }

        /// <summary>
        /// Get path to temporary directory with contract image data
        /// </summary>
        public string TempGalleryFilePath { get { return Path.Combine(Config.RootFolder, Config.TempGalleryDir); } }

        /// <summary>
        /// Get URL to temporary directory with contract image data
        /// </summary>
        public string TempGalleryFileUrl
        {
            get
            {
                string rootDir = Config.RootUrl;
                if (rootDir.Last() == '/')
                {
                    rootDir = rootDir.Remove(rootDir.Length - 1, 1);
                }
                return $@"{rootDir}/{Config.TempGalleryDir}";
            }
        }

        /// <summary>
        /// Get path for all files related to document creation
        /// </summary>
        /// <returns>A path for all files related to document creation</returns>
        public string DocTemplatesPath
        {
            get
            {
                // Templates live in a fixed "DocTemplates" folder directly under RootFolder.
                return Path.Combine(Config.RootFolder, "DocTemplates");
            }
        }

        /// <summary>
        /// Get URL for all docTemplates paths (see DocTemplatePath property) related to document creation
        /// </summary>
        /// <returns>A URL for all  docTemplates paths (see DocTemplatePath property)  related to document creation</returns>
        public string DocTemplatesUrl
        {
            get
            {
                string rootDir = Config.RootUrl;
                if (rootDir.Last() == '/')
                {
                    rootDir = rootDir.Remove(rootDir.Length - 1, 1);
                }
                return $@"{rootDir}/{Config.RootFolder}/DocTemplates";
            }
        }


        #endregion Properties


        #region Tools

        /// <summary>
        /// Ensure that a bucket is present (a folder for the file)
        /// </summary>
        /// <param name="bucketPath">the path of the "folder"</param>
        private void EnsureBucket(string bucketPath)
        {
            // Create also makes any missing parent folders; an existing folder is left as it is.
            var di = new DirectoryInfo(bucketPath);
            if (!di.Exists)
            {
                Logger.WriteGeneralVerbose("TopContractsStorage - LocalStorage - EnsureBucket", 
                    "Path {0} not found, creating path...", bucketPath);
                di.Create();
            }
        }



        private StorageConfig Config => ConfigurationProvider.Default.Storage;



        /// <summary>
        /// Adds a separator only when basePath lacks one: "a" and "f" give "a\f", and "a\" and "f"
        /// also give "a\f".
        /// </summary>
        private string BuildFilePath(string basePath, string fileName)
        {
            return string.Format("{0}{1}{2}", basePath, (basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? string.Empty : Path.DirectorySeparatorChar.ToString()), fileName);
        }

        #endregion Tools











        #region SearchInsideFiles

        

        /// <summary>
        /// search files for the search word and returns the files with the word inside them
        /// </summary>
        /// <param name="searchPhrase">the word to search</param>
        /// <param name="contentLocale">local of search</param>
        /// <returns>list of file path's that contains the search word</returns>
        public List<FileSearchResult> SearchInsideFiles(string searchPhrase, uint contentLocale)
        {
            // Queries the Windows Search "SystemIndex" catalog for the phrase. It keeps rows whose
            // path contains RootFolder and whose parent folder name parses as an integer.
            var word = " ";
            var directoryPath = Config.RootFolder;

            Logger.WriteGeneralVerbose("LocalStorage - SearchInsideFiles",
                "Searching inside files. searchPhrase=[{0}], contentLocale = [{1}], directoryName = [{2}]",
                searchPhrase, contentLocale, directoryPath);

            if (directoryPath == null || directoryPath.Length <= 0)
            {
                throw new ExceptionDataSearchDirectoryNotExist();
            }

            // The phrase is wrapped in double quotes so the query helper treats it as one phrase.
            word = word + " \"" + searchPhrase + "\" ";

            // Creates the Windows Search manager (its COM class); the Windows Search service must
            // be available on this machine.
            CSearchManager csm = new CSearchManager();
            CSearchCatalogManager catalog = csm.GetCatalog("SystemIndex");
            CSearchQueryHelper helper = catalog.GetQueryHelper();
            // Column order fixes the reader indexes: 0 is the path and 1 is the summary.
            helper.QuerySelectColumns = "System.ItemPathDisplay, System.Search.AutoSummary";
            // contentLocale is passed to the helper as the query's locale identifier.
            helper.QueryContentLocale = contentLocale;
            String sql = helper.GenerateSQLFromUserQuery(word);

            OleDbConnection conn = new OleDbConnection(helper.ConnectionString);
            conn.Open();

            OleDbCommand command = new OleDbCommand(sql, conn);
            OleDbDataReader reader = command.ExecuteReader();
            List<FileSearchResult> fileNameSearchList = new List<FileSearchResult>();

            if (word.Length > 0)
            {
                fileNameSearchList = new List<FileSearchResult>();
            }

            int fileCount = 0;
            try
            {
                while (reader.Read())
                {
                    string itemName = reader.GetString(0);
                    // A row without a summary (DBNull) gets a null summary.
                    string summary = reader.IsDBNull(1) ? null : reader.GetString(1);

                    // A case-insensitive substring match anywhere in the path, so root
                    // "r:\Storage" also matches "r:\Storage2\…".
                    if (itemName.ToLower().Contains(directoryPath.ToLower()))
                    {
                        fileCount++;

                        FileInfo pathInfo = new FileInfo(itemName);

                        // A path with an extension is kept even if the file no longer exists on
                        // disk.
                        if (pathInfo.Exists || !string.IsNullOrEmpty(pathInfo.Extension))
                        {
                            int contractID = 0;

                            // Parsed as Int32, so folder names above 2147483647 are skipped even
                            // though ContractID is long.
                            if (Int32.TryParse(pathInfo.Directory.Name, out contractID))
                            {
                                FileSearchResult item = new FileSearchResult();
                                item.ContractID = contractID;
                                item.FileName = pathInfo.Name;
                                item.FilePath = itemName;
                                item.SearchSummary = summary;

                                fileNameSearchList.Add(item);
                            }
                        }
                    }
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                Logger.WriteGeneralWarning("LocalStorage - SearchInsideFiles", ex,
                                "Failed getting search results for searching inside files");

                // Rethrows only exceptions that have an inner exception, and turns an inner E_FAIL
                // into ExceptionUnknownSearch. Anything else is logged, and the results gathered
                // so far are returned.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException.Message.Contains("E_FAIL 0x80004005"))
                    {
                        throw new ExceptionUnknownSearch("Failed getting search results", ex);
                    }
                    else
                    {
                        throw ex;
                    }
                }

            }
            conn.Close();

            Logger.WriteGeneralVerbose("LocalStorage - SearchInsideFiles",
               "Found {0} matching files. returning.", fileNameSearchList == null ? 0 : fileNameSearchList.Count);

            return fileNameSearchList;

        }

        #endregion SearchInsideFiles



        #region Misel Number 2
         



        /// <summary>
        /// Same formatting as QuareraStorage.GetFileSize: 1536 gives "1.5KB" and 0 gives an empty
        /// string.
        /// </summary>
        public string GetFileSize(long FileLength)
        {
            string[] sizes = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };
            string len = "";
            if (FileLength != 0)
            {
                long logval = Math.Abs(FileLength);
                var order = Convert.ToInt32(Math.Floor(Math.Log(logval, 1024)));
                var num = Math.Round(logval / Math.Pow(1024, order), 1);
                len = (Math.Sign(FileLength) * num) + sizes[order];
            }

            return len;
        }

        /// <summary>
        /// Copies only the top-level files of the base contract folder, not subfolders such as
        /// Galleries. Same-named target files are overwritten. The target folder is created even
        /// when the base folder is missing, in which case nothing is copied and no error is raised.
        /// </summary>
        public void CopyBaseContractDocumentToNewContract(long BaseContractID, long TargetContractID)
        {
            string BaseFileName, TargetFileName;
            string BaseGeneralPath = BuildRootPath(BaseContractID);
            string TargetGeneralPath = BuildRootPath(TargetContractID);

            DirectoryInfo TargetDi = new DirectoryInfo(BuildRootPath(TargetContractID));
            if (!TargetDi.Exists)
            {
                //Directory does not exist 
                TargetDi.Create();
            }


            DirectoryInfo BaseDi = new DirectoryInfo(BuildRootPath(BaseContractID));
            if (BaseDi.Exists)
            {
                string[] Files = Directory.GetFiles(BaseGeneralPath);

                foreach (string element in Files)
                {
                    BaseFileName = Path.GetFileName(element);
                    TargetFileName = Path.Combine(TargetGeneralPath, BaseFileName);
                    System.IO.File.Copy(element, TargetFileName, true);
                }
            }
        }

        #endregion Misel Number2


        #region Quarera-Functions

        /// <summary>
        /// Listing external files exists only in QuareraStorage; this always throws.
        /// </summary>
        public ExternalFilesResponse GetFileInfos(long ContractID, int Timeout)
        {
            throw new NotSupportedException("This function is not supported for local-storage");
        }
        #endregion Quarera-Functions

    }
}
