// Stand-in for the Android SDK's CoMa sync: fetches the config from the stand-in server ({LUDO_SERVER}/coma/config), writes it to
// ConfigTable in <root>/ConfigData.db (the schema CoMaClient reads) and reports through PersistentDB key "coma_sync_status" (tag "coma_load_op").
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace AndroidStandIn
{
    public static class ComaSync
    {
        // The int values written for CoMaSyncStatus and CoMaAssetDownloadStatus (the project's enums must use the same numbers).
        public const int SyncProgress = 0, SyncSuccess = 1, SyncFailed = 2;
        public const int AssetsNotStarted = 0, AssetsProgress = 1, AssetsSuccess = 2, AssetsFailed = 3;
        public const string Tag = "coma_load_op";

        const string Create = "CREATE TABLE IF NOT EXISTS ConfigTable (tag TEXT NOT NULL, key TEXT NOT NULL, type TEXT NOT NULL, "
            + "default_value TEXT NOT NULL, exp_value TEXT NOT NULL, config_version INTEGER NOT NULL, exp_start_ts INTEGER NOT NULL, "
            + "exp_end_ts INTEGER NOT NULL, last_updated_ts INTEGER, min_build_version INTEGER NOT NULL DEFAULT 0, PRIMARY KEY (tag, key))";

        /// <summary>Makes ConfigData.db with its table, as the SDK does at app start (CoMaClient opens it and never creates the table).</summary>
        public static void EnsureConfigDb(string root)
        {
            using (SqliteConnection c = Open(root)) PersistentStore.Run(c, null, Create);
        }

        public static void Trigger(string root, int timeoutMillis)
        {
            PersistentStore.SetInt(root, Tag, "coma_sync_status", SyncProgress);
            PersistentStore.SetBool(root, Tag, "need_to_download_assets", false);
            string server = Environment.GetEnvironmentVariable("LUDO_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                Debug.LogWarning("Android: CoMa sync failed: no server (LUDO_SERVER is not set)");
                PersistentStore.SetInt(root, Tag, "coma_sync_status", SyncFailed);
                return;
            }
            string url = server.TrimEnd('/') + "/coma/config";
            Task.Run(async () =>
            {
                try
                {
                    using (var http = new HttpClient { Timeout = TimeSpan.FromMilliseconds(Math.Max(timeoutMillis, 10000)) })
                    {
                        string json = await http.GetStringAsync(url);
                        int rows = Write(root, json);
                        Debug.Log("Android: CoMa sync done, " + rows + " config rows from " + url);
                        PersistentStore.SetInt(root, Tag, "coma_sync_status", SyncSuccess);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Android: CoMa sync failed: " + e.Message);
                    PersistentStore.SetInt(root, Tag, "coma_sync_status", SyncFailed);
                }
            });
        }

        /// <summary>
        /// Replaces ConfigTable with the document's rows. Values are stored as ComaInMemDB reads them back:
        /// Base64(UTF-8(value with each character XOR-ed with the key's characters in turn)), the inverse of CustomEncryption.Decrypt.
        /// </summary>
        internal static int Write(string root, string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            using (SqliteConnection c = Open(root))
            {
                PersistentStore.Run(c, null, Create);
                JsonElement top = doc.RootElement;
                long version = Long(top, "config_version", 1);
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                int count = 0;
                using (SqliteTransaction tx = c.BeginTransaction())
                {
                    PersistentStore.Run(c, tx, "DELETE FROM ConfigTable");
                    foreach (JsonElement row in top.GetProperty("configs").EnumerateArray())
                    {
                        string exp = Text(row, "exp_value");
                        PersistentStore.Run(c, tx, "INSERT OR REPLACE INTO ConfigTable (tag, key, type, default_value, exp_value, config_version, "
                            + "exp_start_ts, exp_end_ts, last_updated_ts, min_build_version) VALUES (@tag, @key, @type, @default, @exp, @version, @start, @end, @now, @mbv)",
                            "@tag", Text(row, "tag"), "@key", Text(row, "key"), "@type", Text(row, "type"),
                            "@default", Encode(Text(row, "default_value"), Text(row, "key")), "@exp", exp == "" ? "" : Encode(exp, Text(row, "key")),
                            "@version", Long(row, "config_version", version), "@start", Long(row, "exp_start_ts", 0), "@end", Long(row, "exp_end_ts", 0),
                            "@now", now, "@mbv", Long(row, "min_build_version", 0));
                        count++;
                    }
                    tx.Commit();
                }
                return count;
            }
        }

        static string Encode(string value, string key)
        {
            char[] cipher = value.ToCharArray();
            for (int i = 0; key.Length > 0 && i < cipher.Length; i++)
                cipher[i] = (char)(cipher[i] ^ key[i % key.Length]);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(cipher));
        }

        static string Text(JsonElement row, string name)
        {
            return row.TryGetProperty(name, out JsonElement v) && v.ValueKind != JsonValueKind.Null ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : "";
        }

        static long Long(JsonElement row, string name, long fallback)
        {
            return row.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt64() : fallback;
        }

        static SqliteConnection Open(string root)
        {
            Directory.CreateDirectory(root);
            var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(root, "ConfigData.db"), Pooling = false }.ToString());
            c.Open();
            return c;
        }
    }
}
