// Stands in for the game backend's storage (identity, wallets, uploads, saved profiles, push tokens) and its settings:
// the identities (with their wallets) are kept in a JSON file when one is named, the rest in memory for the life of the server.
// Tests may change the settings at run time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

public class ApiState
{
    public class Identity
    {
        public string MMId;
        public string Secret;
        public Dictionary<string, string> ClientExt = new Dictionary<string, string>();
        public long[] Balances = new long[2];
        public string RewardToken;
        public string SnsToken;
        public string AdRewardDay;
        public int AdRewardsToday;
    }

    public class SavedProfile
    {
        public string Name;
        public string MMId;
        public long BuildVersion;
        public long LastUpdated;
        public string PersistentData;
        public string ConfigData;
        public string LedgerData;
    }

    /// <summary>The lowest app version allowed, answered by version/&lt;game&gt; (setting LUDO_MIN_VERSION, default "0").</summary>
    public string MinVersion = Environment.GetEnvironmentVariable("LUDO_MIN_VERSION") ?? "0";
    /// <summary>Coins a new wallet starts with (setting LUDO_START_BALANCE, default 1000).</summary>
    public long StartingBalance = ReadLong("LUDO_START_BALANCE", 1000);
    /// <summary>Ad rewards a player may take in a day (setting LUDO_AD_REWARD_LIMIT, default 10).</summary>
    public int AdRewardLimit = (int)ReadLong("LUDO_AD_REWARD_LIMIT", 10);
    /// <summary>The maintenance window in epoch seconds (setting LUDO_DOWNTIME = "warn,start,end", each absolute or "+seconds" from now); -1: none.</summary>
    public long DowntimeWarn = -1, DowntimeStart = -1, DowntimeEnd = -1;

    /// <summary>The JSON file that keeps the identities across restarts (setting LUDO_IDENTITY_FILE; the Host's server has one in its data folder); null: memory only.</summary>
    public readonly string IdentityFile;
    public readonly Dictionary<string, Identity> Identities = new Dictionary<string, Identity>();
    /// <summary>The last upload of each kind (DEBUGLOGS, LEDGER, PERSISTENTDB...) per mmid: base64 of the gzip file.</summary>
    public readonly Dictionary<string, string> Uploads = new Dictionary<string, string>();
    public readonly Dictionary<string, SavedProfile> Profiles = new Dictionary<string, SavedProfile>();

    static readonly JsonSerializerOptions Fields = new JsonSerializerOptions { IncludeFields = true };

    public ApiState(string identityFile = null)
    {
        IdentityFile = identityFile ?? Environment.GetEnvironmentVariable("LUDO_IDENTITY_FILE");
        if (File.Exists(IdentityFile))
            foreach (Identity id in JsonSerializer.Deserialize<List<Identity>>(File.ReadAllText(IdentityFile), Fields)) Identities[id.MMId] = id;
        string downtime = Environment.GetEnvironmentVariable("LUDO_DOWNTIME");
        if (!string.IsNullOrWhiteSpace(downtime))
        {
            string[] parts = downtime.Split(',');
            if (parts.Length == 3)
            {
                DowntimeWarn = EpochSeconds(parts[0]);
                DowntimeStart = EpochSeconds(parts[1]);
                DowntimeEnd = EpochSeconds(parts[2]);
            }
        }
    }

    public Identity Register()
    {
        lock (this)
        {
            var id = new Identity { MMId = Hex(12), Secret = Hex(16) };
            id.Balances[0] = StartingBalance;
            Identities[id.MMId] = id;
            Save();
            return id;
        }
    }

    /// <summary>The identity for an mmid and secret; an mmid this server has not seen (it forgot on restart) is taken as new. Null: wrong secret.</summary>
    public Identity Find(string mmid, string secret)
    {
        if (string.IsNullOrEmpty(mmid)) return null;
        lock (this)
        {
            if (Identities.TryGetValue(mmid, out Identity id)) return id.Secret == secret ? id : null;
            id = new Identity { MMId = mmid, Secret = secret };
            id.Balances[0] = StartingBalance;
            Identities[mmid] = id;
            Save();
            return id;
        }
    }

    /// <summary>Writes the identities to the file, after each change of one.</summary>
    public void Save()
    {
        if (IdentityFile == null) return;
        lock (this) File.WriteAllText(IdentityFile, JsonSerializer.Serialize(Identities.Values, Fields));
    }

    public static string Hex(int bytes)
    {
        return Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
    }

    public static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

    static long EpochSeconds(string text)
    {
        text = text.Trim();
        if (text.StartsWith("+")) return Now() + long.Parse(text.Substring(1), CultureInfo.InvariantCulture);
        return long.Parse(text, CultureInfo.InvariantCulture);
    }

    static long ReadLong(string name, long fallback)
    {
        return long.TryParse(Environment.GetEnvironmentVariable(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : fallback;
    }
}
