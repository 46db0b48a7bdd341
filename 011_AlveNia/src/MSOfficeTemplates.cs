using System.Collections.Generic;
using System.Linq;
using System.Web;
using AlveNia.SystemTables;
using CyleFen;
using TopContractsStorage;
using BelneVio;
using System.IO.Compression;

#pragma warning disable 1591 // disable warnings of missing XML comment



namespace AlveNia
{
    #region AlveNiaTProps

    /// <summary>
    /// "Sys_MSOfficeTemplates" MS Office templates in MS Word or MS Excel.
    /// </summary>
    public class MSOfficeTemplates : SysTableBaseOfBase<MSOfficeTemplate>
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="MSOfficeTemplates"/> class including all
        /// "Sys_MSOfficeTemplates" entries.
        ///
        /// This constructor always constructed all contained <see cref="MSOfficeTemplate"/>
        /// entries.
        /// </summary>
        /// <param name="user">
        /// The <see cref="User"/>. Only "Sys_MSOfficeTemplates" entries are included which the
        /// current <see cref="User"/> may see.
        /// </param>
        /// <param name="contextOrConnectionString"> (optional) (optional) Either the
        /// <see cref="TopContractsV01Entities"/> or the connection sting.
        /// </param>
        /// <returns>
        /// The new <see cref="MSOfficeTemplates"/>.
        /// </returns>
        public static MSOfficeTemplates Get(
            SystemTables.User user, object contextOrConnectionString = null)
        {
            MSOfficeTemplates msOfficeTemplates = new MSOfficeTemplates();

            msOfficeTemplates.Entries =
                    new List<MSOfficeTemplate>();


            // A passed-in context is reused so callers can share one unit of work. Otherwise a new
            // context is built from the connection string, or from null when nothing was passed.
            var context =
                (contextOrConnectionString is TopContractsV01Entities)
                    ? (TopContractsV01Entities)contextOrConnectionString
                    : new TopContractsV01Entities(
                        Utilities.getTestEnvName(contextOrConnectionString)
                    );

                // ToList runs the query before the Select, because the MSOfficeTemplate wrapper
                // constructor cannot be translated to SQL by Entity Framework. The null check on
                // x.User limits the owner comparison to templates that have an owner.
                msOfficeTemplates.Entries.AddRange(
                    context.MSOfficeTemplates
                        .Where(x => (x.IsShared == true) || (x.User != null &&
                            x.User.UserID == user.ID)
                        )
                        .ToList()
                        .Select(ctp => new MSOfficeTemplate(ctp, null)
                        )
                    );

            return msOfficeTemplates;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MSOfficeTemplates"/> class including all
        /// "Sys_MSOfficeTemplates" entries.
        ///
        /// This constructor always constructed all contained <see cref="MSOfficeTemplate"/>
        /// entries.
        /// </summary>
        /// <param name="user">
        /// The <see cref="User"/>. Only "Sys_MSOfficeTemplates" entries are included which the
        /// current <see cref="User"/> may see.
        /// </param>
        /// <param name="listContractID">
        /// List of contract IDs. Only templates that are to be used with the contract IDs
        /// specified i.e. all specified contracts are the same ContractType as the template and
        /// IsMappedToAll is false AND the user has rights to view the contracts are included.
        /// ContractID doesn't exist or contract IDs for diffrent ContractType or user doesn't
        /// have rights to access it then the empty list is returned.
        /// </param>
        /// <param name="contextOrConnectionString"> (optional) (optional) Either the
        /// <see cref="TopContractsV01Entities"/> or the connection sting.
        /// </param>
        /// <returns>
        /// The new <see cref="MSOfficeTemplates"/>.
        /// </returns>
        public static MSOfficeTemplates Get(
            SystemTables.User user,
            List<long> listContractID,
            object contextOrConnectionString = null)
        {
            MSOfficeTemplates msOfficeTemplates = new MSOfficeTemplates();

            msOfficeTemplates.Entries =
                    new List<MSOfficeTemplate>();


            var context =
                (contextOrConnectionString is TopContractsV01Entities)
                    ? (TopContractsV01Entities)contextOrConnectionString
                    : new TopContractsV01Entities(
                        Utilities.getTestEnvName(contextOrConnectionString)
                    );

            // This has the same visibility rule as the other Get overload: shared templates plus
            // those owned by this user. The contract-type filter below is applied on top of it, in
            // memory.
            var mstemplates = context.MSOfficeTemplates
                      .Where(x => (x.IsShared == true) || (x.User != null &&
                                   x.User.UserID == user.ID)
                );

            foreach (var mstemp in mstemplates)
            {
                // A template mapped to all contract types skips the per-contract check entirely,
                // whatever IDs are passed.
                bool isDataTMatch = mstemp.IsMappedToAll;
                
                // For each template → if IsMappedToAll is false, check all contractIDs.
                if (isDataTMatch == false)
                {
                    // If listContractID is empty, the loop never runs and isDataTMatch keeps its
                    // false start value. In that case only templates with IsMappedToAll are
                    // returned.
                    foreach (var contractID in listContractID)
                    {
                        // Each contract is looked up one at a time. A contract ID with no matching
                        // row counts as a mismatch and drops the template. A missing contract is
                        // treated exactly like a contract of another contract type.
                        var contract = context.Contracts.FirstOrDefault(x => x.ContractID == contractID);

                        // For each contractID → compare the Data type of the "primary key"(ContractType) storage type 
                        // for each in the OkT value in the template. 
                        if (contract != null &&
                            mstemp.MSOfficeTemplateContractTypes.Any(z => z.ContractTypeID == contract.ContractTypeID))
                        {                            
                            isDataTMatch = true;   // expects one,so set to true                            
                        }
                        else
                        {
                            isDataTMatch = false;
                            // One failing contract decides the result for the whole template, so
                            // the remaining IDs are not checked. The template is included only if
                            // all contracts match.
                            break; // break the toal search completely,because no match ,can't have any partial match.
                        }
                    }
                }
                else
                {
                    isDataTMatch = true;  // all is mapped, so set to true
                }

                if (isDataTMatch == true)
                {

                    msOfficeTemplates.Entries.Add(new MSOfficeTemplate(mstemp, null));

                }
            }
            return msOfficeTemplates;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MSOfficeTemplates"/> class including all
        /// "Sys_MSOfficeTemplates" entries.
        ///
        /// This constructor always constructed all contained <see cref="MSOfficeTemplate"/>
        /// entries.
        /// </summary>
        /// <param name="user">
        /// The <see cref="User"/>. Only "Sys_MSOfficeTemplates" entries are included which the
        /// current <see cref="User"/> may see.
        /// </param>
        /// <param name="contextOrConnectionString"> (optional) (optional) Either the
        /// <see cref="TopContractsV01Entities"/> or the connection sting.
        /// </param>
        /// <returns>
        /// The new <see cref="MSOfficeTemplates"/>.
        /// </returns>
        public static MSOfficeTemplates GetForAdmin(
            CyleFen.User user,
            object contextOrConnectionString = null)
        {
            MSOfficeTemplates msOfficeTemplates = new MSOfficeTemplates();

            msOfficeTemplates.Entries =
                    new List<MSOfficeTemplate>();

            // The context is created but not queried, so the returned list is always empty.
            var context =
                (contextOrConnectionString is TopContractsV01Entities)
                    ? (TopContractsV01Entities)contextOrConnectionString
                    : new TopContractsV01Entities(
                        Utilities.getTestEnvName(contextOrConnectionString)
                    );

            // The result has an empty, non-null Entries list.
            return msOfficeTemplates;
        }
    }
    #endregion AlveNiaTProps
}

#pragma warning restore 1591 // disable warnings of missing XML comment
