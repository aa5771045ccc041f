// Stand-in for Mono.Data.Sqlite.SqliteCommand, SqliteParameter and their collection, over Microsoft.Data.Sqlite.
// Mono's habits kept: Prepare does nothing, a command joins the connection's open transaction by itself,
// and adding a parameter again under the same name replaces it (the game re-adds its cached parameters on every call).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Mono.Data.Sqlite
{
    public class SqliteCommand : IDisposable
    {
        Microsoft.Data.Sqlite.SqliteCommand inner;

        public SqliteCommand() { }
        public SqliteCommand(SqliteConnection connection) { Connection = connection; }
        public SqliteCommand(string commandText, SqliteConnection connection) { CommandText = commandText; Connection = connection; }

        public string CommandText { get; set; }
        public SqliteConnection Connection { get; set; }
        public SqliteParameterCollection Parameters { get; } = new SqliteParameterCollection();

        public void Prepare() { }

        public int ExecuteNonQuery() { return Ready().ExecuteNonQuery(); }

        /// <summary>The reader Microsoft.Data.Sqlite gives (an IDataReader: Read, GetString, GetInt64, IsDBNull, Close...).</summary>
        public DbDataReader ExecuteReader() { return Ready().ExecuteReader(); }

        public object ExecuteScalar() { return Ready().ExecuteScalar(); }

        public void Dispose()
        {
            inner?.Dispose();
            inner = null;
        }

        Microsoft.Data.Sqlite.SqliteCommand Ready()
        {
            if (Connection == null) throw new InvalidOperationException("SqliteCommand has no connection");
            if (inner == null || inner.Connection != Connection.Inner)
            {
                inner?.Dispose();
                inner = Connection.Inner.CreateCommand();
            }
            inner.CommandText = CommandText;
            inner.Transaction = Connection.OpenTransaction?.Inner;
            inner.Parameters.Clear();
            foreach (SqliteParameter p in Parameters.Items)
                inner.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
            return inner;
        }
    }

    public class SqliteParameter
    {
        public SqliteParameter(string parameterName, DbType dbType) { ParameterName = parameterName; DbType = dbType; }

        public string ParameterName { get; set; }
        public DbType DbType { get; set; }
        public object Value { get; set; }
    }

    public class SqliteParameterCollection
    {
        internal readonly List<SqliteParameter> Items = new List<SqliteParameter>();

        public void Clear() { Items.Clear(); }

        public SqliteParameter Add(SqliteParameter parameter)
        {
            int i = Items.FindIndex(p => p.ParameterName == parameter.ParameterName);
            if (i >= 0) Items[i] = parameter; else Items.Add(parameter);
            return parameter;
        }
    }
}
