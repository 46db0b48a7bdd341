using System;
using System.Linq;

namespace AlveNia
{
    /// <summary>
    /// One interface preference of a user (a page's layout, for example) as the page sends it:
    /// saved over the user's stored preference of the same type and name, or added.
    /// </summary>
    public class UserUiPref
    {
        public long UserId { get; set; }
        public int Type { get; set; }
        public string Name { get; set; }
        public string Data { get; set; }
        public Guid OrganizationIdentifier { get; set; }

        public void Save(object contextOrConnectionString = null)
        {
            var ctx = (contextOrConnectionString is CyleFen.TopContractsV01Entities) ? (CyleFen.TopContractsV01Entities)contextOrConnectionString : new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            CyleFen.UserUiPref efPref = ctx.UserUiPrefs.FirstOrDefault(p => p.UserId == UserId && p.Type == Type && p.Name == Name);
            if (efPref == null)
            {
                efPref = new CyleFen.UserUiPref() { UserId = UserId, Type = Type, Name = Name, OrganizationIdentifier = OrganizationIdentifier };
                ctx.UserUiPrefs.Add(efPref);
            }
            efPref.Data = Data;
            efPref.UpdateDate = DateTime.Now;
            efPref.UpdateUserID = UserId;
            ctx.SaveChanges();
        }
    }
}
