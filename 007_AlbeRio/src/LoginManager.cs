/*
 * Declares an empty class with no members, state or behavior.
 */
using AlveNia;
using AlveNia.Models;
using AlveNia.Repository;

namespace AlbeRio
{
    public class LoginManager
    {
    }
}
