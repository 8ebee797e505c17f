// Stands in for MiniJSON's Json class: JSON text <-> Dictionary<string,object> / List<object> / string / long / double / bool / null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Parses the first JSON value of the text (what follows it is ignored). Objects become
        /// Dictionary&lt;string,object&gt;, arrays List&lt;object&gt;, integers long, other numbers double.
        /// Throws JsonException on malformed text.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            var reader = new Utf8JsonReader(Encoding.UTF8.GetBytes(json));
            // Malformed text throws JsonException here, while MiniJSON returns null for it, for
            // example for an unclosed array.
            using (var doc = JsonDocument.ParseValue(ref reader))
                return Convert(doc.RootElement);
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) dict[p.Name] = Convert(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in e.EnumerateArray()) list.Add(Convert(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    var raw = e.GetRawText();
                    long l;
                    // MiniJSON takes the long branch whenever the text has no '.', but here 1e5 or
                    // an integer beyond the long range becomes a double.
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>Writes dictionaries as objects, other enumerables as arrays, numbers, booleans, strings and
        /// null as themselves; any other value is written as the string of its ToString().</summary>
        public static string Serialize(object obj)
        {
            var options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = true };
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                    Write(writer, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case char c: w.WriteStringValue(c.ToString()); break;
                case bool b: w.WriteBooleanValue(b); break;
                case sbyte _: case byte _: case short _: case ushort _: case int _: case long _:
                    w.WriteNumberValue(System.Convert.ToInt64(value)); break;
                case uint _: case ulong _:
                    w.WriteNumberValue(System.Convert.ToUInt64(value)); break;
                case float f:
                    if (float.IsNaN(f) || float.IsInfinity(f)) w.WriteNullValue(); else w.WriteNumberValue(f);
                    break;
                case double d:
                    if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteNullValue(); else w.WriteNumberValue(d);
                    break;
                case decimal m: w.WriteNumberValue(m); break;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        w.WritePropertyName(System.Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        Write(w, entry.Value);
                    }
                    w.WriteEndObject();
                    break;
                case IEnumerable items:
                    w.WriteStartArray();
                    foreach (var item in items) Write(w, item);
                    w.WriteEndArray();
                    break;
                default: w.WriteStringValue(value.ToString()); break;
            }
        }
    }
}
