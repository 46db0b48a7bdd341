// Stand-in for Windows Search's interop assembly (Microsoft.Search.Interop), which needs the Windows
// Search service: a catalog indexes the folder that the appSettings key "<catalog>Folder" names
// (SystemIndexFolder for SystemIndex), and its query helper writes the SQL that the OleDb stand-in
// beside it runs over that folder.
using System.Configuration;

namespace Microsoft.Search.Interop
{
    public class CSearchManager
    {
        public CSearchCatalogManager GetCatalog(string pszCatalog)
        {
            return new CSearchCatalogManager(pszCatalog);
        }
    }

    public class CSearchCatalogManager
    {
        private readonly string name;

        internal CSearchCatalogManager(string name)
        {
            this.name = name;
        }

        public CSearchQueryHelper GetQueryHelper()
        {
            return new CSearchQueryHelper(name, ConfigurationManager.AppSettings[name + "Folder"]);
        }
    }

    public class CSearchQueryHelper
    {
        private readonly string catalog;

        internal CSearchQueryHelper(string catalog, string folder)
        {
            this.catalog = catalog;
            ConnectionString = "Provider=Search.CollatorDSO;Data Source=" + folder;
        }

        public string ConnectionString { get; }
        public string QuerySelectColumns { get; set; }
        public uint QueryContentLocale { get; set; }

        /// <summary>
        /// The query, without its outer blanks and quotes, is one phrase:
        /// SELECT columns FROM catalog WHERE CONTAINS(*,'phrase',locale).
        /// </summary>
        public string GenerateSQLFromUserQuery(string pszQuery)
        {
            string phrase = pszQuery.Trim().Trim('"').Replace("'", "''");
            return $"SELECT {QuerySelectColumns} FROM {catalog} WHERE CONTAINS(*,'{phrase}',{QueryContentLocale})";
        }
    }
}
