/*
 * Keeps one process-wide copy of all FieldsLNGs rows, loaded on the first read of FieldsLNG
 * through a shared context that initContext builds only when none exists. ClearCachedData drops
 * both the list and the context, so the next read reloads from the database.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using CyleFen;

namespace AlveNia
{
    static public class CachedData
    {
        static private List<FieldsLNG>        fieldsLNG;
        static public  List<FieldsLNG>        FieldsLNG
        {
            get
            {
                if (fieldsLNG == null)
                {
                    initContext();
                    fieldsLNG = context.FieldsLNGs.ToList();
                }
                return fieldsLNG;
            }
        }

        /// <summary>
        /// Called here only without an argument, so the context is built from a null connection
        /// value.
        /// </summary>
        static private void initContext(object contextOrConnectionString = null)
        {
            if (context == null)
            {
                context = (contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            }
        }

        static private TopContractsV01Entities context;

        static public void ClearCachedData()
        {
            fieldsLNG       = null;
            context         = null;
        }

    }
}
