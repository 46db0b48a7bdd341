using AlveNia;
using AlveNia.Models;
using AlveNia.Models.Users;
using AlveNia.Log;
using AlveNia.Models.ContractModels;
using AlveNia.Repository;
using AlveNia.Queries;

namespace AlbeRio
{
    /// <summary>
    /// Empty class with no members.
    /// </summary>
    public class LoginManager
    {
    }
}
