/*
 * Chooses a file store from configuration and forwards every storage operation to it unchanged.
 * The choice is made once, in the constructor, so each StorageManager keeps the same store for its
 * whole life even if the configured destination changes later.
 */
using BelneVio.Configuration;
using BelneVio.Configuration.Sections;

namespace TopContractsStorage
{
    /// <summary>
    /// The storage the application works with: QuareraStorage when the configured destination is
    /// QuareraFileSystem, else LocalStorage.
    /// </summary>
    public class StorageManager
    {
        private readonly IStorage storage;

        public StorageManager()
        {
            // Any destination other than QuareraFileSystem gives LocalStorage; the cast gives the
            // conditional expression the interface as its type, so both branches fit the field.
            storage = StorageDestinationType == StorageConfig.StorageDestination.QuareraFileSystem
                ? (IStorage)new QuareraStorage()
                : new LocalStorage();
        }

        /// <summary>
        /// Read afresh from configuration on every access, unlike the choice held in storage.
        /// </summary>
        public static StorageConfig.StorageDestination StorageDestinationType => ConfigurationProvider.Default.Storage.Destination;

        public void SaveFile(string basePath, string fileName, byte[] fileData) => storage.SaveFile(basePath, fileName, fileData);

        public void CopyFile(string fromBucket, string fromFile, string toBucket, string toFile) => storage.CopyFile(fromBucket, fromFile, toBucket, toFile);

        public string BuildRootPath(long contractId) => storage.BuildRootPath(contractId);

        public string BuildRootUrl(long contractId) => storage.BuildRootUrl(contractId);

        public string BuildGalleryRootPath(long contractId, long galleryId) => storage.BuildGalleryRootPath(contractId, galleryId);

        public string BuildGalleryRootUrl(long contractId, long galleryId) => storage.BuildGalleryRootUrl(contractId, galleryId);

        public string TempFilePath => storage.TempFilePath;

        public string TempFileUrl => storage.TempFileUrl;

        public string TempGalleryFilePath => storage.TempGalleryFilePath;

        public string DocTemplatesPath => storage.DocTemplatesPath;

        public string GetFileSize(long FileLength) => storage.GetFileSize(FileLength);

        public void CopyBaseContractDocumentToNewContract(long BaseContractID, long TargetContractID) => storage.CopyBaseContractDocumentToNewContract(BaseContractID, TargetContractID);

        /// <summary>
        /// The default of 30000 is written into each call site at compile time; the interface
        /// method has no default, so callers that go through IStorage directly must pass a timeout.
        /// </summary>
        public ExternalFilesResponse GetFileInfos(long ContractID, int Timeout = 30000) => storage.GetFileInfos(ContractID, Timeout);
    }
}
