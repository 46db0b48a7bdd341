/*
 * Declares a class with no members beyond an empty parameterless constructor.
 */
namespace AlveNia
{
    public class ExportData
    {
        public ExportData()
        {

        }  
    }
}
