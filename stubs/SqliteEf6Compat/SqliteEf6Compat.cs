// Stand-in for SQL Server, which can't be had here: the Entity Framework 6 configuration that runs
// the application's context on SQLite (System.Data.SQLite 2.0.4 with System.Data.SQLite.EF6
// 1.0.115.5 over Debian's libsqlite3), with the pieces the two packages don't agree on.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace SqliteEf6Compat
{
    // System.Data.SQLite.EF6 1.0.115.5 calls SQLiteConnection.ParseConnectionString(string,bool,bool),
    // which System.Data.SQLite 2.0.4 no longer has: build its provider manifest without that call.
    sealed class SqliteProviderServices : DbProviderServices
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        readonly DbProviderServices inner =
            (DbProviderServices)((IServiceProvider)SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices));
        readonly Lazy<DbProviderManifest> manifest = new Lazy<DbProviderManifest>(() =>
        {
            var t = typeof(SQLiteProviderFactory).Assembly.GetType("System.Data.SQLite.EF6.SQLiteProviderManifest", true);
            var m = FormatterServices.GetUninitializedObject(t);
            var xml = (XmlReader)t.GetMethod("GetProviderManifest", Any).Invoke(null, null);
            typeof(DbXmlEnabledProviderManifest).GetConstructor(Any, null, new[] { typeof(XmlReader) }, null).Invoke(m, new object[] { xml });
            t.GetMethod("SetFromOptions", Any).Invoke(m, new object[] { new SortedList<string, string>(StringComparer.OrdinalIgnoreCase) });
            return (DbProviderManifest)m;
        });
        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest m, DbCommandTree tree) => inner.CreateCommandDefinition(m, tree);
        protected override string GetDbProviderManifestToken(DbConnection c) => inner.GetProviderManifestToken(c);
        protected override DbProviderManifest GetDbProviderManifest(string token) => manifest.Value;
        protected override bool DbDatabaseExists(DbConnection c, int? timeout, Lazy<StoreItemCollection> items) => inner.DatabaseExists(c, timeout, items);
    }

    // The EF6 provider's INSERT/UPDATE SQL calls last_rows_affected(), a function that only the
    // bundled SQLite.Interop library defines; plain libsqlite3 has the same thing as changes().
    sealed class LastRowsAffectedInterceptor : DbCommandInterceptor
    {
        public override void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> ctx)
            => command.CommandText = command.CommandText.Replace("last_rows_affected()", "changes()");
    }

    // String.Contains/StartsWith/IndexOf become CHARINDEX(needle, haystack[, start]) (1-based, 0 = none),
    // another SQLite.Interop-only function. It ignores letter case, as SQL Server's default collation does.
    [SQLiteFunction(Name = "CHARINDEX", Arguments = -1, FuncType = FunctionType.Scalar)]
    public sealed class CharIndexFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args.Length < 2 || args[0] == null || args[1] == null || args[0] is DBNull || args[1] is DBNull) return null;
            string needle = Convert.ToString(args[0]), hay = Convert.ToString(args[1]);
            int start = args.Length > 2 && !(args[2] is DBNull) ? Math.Max(1, Convert.ToInt32(args[2])) : 1;
            if (start > hay.Length + 1) return 0L;
            return (long)(hay.IndexOf(needle, start - 1, StringComparison.OrdinalIgnoreCase) + 1);
        }
    }

    // DbFunctions.DiffMinutes(a, b) stays DiffMinutes(a, b) in SQL: the minute boundaries crossed from a
    // to b, as SQL Server's DATEDIFF(minute, a, b) counts them (NULL with either date NULL).
    [SQLiteFunction(Name = "DiffMinutes", Arguments = 2, FuncType = FunctionType.Scalar)]
    public sealed class DiffMinutesFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] == null || args[1] == null || args[0] is DBNull || args[1] is DBNull) return null;
            DateTime a = SQLiteConvert.ToDateTime(Convert.ToString(args[0])), b = SQLiteConvert.ToDateTime(Convert.ToString(args[1]));
            return b.Ticks / TimeSpan.TicksPerMinute - a.Ticks / TimeSpan.TicksPerMinute;
        }
    }

    // A context given a plain connection string (not "name=...") opens it with SQLite.
    sealed class SqliteConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateConnection(string connectionString) => new SQLiteConnection(connectionString);
    }

    /// <summary>
    /// Registers SQLite for Entity Framework in code; named connection strings use
    /// providerName="System.Data.SQLite". No &lt;entityFramework&gt;&lt;providers&gt; entry may stand
    /// in a .config: it would override this one.
    /// </summary>
    public class SqliteDbConfiguration : DbConfiguration
    {
        public SqliteDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            var services = new SqliteProviderServices();
            SetProviderServices("System.Data.SQLite", services);
            SetProviderServices("System.Data.SQLite.EF6", services);
            SetDefaultConnectionFactory(new SqliteConnectionFactory());
            AddInterceptor(new LastRowsAffectedInterceptor());
            SQLiteFunction.RegisterFunction(typeof(CharIndexFunction));
            SQLiteFunction.RegisterFunction(typeof(DiffMinutesFunction));
        }
    }
}
