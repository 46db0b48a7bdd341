/*
 * Reports how a listing went. Status stays null until GetFileInfos or its disconnect step sets it,
 * and ErrorMessage is filled on failure.
 */
namespace TopContractsStorage
{
    public class ExternalFilesStatus
    {
        public enum ResponseStatus
        {
            OK,
            FailedUnknownReason,
            FailedAuthentication,
            FailedRequestTimedOut,
            FolderNotFound,
            MultipleFoldersFound
        }

        public ResponseStatus? Status { get; set; }
        public string ErrorMessage { get; set; }
    }
}
