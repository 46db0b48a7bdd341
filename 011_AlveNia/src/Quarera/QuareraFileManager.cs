/*
 * Fetches the external file listing for one contract from storage, passing 5000 as the second
 * argument, and returns it unchanged.
 */
using TopContractsStorage;


namespace AlveNia.Quarera
{
    public class QuareraFileManager
    {
        public ExternalFilesResponse GetDocs(long ContractID)
        {
            QuareraStorage storage = new QuareraStorage();
            ExternalFilesResponse quareraResponse = storage.GetFileInfos(ContractID, 5000);

            return quareraResponse;
        }
    }
}
