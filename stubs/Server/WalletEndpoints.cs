// Stands in for the Ludo wallet backend (WalletTaskTrigger): a balance per mmid and currency (coins start at StartingBalance),
// one-time tokens, rewards sent encrypted with the token, and the daily cap on ad rewards.
// The reward "data" is AesEncryptionWithKey.EncryptText(json, token): AES-256-CBC, PKCS7, key = SHA-256 of the token's UTF-8
// bytes (or the token's own UTF-8 bytes when they are 16, 24 or 32 long), text = base64(IV(16 bytes) + cipher text).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

public static class WalletEndpoints
{
    const string AdReward = "Available";

    public static void Map(WebApplication app)
    {
        ApiState state = StandInServer.State(app);

        app.MapPost("/ludo/wallet", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            ApiState.Identity id = state.Find(body.Str("mmid"), body.Str("mmsecret"));
            if (id == null) return SdkEndpoints.Fail("auth");
            lock (state) return Results.Json(new { success = true, wallets = Wallets(id) });
        });

        app.MapPost("/ludo/token", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            ApiState.Identity id = state.Find(body.Str("mmid"), body.Str("mmsecret"));
            if (id == null) return SdkEndpoints.Fail("auth");
            string token = ApiState.Hex(16);
            lock (state) id.RewardToken = token;
            state.Save();
            return Results.Json(new { success = true, token });
        });

        app.MapPost("/ludo/reward", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            ApiState.Identity id = state.Find(body.Str("mmid"), body.Str("mmsecret"));
            if (id == null) return SdkEndpoints.Fail("auth");
            lock (state)
            {
                string token = id.RewardToken;
                id.RewardToken = null;
                state.Save();
                if (token == null) return SdkEndpoints.Fail("no token");
                JsonBody reward = Decrypt(body.Str("data"), token);
                if (reward == null) return SdkEndpoints.Fail("bad payload");
                long amount = reward.Long("reward_amount", 0);
                long currency = reward.Long("currency_type", 0);
                string type = reward.Str("reward_type");
                if (amount <= 0 || currency < 0 || currency >= id.Balances.Length) return SdkEndpoints.Fail("bad reward");
                if (type == AdReward)
                {
                    CountToday(id);
                    if (id.AdRewardsToday >= state.AdRewardLimit) return SdkEndpoints.Fail("reached_limit");
                    id.AdRewardsToday++;
                }
                id.Balances[currency] += amount;
                state.Save();
                return Results.Json(new { success = true, wallets = Wallets(id) });
            }
        });

        app.MapPost("/ludo/reward_limit", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            ApiState.Identity id = state.Find(body.Str("mmid"), body.Str("mmsecret"));
            if (id == null) return SdkEndpoints.Fail("auth");
            lock (state)
            {
                CountToday(id);
                return Results.Json(new { success = true, reached_limit = id.AdRewardsToday >= state.AdRewardLimit });
            }
        });

        app.MapPost("/ludo/checkWalletExistence", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            if (state.Find(body.Str("mmid"), body.Str("mmsecret")) == null) return SdkEndpoints.Fail("auth");
            string player = body.Str("player_id") ?? "";
            lock (state) return Results.Json(new { success = true, walletExists = state.Identities.ContainsKey(player) });
        });
    }

    static Dictionary<string, object> Wallets(ApiState.Identity id)
    {
        var wallets = new Dictionary<string, object>();
        for (int c = 0; c < id.Balances.Length; c++)
            wallets[c.ToString()] = new Dictionary<string, object> { { "currency_type", c }, { "total", id.Balances[c] } };
        return wallets;
    }

    static void CountToday(ApiState.Identity id)
    {
        string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
        if (id.AdRewardDay == today) return;
        id.AdRewardDay = today;
        id.AdRewardsToday = 0;
    }

    /// <summary>The reward JSON inside the encrypted data; null if it does not decrypt with the token.</summary>
    static JsonBody Decrypt(string data, string token)
    {
        if (string.IsNullOrEmpty(data)) return null;
        byte[] raw;
        try { raw = Convert.FromBase64String(data); }
        catch (FormatException) { return null; }
        if (raw.Length < 32 || raw.Length % 16 != 0) return null;
        byte[] tokenBytes = Encoding.UTF8.GetBytes(token);
        var keys = new List<byte[]> { SHA256.HashData(tokenBytes) };
        if (tokenBytes.Length == 16 || tokenBytes.Length == 24 || tokenBytes.Length == 32) keys.Add(tokenBytes);
        foreach (byte[] key in keys)
        {
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = key;
                    byte[] iv = new byte[16];
                    Array.Copy(raw, iv, 16);
                    byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(raw, 16, raw.Length - 16), iv, PaddingMode.PKCS7);
                    JsonBody reward = JsonBody.Parse(Encoding.UTF8.GetString(plain));
                    if (reward != null) return reward;
                }
            }
            catch (CryptographicException) { }
        }
        return null;
    }
}
