using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CyleFen;
using System.Data.Entity;
using System.Reflection; //Para trabajar con los atributos personalizados

using System.Runtime.Serialization.Json; //Para trabajar con JSON DataContract
using System.Runtime.Serialization;
using System.Web.Security;

namespace AlveNia
{
    public partial class Contracts
    {
        /// <summary>
        /// Returns an empty list, never null, when no contract qualifies.
        /// </summary>
        public static List<long> GetAllContracts(object contextOrConnectionString = null)
        {
            List<long> lstTEMP = new List<long>();

            //Dependiendo del operador y el método de llamada puede venir o no el EntityContext o ConnectionString así que la manera de proceder es la siguiente
            TopContractsV01Entities dbContext = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // A null IsCatalog counts as non-catalog, so only contracts whose type is explicitly
            // marked as catalog are left out. This filter must stay the same as the one in
            // GetAllContractsCount so the count matches the list.
            var queryTest = dbContext.Contracts
                .Where(c => (c.ContractType.IsCatalog == null) || (c.ContractType.IsCatalog == false))
                .OrderByDescending(c => c.ContractUpdateDetail.UpdateDate);
            // Only IDs are projected, so no Contract entities are loaded. Ties on UpdateDate come
            // back in no fixed order.
            lstTEMP.AddRange((from entry in queryTest select entry.ContractID).ToList()); //El primero es el mas reciente pues tiene la fecha mayor
            return lstTEMP;
        }
        public static int GetAllContractsCount(object contextOrConnectionString = null)
        {
            int iReturn = 0;
            try
            {
                //Dependiendo del operador y el método de llamada puede venir o no el EntityContext o ConnectionString así que la manera de proceder es la siguiente
                TopContractsV01Entities dbContext = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
                // Any exception is swallowed and 0 is returned, so a failed query looks the same
                // as having no contracts.
                iReturn = dbContext.Contracts.Where(c => (c.ContractType.IsCatalog == null) || (c.ContractType.IsCatalog == false)).Count();
            }
            catch (Exception ex)
            {
                
            }
            return iReturn;
        }
        public static long GetLastOneContract(long UserID, object contextOrConnectionString = null)
        {
            //Dependiendo del operador y el método de llamada puede venir o no el EntityContext o ConnectionString así que la manera de proceder es la siguiente
            TopContractsV01Entities dbContext = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // Throws InvalidOperationException when the user takes part in no non-catalog
            // contract, because First is used rather than FirstOrDefault. Ordering matches
            // GetAllContracts, so the result equals that list's first ID filtered to this user.
            CyleFen.Contract entity = dbContext.Contracts.Where(c => (c.ContractUsers.Any(cu=>cu.UserID == UserID)) && ((c.ContractType.IsCatalog == null) || (c.ContractType.IsCatalog == false))).OrderByDescending(c => c.ContractUpdateDetail.UpdateDate).First();
            return entity.ContractID;
        }
        public static bool ExistContractsWithEditableRoles(int UserID, int RoleID, object contextOrConnectionString = null)
        {
            //Dependiendo del operador y el método de llamada puede venir o no el EntityContext o ConnectionString así que la manera de proceder es la siguiente
            TopContractsV01Entities dbContext = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // Catalog contracts are not filtered out here, unlike the other methods, and the role
            // name is not checked, only the RoleID.
            return (dbContext.ContractUsers.Any(cu => cu.RoleID == RoleID && cu.UserID==UserID));            
        }
    }
}
