// Stand-in for the MiniJSON plug-in (JSON to and from plain .NET values, handed on to Newtonsoft.Json); it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace MiniJSON
{
    public static class Json
    {
        // Objects become Dictionary<string, object>, arrays List<object>, whole numbers long, other
        // numbers double; text that is not JSON gives null.
        public static object Deserialize(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            try
            {
                using var reader = new JsonTextReader(new StringReader(json))
                {
                    DateParseHandling = DateParseHandling.None,
                    FloatParseHandling = FloatParseHandling.Double,
                };
                if (!reader.Read()) return null;
                object value = ReadValue(reader);
                // Text after the first value makes the result null here, whereas MiniJSON returns
                // the first value it parses and ignores whatever follows.
                return reader.Read() ? null : value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        static object ReadValue(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    var dict = new Dictionary<string, object>();
                    while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
                    {
                        string key = (string)reader.Value;
                        if (!reader.Read()) throw new JsonReaderException("Unexpected end");
                        dict[key] = ReadValue(reader);
                    }
                    if (reader.TokenType != JsonToken.EndObject) throw new JsonReaderException("Unexpected end");
                    return dict;
                case JsonToken.StartArray:
                    var list = new List<object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray) list.Add(ReadValue(reader));
                    if (reader.TokenType != JsonToken.EndArray) throw new JsonReaderException("Unexpected end");
                    return list;
                case JsonToken.Integer:
                    return reader.Value is BigInteger big ? (object)(double)big : Convert.ToInt64(reader.Value);
                case JsonToken.Float:
                    return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.String:
                case JsonToken.Boolean:
                    return reader.Value;
                case JsonToken.Null:
                    return null;
                default:
                    throw new JsonReaderException("Unexpected token " + reader.TokenType);
            }
        }

        // Writes dictionaries (keys as text), lists, strings, numbers, bools and null; enums as their
        // numbers; any other value as its ToString() text.
        public static string Serialize(object obj)
        {
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text)) Write(writer, obj);
            return text.ToString();
        }

        static void Write(JsonTextWriter writer, object value)
        {
            switch (value)
            {
                case null: writer.WriteNull(); break;
                case string s: writer.WriteValue(s); break;
                case bool b: writer.WriteValue(b); break;
                case char c: writer.WriteValue(c.ToString()); break;
                // Enums are written as their numbers here, whereas MiniJSON writes an enum through
                // its ToString() as a quoted name.
                case Enum e: writer.WriteRawValue(Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture)); break;
                case float f: writer.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: writer.WriteRawValue(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case decimal m: writer.WriteRawValue(Convert.ToDouble(m).ToString("R", CultureInfo.InvariantCulture)); break;
                case sbyte or byte or short or ushort or int or uint or long or ulong:
                    writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture)); break;
                case IDictionary dict:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        writer.WritePropertyName(entry.Key.ToString());
                        Write(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case IEnumerable items:
                    writer.WriteStartArray();
                    foreach (var item in items) Write(writer, item);
                    writer.WriteEndArray();
                    break;
                default: writer.WriteValue(value.ToString()); break;
            }
        }
    }
}
