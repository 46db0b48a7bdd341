using System.Collections.Generic;
using System.Linq;

namespace AlveNia
{
    /// <summary>
    /// A user's stored interface preferences of one type and name (a page's layout, for example).
    /// </summary>
    public class UserUiPrefs : List<CyleFen.UserUiPref>
    {
        public UserUiPrefs(long UserID, int Type, string Name, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = contextOrConnectionString is CyleFen.TopContractsV01Entities ? (CyleFen.TopContractsV01Entities)contextOrConnectionString : new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            AddRange(context.UserUiPrefs.Where(p => p.UserId == UserID && p.Type == Type && p.Name == Name).ToList());
        }
    }
}
