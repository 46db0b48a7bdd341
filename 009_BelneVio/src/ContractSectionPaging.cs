namespace BelneVio
{
    /// <summary>
    /// How the sections of a contract that can be long (events, documents, alerts) are paged
    /// when the contract is read.
    /// </summary>
    public class ContractSectionPaging
    {
        public PagingParameter Paging { get; set; }

        public ContractSectionPaging()
        {
            Paging = PagingParameter.UseDatabaseValues;
        }

        public ContractSectionPaging SetDontPage()
        {
            Paging = PagingParameter.DontPage;
            return this;
        }
    }
}
