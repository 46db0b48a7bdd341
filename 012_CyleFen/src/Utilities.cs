/*
 * Declares an empty Utilities class with no members.
 */
namespace CyleFen
{
    class Utilities
    {
    }
}
