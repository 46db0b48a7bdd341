/*
 * Exposes the current thread's culture name, so the value follows whatever culture that thread has
 * set.
 */
using System.Threading;

namespace AlveNia.RepositoryUtility
{
    public static class CultureRepositoryUtility
    {
        public static string CurrentCultureID
        {
            get
            {
                return Thread.CurrentThread.CurrentCulture.Name;
            }
        }
    }
}
