using CyleFen;
using AlveNia.Filtering.Models;
using AlbeRio;
using AlveNia.Models;
using AlveNia.Filtering.DatabaseServices;
using AlveNia.Filtering;
using AlveNia.Filtering.ModelYielders;
using AlveNia.Models.ContractModels;
using AlveNia.Models.ItemTypeModels;
using AlveNia.Attributes;


namespace ObreVia
{
    /// <summary>
    /// Declares no members, so it adds nothing beyond what object provides.
    /// </summary>
    public class CatalogFields
    {
       
      

    }
}
