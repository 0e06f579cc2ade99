// Stand-in for MiniJSON (the Unity community JSON helper), handing the parsing and writing on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Parses a JSON text into Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double,
        /// bool or null. Malformed text gives null, as MiniJSON does.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    if (!reader.Read())
                    {
                        return null;
                    }
                    object result = ReadValue(reader);
                    // Unlike MiniJSON, which returns the first value it parses and ignores
                    // anything after it, this stub gives null when more text follows.
                    if (reader.Read())
                    {
                        // Text after the first value is not JSON.
                        return null;
                    }
                    return result;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ReadValue(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    var dict = new Dictionary<string, object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                    {
                        string key = (string)reader.Value;
                        reader.Read();
                        dict[key] = ReadValue(reader);
                    }
                    return dict;
                case JsonToken.StartArray:
                    var list = new List<object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        list.Add(ReadValue(reader));
                    }
                    return list;
                case JsonToken.Integer:
                    if (reader.Value is long)
                    {
                        return reader.Value;
                    }
                    // Integers beyond long come back as doubles, like MiniJSON's fallback parse.
                    return double.Parse(reader.Value.ToString(), CultureInfo.InvariantCulture);
                case JsonToken.Float:
                    return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.String:
                case JsonToken.Boolean:
                    return reader.Value;
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return null;
                default:
                    throw new JsonReaderException("Unexpected token " + reader.TokenType);
            }
        }

        /// <summary>
        /// Writes dictionaries as objects, lists as arrays, numbers as JSON numbers, bools and null as
        /// themselves, and anything else as the string of its ToString(), as MiniJSON does.
        /// </summary>
        public static string Serialize(object obj)
        {
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text))
            {
                WriteValue(writer, obj);
            }
            return text.ToString();
        }

        private static void WriteValue(JsonTextWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNull();
            }
            else if (value is string)
            {
                writer.WriteValue((string)value);
            }
            else if (value is bool)
            {
                writer.WriteValue((bool)value);
            }
            else if (value is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WritePropertyName(entry.Key.ToString());
                    WriteValue(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IList)
            {
                writer.WriteStartArray();
                foreach (object item in (IList)value)
                {
                    WriteValue(writer, item);
                }
                writer.WriteEndArray();
            }
            else if (value is char)
            {
                writer.WriteValue(value.ToString());
            }
            else if (value is float)
            {
                writer.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is int || value is uint || value is long || value is sbyte
                     || value is byte || value is short || value is ushort || value is ulong)
            {
                writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (value is double || value is decimal)
            {
                writer.WriteRawValue(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteValue(value.ToString());
            }
        }
    }
}
