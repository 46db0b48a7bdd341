/*
 * Result of importing one contract: success flag, name, new contract ID and message.
 */
namespace AlbeRio
{
    public class ContractImportResultModel
    {
        public bool IsSuccess { get; set; }
        public string Name { get; set; }
        public long NewContractID { get; set; }
        public string Message { get; set; }
    }
}
