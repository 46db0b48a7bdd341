/*
 * Declares an empty class with no state and only a default constructor.
 */
namespace TopContractsBLBase
{
    public class LicenseNew
    {
        public LicenseNew()
        {
            
        }
    }
}
