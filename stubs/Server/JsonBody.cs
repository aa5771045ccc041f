// Stands in for the backend's request parsing: the JSON body the game posts (NetworkRequests sends a JSON object).
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

class JsonBody
{
    readonly JsonElement root;

    JsonBody(JsonElement root) { this.root = root; }

    public static async Task<JsonBody> Read(HttpRequest request)
    {
        string text = await new StreamReader(request.Body).ReadToEndAsync();
        return Parse(text) ?? new JsonBody(default);
    }

    /// <summary>The JSON object in the text; null if the text is not one.</summary>
    public static JsonBody Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        try
        {
            using (JsonDocument document = JsonDocument.Parse(text))
                return document.RootElement.ValueKind == JsonValueKind.Object ? new JsonBody(document.RootElement.Clone()) : null;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public JsonElement Get(string name)
    {
        return root.ValueKind == JsonValueKind.Object && root.TryGetProperty(name, out JsonElement e) ? e : default;
    }

    public string Str(string name)
    {
        JsonElement e = Get(name);
        switch (e.ValueKind)
        {
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Undefined: case JsonValueKind.Null: return null;
            default: return e.GetRawText();
        }
    }

    public long Long(string name, long fallback)
    {
        JsonElement e = Get(name);
        if (e.ValueKind == JsonValueKind.Number) return (long)e.GetDouble();
        return long.TryParse(Str(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : fallback;
    }
}
