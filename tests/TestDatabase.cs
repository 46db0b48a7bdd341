using System;
using System.Collections.Generic;
using System.IO;
using CyleFen;

namespace Tests
{
    /// <summary>
    /// Makes the database that App.config names (its SQLite file beside the test assembly) fresh
    /// from the schema script, once per run, and points the data layer at it. The test classes
    /// that run the upper layers each use their own, since those read whole tables across
    /// organizations; the data layer tests share TopContractsV01Entities.
    /// </summary>
    static class TestDatabase
    {
        static readonly HashSet<string> created = new HashSet<string>();

        public static void Use(string name = "TopContractsV01Entities", string file = "TopContracts.db")
        {
            lock (created)
                if (created.Add(name))
                {
                    File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
                    TopContractsV01Entities.CreateDatabase("name=" + name);
                }
            BelneVio.Tests.SetConnectionString("name=" + name);
        }
    }
}
