using System.Collections.Generic;
using System.Linq;
using System.Web;
using BelneVio;
using BelneVio.Diagnostics;
using CyleFen;

namespace AlveNia
{
    public class Applications : SysTableUnique<Application>
    {
        /// <summary>
        /// A passed context is used directly; any other value, null included, is handed to
        /// Utilities.getTestEnvName to build a new one, which the using block disposes before
        /// returning; a passed context is left open.
        /// </summary>
        public static Applications Get(object contextOrConnectionString = null)
        {
            var applications = new Applications() { Entries = new List<Application>() };
            var ctx = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            using (contextOrConnectionString is TopContractsV01Entities ? null : ctx)
            {
                // The query runs inside the using block because a context built here is disposed
                // when it ends. An empty table gives an empty list, never null.
                applications.Entries.AddRange(
                    from lng in ctx.Applications
                    select new Application()
                    {
                        ApplicationID             = lng.ApplicationID,
                        ApplicationName           = lng.ApplicationName,
                        URLContract               = lng.URLContract,
                        URLContractActivity       = lng.URLContractActivity,
                        URLContractDoc            = lng.URLContractDoc,
                        URLContractField          = lng.URLContractField,
                        URLContractTodo           = lng.URLContractTodo,
                        URLContractUser           = lng.URLContractUser,
                    });
            }
            return applications;
        }
    }
}
