/*
 * Names each extension hook; a name is used to look up the extension method of the same name.
 */
namespace ZalraNor
{
    public enum ActionParts
    {
        BeforeCreateContract,
        AfterCreateContractInterim,
        AfterCreateContract,
        AfterCreateContractWithContract,
        BeforeDeleteContract,
        AfterDeleteContract,
        BeforeModifyContract,
        AfterModifyContract,
        AfterModifyContractWithContract
    }
}
