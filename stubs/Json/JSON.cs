// Stand-in for the outside JSON parser that the code names Json.Parser.JSON: the text is parsed by
// System.Text.Json into fields (objects as JSON, arrays as List<object>, numbers as long or double).
// A missing key reads as 0, "", an empty array or an empty JSON; a value that does not convert throws.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace Json.Parser
{
    public class JSON
    {
        Dictionary<string, object> _fields = new Dictionary<string, object>();

        public Dictionary<string, object> fields { get { return _fields; } }

        /// <summary>Text of the object; setting it parses the text, and bad text leaves no field.</summary>
        public string serialized
        {
            get { return JsonSerializer.Serialize(Plain(this)); }
            set
            {
                _fields = new Dictionary<string, object>();
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(value))
                        if (doc.RootElement.ValueKind == JsonValueKind.Object)
                            _fields = ((JSON)Read(doc.RootElement))._fields;
                }
                catch (JsonException) { }
            }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSON o = new JSON();
                    foreach (JsonProperty p in e.EnumerateObject()) o._fields[p.Name] = Read(p.Value);
                    return o;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement i in e.EnumerateArray()) l.Add(Read(i));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        static object Plain(object v)
        {
            if (v is JSON j) { Dictionary<string, object> d = new Dictionary<string, object>(); foreach (KeyValuePair<string, object> p in j._fields) d[p.Key] = Plain(p.Value); return d; }
            if (v is List<object> l) return l.ConvertAll(Plain);
            return v;
        }

        static T Convert<T>(object v)
        {
            if (v is T t) return t;
            if (typeof(T) == typeof(JSON)) throw new InvalidCastException("not a JSON object");
            if (typeof(T) == typeof(string)) return (T)(object)System.Convert.ToString(v, CultureInfo.InvariantCulture);
            return (T)System.Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        }

        public int ToInt(string key) { return _fields.TryGetValue(key, out object v) ? Convert<int>(v) : 0; }
        public uint ToUInt32(string key) { return _fields.TryGetValue(key, out object v) ? Convert<uint>(v) : 0u; }
        public float ToFloat(string key) { return _fields.TryGetValue(key, out object v) ? Convert<float>(v) : 0f; }
        public string ToString(string key) { return _fields.TryGetValue(key, out object v) && v != null ? Convert<string>(v) : ""; }
        public JSON ToJSON(string key) { return _fields.TryGetValue(key, out object v) && v != null ? Convert<JSON>(v) : new JSON(); }

        public T[] ToArray<T>(string key)
        {
            if (!_fields.TryGetValue(key, out object v) || v == null) return new T[0];
            if (!(v is List<object> l)) throw new InvalidCastException(key + " is not an array");
            return l.ConvertAll(Convert<T>).ToArray();
        }
    }
}
