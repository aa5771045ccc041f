// Stands in for the SDK backend under the base URL: ping (Date header), version/<game>, the MMAadhar identity, maintenance,
// voice-token and push-token calls, the dbGodsView uploads and saved profiles, and iap/validate (always unpaid).
// Each answer has the shape its caller in the game parses (NetworkRequests, ForceUpdateManager, AgoraHelper, ServerMaintenanceService,
// GCMController, FileUploader, SaveAndLoadManager, IAPHelper).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

public static class SdkEndpoints
{
    public static void Map(WebApplication app)
    {
        ApiState state = StandInServer.State(app);

        // ConnectivityManager: any 200 answer; NetworkRequests reads the Date header (Kestrel sends one with every answer).
        app.MapPost("/ping", () => Results.Text("pong"));

        // ForceUpdateManager, Bootstrap: the body is the minimum version, whose major part is compared with the app's.
        app.MapPost("/version/{game}", (string game) => Results.Text(state.MinVersion));

        // Identity for a new client (MMAadharClient is missing from the code): a new mmid and secret.
        app.MapPost("/mmaadhar/register", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            ApiState.Identity id = state.Register();
            lock (state) SetClientExt(id, body.Get("client_ext"));
            return Results.Json(new { success = true, mmid = id.MMId, mmsecret = id.Secret });
        });

        // Whether an mmid and secret go together.
        app.MapPost("/mmaadhar/validate", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            return Results.Json(new { success = true, valid = state.Find(body.Str("mmid"), body.Str("mmsecret")) != null });
        });

        // The device profile ("client_ext") the client appends to, e.g. amplitude_device_id.
        app.MapPost("/mmaadhar/client_ext", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            ApiState.Identity id = state.Find(body.Str("mmid"), body.Str("mmsecret"));
            if (id == null) return Fail("auth");
            lock (state) SetClientExt(id, body.Get("client_ext"));
            return Results.Json(new { success = true });
        });

        // ServerMaintenanceService: the downtime window in epoch seconds (-1: none).
        app.MapPost("/mmaadhar/server_side_maintenence/get_values", () => Results.Json(new
        {
            success = true,
            downtime_warn = state.DowntimeWarn,
            downtime_start = state.DowntimeStart,
            downtime_end = state.DowntimeEnd
        }));

        // AgoraHelper: a voice-channel token for the session.
        app.MapPost("/mmaadhar/agora/ac_token", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            if (state.Find(body.Str("mmid"), body.Str("mmsecret")) == null) return Fail("auth");
            return Results.Json(new { success = true, token = "ac-" + body.Str("session_id") + "-" + ApiState.Hex(8) });
        });

        // GCMController: registers the push token; answers the endpoint's hash.
        app.MapPost("/mmaadhar/getSnsId", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            ApiState.Identity id = state.Find(body.Str("mm_id"), body.Str("mm_secret"));
            string token = body.Str("token");
            if (id == null || string.IsNullOrEmpty(token)) return Fail("auth");
            lock (state) id.SnsToken = token;
            string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(body.Str("platform") + ":" + token))).ToLowerInvariant();
            return Results.Json(new { success = true, data = new Dictionary<string, object> { { "sns_endpoint_arn_sha256", hash } } });
        });

        // FileUploader: the gzip'd log, ledger or persistent DB in base64; the last of each kind is kept.
        app.MapPost("/dbGodsView/upload", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            string data = body.Str("data");
            if (state.Find(body.Str("mmid"), body.Str("mmsecret")) == null || !IsBase64(data)) return Fail("bad upload");
            lock (state) state.Uploads[body.Str("mmid") + "/" + body.Str("type")] = data;
            return Results.Json(new { success = true });
        });

        // SaveAndLoadManager: debug profiles saved by name, listed, and loaded back (the CoMa DB comes back as "comadata").
        app.MapPost("/dbGodsView/saveprofiledata", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            string name = body.Str("savename");
            if (state.Find(body.Str("mmid"), body.Str("mmsecret")) == null || string.IsNullOrEmpty(name)) return Fail("bad profile");
            var profile = new ApiState.SavedProfile
            {
                Name = name,
                MMId = body.Str("mmid"),
                BuildVersion = body.Long("build_version", 0),
                LastUpdated = ApiState.Now(),
                PersistentData = body.Str("persistentdata"),
                ConfigData = body.Str("configdata"),
                LedgerData = body.Str("ledgerdata")
            };
            lock (state) state.Profiles[name] = profile;
            return Results.Json(new { success = true });
        });

        app.MapPost("/dbGodsView/getsavedprofiles", () =>
        {
            List<Dictionary<string, object>> list;
            lock (state)
                list = state.Profiles.Values.OrderBy(p => p.Name).Select(p => new Dictionary<string, object>
                {
                    { "profilename", p.Name },
                    { "buildversion", p.BuildVersion },
                    { "lastupdatedtime", p.LastUpdated }
                }).ToList();
            return Results.Json(new { success = true, data = list });
        });

        app.MapPost("/dbGodsView/getsavedprofiledata", async (HttpRequest request) =>
        {
            JsonBody body = await JsonBody.Read(request);
            ApiState.SavedProfile p;
            lock (state) state.Profiles.TryGetValue(body.Str("savename") ?? "", out p);
            if (p == null) return Fail("no such profile");
            return Results.Json(new
            {
                success = true,
                data = new Dictionary<string, object> { { "persistentdata", p.PersistentData }, { "comadata", p.ConfigData }, { "ledgerdata", p.LedgerData } }
            });
        });

        // IAPHelper: no purchase is ever valid here.
        app.MapPost("/iap/validate", () => Results.Json(new { success = false, error_code = "unpaid" }));
    }

    public static IResult Fail(string error)
    {
        return Results.Json(new { success = false, error });
    }

    static void SetClientExt(ApiState.Identity id, JsonElement ext)
    {
        if (ext.ValueKind != JsonValueKind.Object) return;
        foreach (JsonProperty p in ext.EnumerateObject()) id.ClientExt[p.Name] = p.Value.GetRawText();
    }

    static bool IsBase64(string data)
    {
        if (string.IsNullOrEmpty(data)) return false;
        var buffer = new byte[data.Length];
        return Convert.TryFromBase64String(data, buffer, out _);
    }
}
