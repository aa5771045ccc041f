// Stand-in for BestHTTP.JSON.Json, on System.Text.Json with BestHTTP's shapes: objects decode to Dictionary<string, object>,
// arrays to List<object>, numbers to double, true/false to bool, null to null; text that is not JSON decodes to null.
// Encode writes dictionaries, lists and arrays, strings, numbers (enums too, as BestHTTP does for value types) and bools; any other value as its ToString() text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace BestHTTP.JSON
{
    public static class Json
    {
        public static object Decode(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                    return ToObject(document.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Encode(object json)
        {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(writer, json);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var map = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) map[p.Name] = ToObject(p.Value);
                    return map;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        static void Write(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    return;
                case string s:
                    writer.WriteStringValue(s);
                    return;
                case bool b:
                    writer.WriteBooleanValue(b);
                    return;
                case IDictionary map:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in map)
                    {
                        writer.WritePropertyName(Convert.ToString(entry.Key, System.Globalization.CultureInfo.InvariantCulture));
                        Write(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    return;
                case IEnumerable items:
                    writer.WriteStartArray();
                    foreach (object item in items) Write(writer, item);
                    writer.WriteEndArray();
                    return;
                case char c:
                    writer.WriteStringValue(c.ToString());
                    return;
                case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
                    writer.WriteNumberValue(Convert.ToInt64(value));
                    return;
                case ulong u:
                    writer.WriteNumberValue(u);
                    return;
                case Enum _: // a value type: BestHTTP writes it as its number
                    writer.WriteNumberValue(Convert.ToInt64(value));
                    return;
                case float _: case double _: case decimal _:
                    double d = Convert.ToDouble(value);
                    if (double.IsNaN(d) || double.IsInfinity(d)) writer.WriteNullValue();
                    else writer.WriteNumberValue(d);
                    return;
                default:
                    writer.WriteStringValue(value.ToString());
                    return;
            }
        }
    }
}
