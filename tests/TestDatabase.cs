using System;
using System.IO;
using CyleFen;

namespace Tests
{
    /// <summary>
    /// Makes the database that App.config names TopContractsV01Entities (TopContracts.db beside the
    /// test assembly) fresh from the schema script, once per run.
    /// </summary>
    static class TestDatabase
    {
        static readonly Lazy<bool> created = new Lazy<bool>(() =>
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TopContracts.db"));
            TopContractsV01Entities.CreateDatabase("name=TopContractsV01Entities");
            return true;
        });

        public static void EnsureCreated()
        {
            _ = created.Value;
        }
    }
}
