/*
 * Declares an empty public class in the ObreVia namespace with no members.
 */
namespace ObreVia
{
    public class CatalogFields
    {
       
      

    }
}
