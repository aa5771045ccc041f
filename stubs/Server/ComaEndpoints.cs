// Stand-in for the CoMa config service: GET /coma/config answers the config document the Android stand-in's CoMa sync writes to ConfigData.db.
// The document comes from the JSON file named by LUDO_COMA_CONFIG, else from the default, coma-config.json beside this file: the keys
// the game reads at start and on its screens, and the English texts of the screens (tag lang_eng; Hindi texts fall back to English).
// Shape: { "config_version": 1, "configs": [ { "tag", "key", "type", "default_value", "exp_value", "exp_start_ts", "exp_end_ts",
// "min_build_version" } ] }; values are CoMa text ("true", "30", "[a;b]"). A file may give a value as a JSON number, bool or array
// and may leave out any field but key, type and default_value: the answer is normalised.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

public static class ComaEndpoints
{
    /// <summary>The default config: coma-config.json beside this file, copied next to the program.</summary>
    public static readonly string DefaultFile = Path.Combine(AppContext.BaseDirectory, "coma-config.json");

    public static void Map(WebApplication app)
    {
        app.MapGet("/coma/config", () => Results.Text(Document().ToJsonString(), "application/json"));
    }

    static JsonObject Document()
    {
        string file = Environment.GetEnvironmentVariable("LUDO_COMA_CONFIG");
        if (string.IsNullOrEmpty(file)) file = DefaultFile;
        JsonObject source = JsonNode.Parse(File.ReadAllText(file)).AsObject();

        long version = Number(source["config_version"], 1);
        var rows = new JsonArray();
        foreach (JsonNode row in source["configs"]?.AsArray() ?? new JsonArray())
            rows.Add(new JsonObject
            {
                ["tag"] = Text(row["tag"]),
                ["key"] = Text(row["key"]),
                ["type"] = Text(row["type"]),
                ["default_value"] = Text(row["default_value"]),
                ["exp_value"] = Text(row["exp_value"]),
                ["config_version"] = Number(row["config_version"], version),
                ["exp_start_ts"] = Number(row["exp_start_ts"], 0),
                ["exp_end_ts"] = Number(row["exp_end_ts"], 0),
                ["min_build_version"] = Number(row["min_build_version"], 0),
            });
        return new JsonObject { ["config_version"] = version, ["configs"] = rows };
    }

    /// <summary>A value in CoMa's text form: strings as they are, arrays as "[a;b]", numbers and booleans as written.</summary>
    static string Text(JsonNode node)
    {
        if (node == null) return "";
        if (node is JsonArray array) return "[" + string.Join(";", array.Select(Text)) + "]";
        if (node.GetValueKind() == JsonValueKind.String) return node.GetValue<string>();
        return node.ToJsonString();
    }

    static long Number(JsonNode node, long fallback)
    {
        return node != null && node.GetValueKind() == JsonValueKind.Number ? long.Parse(node.ToJsonString(), CultureInfo.InvariantCulture) : fallback;
    }
}
