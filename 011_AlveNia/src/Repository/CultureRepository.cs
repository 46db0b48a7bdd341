using System.Collections.Generic;
using System.Linq;
using AlveNia.RepositoryUtility;
using CyleFen;

namespace AlveNia.Repository
{
    public class CultureRepository
    {
        /// <summary>
        /// Gets CurrentCultureID from shared class CultureRepository helper class
        /// </summary>
        public string CurrentCultureID { get { return CultureRepositoryUtility.CurrentCultureID; }}

        /// <summary>
        /// Get all culture/languages
        /// </summary>
        /// <returns>String list containing all culture Ids</returns>
        public List<string> GetAll()
        {
            using (var context = new TopContractsV01Entities())
            {
               // Trimmed because the stored culture IDs can carry trailing padding. Duplicates are
               // kept as they come.
               return context.Languages.Select(x => x.CultureId.Trim()).ToList();
            }
        }
    }
}
