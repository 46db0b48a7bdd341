using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

using CyleFen;
using AlveNia.RepositoryUtility;

namespace AlveNia.Repository
{
    public class RoleRepository
    {
        /// <summary>
        /// Every role with its name in the current culture.
        /// </summary>
        public List<KeyValuePair<long, string>> GetRoleNames()
        {
            using (TopContractsV01Entities context = new TopContractsV01Entities())
            {
                var result = context.RolesLNGs.AsNoTracking()
                    .Where(x => x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)
                    .Select(x => new { ID = x.RoleID, Name = x.DescShort });
                return result.AsEnumerable().Select(x => new KeyValuePair<long, string>(x.ID, x.Name)).ToList();
            }
        }
    }
}
