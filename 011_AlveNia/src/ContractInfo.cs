/*
 * Holds a contract's ID, name and type ID as settable properties.
 */
using System.Web;

namespace AlveNia
{
    public class ContractInfo
    {
        public long ContractID { get; set; }
        public string Name { get; set; }
        public long ContractTypeID { get; set; }
    }
}
