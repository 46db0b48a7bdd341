/*
 * Keeps test-wide database settings as static state: a main connection-string name that tests can
 * replace, a lookup from test environment to its name, and a fixed history name. GetCallerIdentity
 * walks the call stack to report which test-support and test methods led to the current call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneVio
{
    public class Tests
    {
        /// <summary>
        /// Shared by all callers: SetConnectionString overwrites it and
        /// DefualtConnectionStringNameForMain reads it.
        /// </summary>
        static string connectionStringMainDB = "name=TopContractsV01Entities";

        //Will be called from the tests and sets the connection string to the DB
        public static void SetConnectionString(string ConnectionString)
        {
            connectionStringMainDB = ConnectionString;
        }

        public static string ConnectionStringNameForMain(TestsEnvironments testsEnvironment)
        {
            switch (testsEnvironment)
            {
                case TestsEnvironments.ME_Dev:
                    return "name=TopContractsV01EntitiesTestME";
                case TestsEnvironments.BE_Dev:
                    return "name=TopContractsV01EntitiesTestBE";
                case TestsEnvironments.PE_Dev:
                    return "name=TopContractsV01EntitiesTestPE";
                case TestsEnvironments.EE_Dev:
                    return "name=TopContractsV01EntitiesTestEE";
                case TestsEnvironments.Custom:
                    return "name=TopContractsCustomEnv";
                default:
                    // Environment values without a case get null, so callers must handle a missing
                    // name.
                    return null;
            }
        }

        public static string DefualtConnectionStringNameForMain
        {
            get
            {
                return connectionStringMainDB;
            }
        }

        public static string DefualtConnectionStringNameForHist
        {
            get
            {
                return "name=TopContractsHistV01Entities";
            }
        }

        //Will return a string containing the two stack frame modules and methods
        //to see who called the method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetCallerIdentity()
        {
            // NoInlining keeps this method in its own frame, so frame 1 is its direct caller and
            // the walk starts there.
            System.Diagnostics.StackFrame callerFrame = null;
            var i = 1;
            var toReturn = "";
            var ready = false;
            while (!ready)
            {
                try
                {
                    callerFrame = new System.Diagnostics.StackFrame(i, true);
                    string className = null;
                    className = callerFrame.GetMethod().Module.Name;
                    // Cuts the module name at its first dot, e.g. "TestsCommon.dll" becomes
                    // "TestsCommon"; a name with no dot throws and ends the walk.
                    className = className.Remove(className.IndexOf("."));
                    if (className == "TestsCommon")
                    {
                        // This assigns rather than appends, so if several TestsCommon frames are
                        // passed, the one nearest the test method is kept.
                        toReturn = className + "-" + callerFrame.GetMethod().Name + "; ";
                    }
                    if (className == "eContractsBL_Tests")
                    {
                        toReturn += className + "-" + callerFrame.GetMethod().Name;
                        // Reaching the test-assembly frame ends the walk, giving e.g.
                        // "TestsCommon-A; eContractsBL_Tests-B", or only the second part if no
                        // TestsCommon frame was seen.
                        ready = true;
                    }
                    i++;
                }
                // if frame is null
                catch (Exception)
                {
                    // Past the top of the stack GetMethod yields null and the dereference throws;
                    // any such failure ends the walk, and the method returns an empty string.
                    break;
                }
            }

            if (ready)
                return toReturn;
            else
                return "";
        }
    }
}
