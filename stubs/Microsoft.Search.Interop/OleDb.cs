// Stand-in for the part of System.Data.OleDb that runs Windows Search's SQL (Mono has no OleDb):
// the command reads every file under the connection's Data Source as text and gives, for each that
// holds the CONTAINS phrase (any case), its path (System.ItemPathDisplay) and the first 200
// characters of its text (System.Search.AutoSummary).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly string Folder;

        public OleDbConnection(string connectionString)
        {
            Folder = Regex.Match(connectionString, "Data Source=([^;]*)").Groups[1].Value;
        }

        public void Open()
        {
        }

        public void Close()
        {
        }
    }

    public class OleDbCommand
    {
        private readonly string sql;
        private readonly OleDbConnection connection;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            sql = cmdText;
            this.connection = connection;
        }

        public OleDbDataReader ExecuteReader()
        {
            Match query = Regex.Match(sql, @"^SELECT (.+) FROM \w+ WHERE CONTAINS\(\*,'(.*)',\d+\)$");
            if (!query.Success)
                throw new InvalidOperationException("Unsupported query: " + sql);
            string[] columns = query.Groups[1].Value.Split(',').Select(c => c.Trim()).ToArray();
            string phrase = query.Groups[2].Value.Replace("''", "'");

            var rows = new List<object[]>();
            if (Directory.Exists(connection.Folder))
            {
                foreach (string file in Directory.EnumerateFiles(connection.Folder, "*", SearchOption.AllDirectories))
                {
                    string text = File.ReadAllText(file);
                    if (phrase.Length == 0 || text.IndexOf(phrase, StringComparison.OrdinalIgnoreCase) < 0)
                        continue;
                    string summary = text.Length > 200 ? text.Substring(0, 200) : text;
                    rows.Add(columns.Select(c => c == "System.ItemPathDisplay" ? file
                        : c == "System.Search.AutoSummary" ? summary : (object)DBNull.Value).ToArray());
                }
            }
            return new OleDbDataReader(rows);
        }
    }

    public class OleDbDataReader
    {
        private readonly List<object[]> rows;
        private int current = -1;

        internal OleDbDataReader(List<object[]> rows)
        {
            this.rows = rows;
        }

        public bool Read()
        {
            return ++current < rows.Count;
        }

        /// <summary>
        /// Throws InvalidCastException on a DBNull value, as the OleDb reader does.
        /// </summary>
        public string GetString(int ordinal)
        {
            return (string)rows[current][ordinal];
        }

        public bool IsDBNull(int ordinal)
        {
            return rows[current][ordinal] is DBNull;
        }

        public void Close()
        {
        }
    }
}
