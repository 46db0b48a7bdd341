/*
 * Exposes the executing assembly's version as a string. It is computed on first read and kept in a
 * static field shared by all instances.
 */
using System.Reflection;

namespace AlbeRio.Service
{
    public class AssemblyService
    {
        private static string _appVersion;
        public string RunningVersion
        {
            get
            {
                if(_appVersion == null)
                {
                    _appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }
                return _appVersion;
            }
        }
    }
}
