namespace TopContractsStorage
{
    /// <summary>
    /// Where contract files are kept: LocalStorage (a folder per contract) or QuareraStorage (an
    /// external document server). StorageManager hands its calls to the configured one.
    /// </summary>
    public interface IStorage
    {
        void SaveFile(string basePath, string fileName, byte[] fileData);
        void CopyFile(string fromBucket, string fromFile, string toBucket, string toFile);
        string BuildRootPath(long contractId);
        string BuildRootUrl(long contractId);
        string BuildGalleryRootPath(long contractId, long galleryId);
        string BuildGalleryRootUrl(long contractId, long galleryId);
        string TempFilePath { get; }
        string TempFileUrl { get; }
        string TempGalleryFilePath { get; }
        string DocTemplatesPath { get; }
        string GetFileSize(long FileLength);
        void CopyBaseContractDocumentToNewContract(long BaseContractID, long TargetContractID);
        ExternalFilesResponse GetFileInfos(long ContractID, int Timeout);
    }
}
