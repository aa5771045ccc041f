// Stand-in for Mono.Data.Sqlite.SqliteConnection: a thin adapter over Microsoft.Data.Sqlite that takes Mono's "URI=file:<path>,version=3" strings.
using System;
using System.Data;
using System.IO;

namespace Mono.Data.Sqlite
{
    public class SqliteConnection : IDisposable
    {
        internal readonly Microsoft.Data.Sqlite.SqliteConnection Inner;
        internal SqliteTransaction OpenTransaction;

        public SqliteConnection(string connectionString)
        {
            Inner = new Microsoft.Data.Sqlite.SqliteConnection(Translate(connectionString));
        }

        public ConnectionState State { get { return Inner.State; } }

        public void Open() { Inner.Open(); }

        public void Close()
        {
            OpenTransaction = null;
            Inner.Close();
        }

        public void Dispose()
        {
            OpenTransaction = null;
            Inner.Dispose();
        }

        public SqliteCommand CreateCommand() { return new SqliteCommand(this); }

        public SqliteTransaction BeginTransaction()
        {
            OpenTransaction = new SqliteTransaction(this, Inner.BeginTransaction());
            return OpenTransaction;
        }

        /// <summary>
        /// Mono's "URI=file:<path>,version=3" (or "Data Source=<path>") to Microsoft's form. ":memory:" stays a private in-memory
        /// database; a relative path is taken under Application.persistentDataPath so every file stays in the data folder.
        /// </summary>
        static string Translate(string connectionString)
        {
            string path = null;
            foreach (string part in connectionString.Split(',', ';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string name = part.Substring(0, eq).Trim().ToLowerInvariant();
                string value = part.Substring(eq + 1).Trim();
                if (name == "uri") path = value.StartsWith("file:") ? value.Substring(5) : value;
                else if (name == "data source" || name == "datasource") path = value;
            }
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("No database file in connection string: " + connectionString);
            if (path != ":memory:" && !Path.IsPathRooted(path)) path = Path.Combine(UnityEngine.Application.persistentDataPath, path);
            var builder = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder
            {
                DataSource = path,
                Mode = Microsoft.Data.Sqlite.SqliteOpenMode.ReadWriteCreate,
                Pooling = false
            };
            return builder.ToString();
        }
    }

    public class SqliteTransaction : IDisposable
    {
        readonly SqliteConnection connection;
        internal readonly Microsoft.Data.Sqlite.SqliteTransaction Inner;

        internal SqliteTransaction(SqliteConnection connection, Microsoft.Data.Sqlite.SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        public void Commit() { Inner.Commit(); Done(); }
        public void Rollback() { Inner.Rollback(); Done(); }
        public void Dispose() { Inner.Dispose(); Done(); }

        void Done() { if (connection.OpenTransaction == this) connection.OpenTransaction = null; }
    }
}
