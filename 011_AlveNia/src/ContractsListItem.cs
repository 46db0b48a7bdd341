/*
 * Holds only a contract's ID and name as two settable properties, with no logic.
 */
namespace AlveNia
{
    public class ContractsListItem
    {
        public ContractsListItem()
        {}

        public long ContractID
        {
            get;
            set;
        }
        
        public string ContractName
        {
            get;
            set;
        }
    }
}
