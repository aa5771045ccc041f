// Stand-in for the Android SDK's persistent key/value DB: PersistentTable in <root>/PersistentData.db (schema of PersistentDBSandbox),
// answering in the record formats PersistentDB parses: "tag||key||type||value", several joined by "|||", a secure value as "key##value".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace AndroidStandIn
{
    public static class PersistentStore
    {
        const string Create = "CREATE TABLE IF NOT EXISTS PersistentTable (tag TEXT, key TEXT, value_str TEXT, type TEXT, value TEXT, "
            + "is_encrypted INTEGER, last_updated_ts INTEGER, PRIMARY KEY (tag, key))";

        static readonly object gate = new object();
        static SqliteConnection db;
        static string dbPath;

        public static void Set(string root, string tag, string[] keys, string[] values, string type, bool secure)
        {
            lock (gate)
            {
                SqliteConnection c = Open(root);
                using (SqliteTransaction tx = c.BeginTransaction())
                {
                    for (int i = 0; i < keys.Length; i++)
                        Run(c, tx, "INSERT OR REPLACE INTO PersistentTable (tag, key, value_str, type, value, is_encrypted, last_updated_ts) "
                            + "VALUES (@tag, @key, @str, @type, @value, @enc, @ts)",
                            "@tag", tag, "@key", keys[i], "@str", Readable(type, values[i]), "@type", type, "@value", values[i],
                            "@enc", secure ? 1 : 0, "@ts", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                    tx.Commit();
                }
            }
        }

        /// <summary>The records of the keys under the tag; asked as secure, each value comes back as "key##value".</summary>
        public static string Get(string root, string tag, string[] keys, bool secure)
        {
            var records = new List<string>();
            foreach (string key in keys)
                foreach (string[] row in Query(root, "SELECT key, type, value, is_encrypted FROM PersistentTable WHERE tag = @tag AND key = @key", "@tag", tag, "@key", key))
                    records.Add(Record(tag, row[0], row[1], secure ? row[0] + "##" + row[2] : row[2]));
            return string.Join("|||", records);
        }

        /// <summary>Every record under the tag; an encrypted one as "key##value".</summary>
        public static string GetTag(string root, string tag)
        {
            return string.Join("|||", Query(root, "SELECT key, type, value, is_encrypted FROM PersistentTable WHERE tag = @tag", "@tag", tag)
                .Select(r => Record(tag, r[0], r[1], r[3] == "1" ? r[0] + "##" + r[2] : r[2])));
        }

        /// <summary>The entries of the map: records stored under "key|entry", answered with the entry name as key.</summary>
        public static string GetMap(string root, string tag, string key)
        {
            return string.Join("|||", Query(root, "SELECT key, type, value, is_encrypted FROM PersistentTable WHERE tag = @tag AND substr(key, 1, @n) = @prefix",
                    "@tag", tag, "@n", key.Length + 1, "@prefix", key + "|")
                .Select(r => Record(tag, r[0].Substring(key.Length + 1), r[1], r[2])));
        }

        public static bool Has(string root, string tag, string key)
        {
            return Query(root, "SELECT key, type, value, is_encrypted FROM PersistentTable WHERE tag = @tag AND key = @key", "@tag", tag, "@key", key).Count > 0;
        }

        public static void Delete(string root, string tag, string key)
        {
            Execute(root, "DELETE FROM PersistentTable WHERE tag = @tag AND key = @key", "@tag", tag, "@key", key);
        }

        public static void DeleteMap(string root, string tag, string key)
        {
            Execute(root, "DELETE FROM PersistentTable WHERE tag = @tag AND substr(key, 1, @n) = @prefix", "@tag", tag, "@n", key.Length + 1, "@prefix", key + "|");
        }

        public static void DeleteTag(string root, string tag)
        {
            Execute(root, "DELETE FROM PersistentTable WHERE tag = @tag", "@tag", tag);
        }

        // Typed values as PersistentDB encodes them (Base64 of the bytes), for the SDK's own keys.
        public static void SetInt(string root, string tag, string key, int value)
        {
            Set(root, tag, new[] { key }, new[] { Convert.ToBase64String(BitConverter.GetBytes(value)) }, "int", false);
        }

        public static void SetBool(string root, string tag, string key, bool value)
        {
            Set(root, tag, new[] { key }, new[] { Convert.ToBase64String(BitConverter.GetBytes(value)) }, "boolean", false);
        }

        static string Record(string tag, string key, string type, string value)
        {
            return tag + "||" + key + "||" + type + "||" + value;
        }

        /// <summary>The value in plain text, for the value_str column.</summary>
        static string Readable(string type, string base64)
        {
            try
            {
                byte[] b = Convert.FromBase64String(base64);
                switch (type)
                {
                    case "string": return Encoding.UTF8.GetString(b);
                    case "int": return BitConverter.ToInt32(b, 0).ToString();
                    case "long": return BitConverter.ToInt64(b, 0).ToString();
                    case "float": return BitConverter.ToSingle(b, 0).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    case "boolean": return BitConverter.ToBoolean(b, 0) ? "true" : "false";
                    default: return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        static SqliteConnection Open(string root)
        {
            string path = Path.Combine(root, "PersistentData.db");
            if (db != null && dbPath == path) return db;
            db?.Dispose();
            Directory.CreateDirectory(root);
            db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            db.Open();
            dbPath = path;
            Run(db, null, Create);
            return db;
        }

        static void Execute(string root, string sql, params object[] parameters)
        {
            lock (gate) Run(Open(root), null, sql, parameters);
        }

        static List<string[]> Query(string root, string sql, params object[] parameters)
        {
            lock (gate)
            {
                var rows = new List<string[]>();
                using (SqliteCommand cmd = Command(Open(root), null, sql, parameters))
                using (SqliteDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        rows.Add(Enumerable.Range(0, r.FieldCount).Select(i => r.IsDBNull(i) ? "" : Convert.ToString(r.GetValue(i))).ToArray());
                return rows;
            }
        }

        internal static void Run(SqliteConnection c, SqliteTransaction tx, string sql, params object[] parameters)
        {
            using (SqliteCommand cmd = Command(c, tx, sql, parameters)) cmd.ExecuteNonQuery();
        }

        static SqliteCommand Command(SqliteConnection c, SqliteTransaction tx, string sql, object[] parameters)
        {
            SqliteCommand cmd = c.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = tx;
            for (int i = 0; i + 1 < parameters.Length; i += 2) cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            return cmd;
        }
    }
}
