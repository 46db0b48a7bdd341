/*
 * One hit from LocalStorage.SearchInsideFiles; ContractID is parsed from the numeric name of the
 * file's folder.
 */
namespace TopContractsStorage
{
    public class FileSearchResult
    {
        public long ContractID { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string SearchSummary { get; set; }
    }
}
