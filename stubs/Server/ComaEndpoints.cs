// Stand-in for the CoMa config service: GET /coma/config answers the config document the Android stand-in's CoMa sync writes to ConfigData.db.
// The document comes from the JSON file named by LUDO_COMA_CONFIG (same shape), else from the small built-in default below.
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
    // tag, key, type, default value: the keys the game reads at start and on its first screens.
    static readonly string[][] Defaults =
    {
        new[] { "", "diwali_active", "bool", "false" },
        new[] { "", "kill_switch_for_ftue", "bool", "false" },
        new[] { "", "active_languages", "string[]", "[lang_eng;lang_hind]" },
        new[] { "", "default_lang", "string", "lang_eng" },
        new[] { "lang_eng", "LANGUAGE", "string", "English" },
        new[] { "lang_hind", "LANGUAGE", "string", "हिंदी" },
        new[] { "modes", "active_modes", "string[]", "[classic;cricket]" },
        new[] { "choices", "active_choices", "string[]", "[private;online;computer;local]" },
        new[] { "", "is_four_player", "bool", "true" },
        new[] { "", "default_player_choice", "string", "4P" },
        new[] { "", "match_making_timer", "long", "30" },
        new[] { "", "resume_waiting_time", "long", "60" },
        new[] { "", "private_code_timer", "long", "300" },
        new[] { "", "rematch_2P", "bool", "true" },
        new[] { "voice_chat", "is_chat_enabled", "bool", "true" },
        new[] { "", "ac_linger_duration", "long", "20" },
        new[] { "first_launch", "first_launch_reward", "long", "200" },
        new[] { "", "share_code_title", "string", "Ludo private room" },
        new[] { "", "share_code_body", "string", "Join my {mode} Ludo room with the code {code}" },
        new[] { "", "share_code_chooser_text", "string", "Share the room code" },
        new[] { "", "App_share_link_body", "string", "Play Ludo with me" },
        new[] { "", "feedback_mail", "string", "feedback@ludo.invalid" },
        new[] { "", "feedback_subject", "string", "Ludo feedback" },
        new[] { "", "feedback_body", "string", "" },
    };

    public static void Map(WebApplication app)
    {
        app.MapGet("/coma/config", () => Results.Text(Document().ToJsonString(), "application/json"));
    }

    static JsonObject Document()
    {
        string file = Environment.GetEnvironmentVariable("LUDO_COMA_CONFIG");
        JsonObject source = string.IsNullOrEmpty(file)
            ? new JsonObject
            {
                ["config_version"] = 1,
                ["configs"] = new JsonArray(Defaults.Select(d => (JsonNode)new JsonObject
                {
                    ["tag"] = d[0], ["key"] = d[1], ["type"] = d[2], ["default_value"] = d[3]
                }).ToArray())
            }
            : JsonNode.Parse(File.ReadAllText(file)).AsObject();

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
