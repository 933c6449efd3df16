// Stand-in for the LitJson library as the modules' callers use it (not LitJson's code).
// The served LitJson 0.19.0 throws on a missing key and its ToString() of an object or array is not JSON,
// while the callers test d["key"] != null and parse x.ToString() again; this stand-in keeps the callers'
// semantics: a missing key reads as null and ToString() of an object or array is its JSON text.
// Parsing is handed on to System.Text.Json; mapping to and from the callers' classes uses their public
// fields and properties, by exact name. A class with no parameterless constructor is made without running one, as
// the app's script runtime makes the modules' classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace LitJson
{
    /// <summary>
    /// JsonData holds one JSON value as a typed scalar, a string-keyed dictionary or a list, and an
    /// untyped instance becomes an object or array on its first keyed or indexed use. JsonWriter
    /// renders such values, and the members of the callers' objects, as text. JsonMapper parses
    /// text into JsonData through System.Text.Json and maps JsonData onto the callers' types.
    /// </summary>
    public enum JsonType { None, Object, Array, String, Int, Long, Double, Boolean }

    public class JsonException : Exception
    {
        public JsonException(string message) : base(message) { }
        public JsonException(string message, Exception inner) : base(message, inner) { }
    }

    public class JsonData : IEnumerable, IEquatable<JsonData>
    {
        JsonType _type;
        object _value;
        Dictionary<string, JsonData> _object;
        List<JsonData> _array;

        public JsonData() { }
        public JsonData(bool b) { _type = JsonType.Boolean; _value = b; }
        public JsonData(int i) { _type = JsonType.Int; _value = i; }
        public JsonData(long l) { _type = JsonType.Long; _value = l; }
        public JsonData(double d) { _type = JsonType.Double; _value = d; }
        public JsonData(string s) { _type = JsonType.String; _value = s; }
        public JsonData(object o)
        {
            switch (o)
            {
                case bool b: _type = JsonType.Boolean; _value = b; break;
                case int i: _type = JsonType.Int; _value = i; break;
                case long l: _type = JsonType.Long; _value = l; break;
                case double d: _type = JsonType.Double; _value = d; break;
                case string s: _type = JsonType.String; _value = s; break;
                default: throw new ArgumentException("Unable to wrap the given object with JsonData");
            }
        }

        public bool IsObject => _type == JsonType.Object;
        public bool IsArray => _type == JsonType.Array;
        public bool IsString => _type == JsonType.String;
        public bool IsInt => _type == JsonType.Int;
        public bool IsLong => _type == JsonType.Long;
        public bool IsDouble => _type == JsonType.Double;
        public bool IsBoolean => _type == JsonType.Boolean;
        public JsonType GetJsonType() => _type;
        public void SetJsonType(JsonType type)
        {
            if (_type == type) return;
            _type = type;
            _value = null;
            _object = type == JsonType.Object ? new Dictionary<string, JsonData>() : null;
            _array = type == JsonType.Array ? new List<JsonData>() : null;
        }

        Dictionary<string, JsonData> Obj
        {
            get
            {
                if (_type == JsonType.None) SetJsonType(JsonType.Object);
                if (_type != JsonType.Object) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
                return _object;
            }
        }
        List<JsonData> Arr
        {
            get
            {
                if (_type == JsonType.None) SetJsonType(JsonType.Array);
                if (_type != JsonType.Array) throw new InvalidOperationException("Instance of JsonData is not a list");
                return _array;
            }
        }

        /// <summary>A missing key reads as null.</summary>
        public JsonData this[string key]
        {
            get => Obj.TryGetValue(key, out var v) ? v : null;
            set => Obj[key] = value;
        }
        public JsonData this[int index]
        {
            get => _type == JsonType.Object ? _object.Values.ElementAt(index) : Arr[index];
            set { if (_type == JsonType.Object) _object[_object.Keys.ElementAt(index)] = value; else Arr[index] = value; }
        }
        /// <summary>
        /// An unset or scalar value counts as 0 here, whereas LitJson throws
        /// InvalidOperationException when Count is read on a value that is neither an object nor an
        /// array.
        /// </summary>
        public int Count => _type == JsonType.Object ? _object.Count : _type == JsonType.Array ? _array.Count : 0;
        public ICollection<string> Keys => Obj.Keys;
        public bool ContainsKey(string key) => Obj.ContainsKey(key);
        public int Add(object value) { Arr.Add(ToJsonData(value)); return _array.Count - 1; }
        public bool Remove(object obj) => _type == JsonType.Object ? _object.Remove((string)obj) : Arr.Remove(ToJsonData(obj));
        public void Clear() { if (_type == JsonType.Object) _object.Clear(); else if (_type == JsonType.Array) _array.Clear(); }

        static JsonData ToJsonData(object o) => o == null ? null : o as JsonData ?? new JsonData(o);

        public IEnumerator GetEnumerator()
        {
            if (_type == JsonType.Object) return _object.GetEnumerator();
            return Arr.GetEnumerator();
        }

        public static implicit operator JsonData(bool b) => new JsonData(b);
        public static implicit operator JsonData(int i) => new JsonData(i);
        public static implicit operator JsonData(long l) => new JsonData(l);
        public static implicit operator JsonData(double d) => new JsonData(d);
        public static implicit operator JsonData(string s) => new JsonData(s);
        public static explicit operator bool(JsonData d) => d._type == JsonType.Boolean ? (bool)d._value : throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
        public static explicit operator double(JsonData d) => d._type == JsonType.Double || d._type == JsonType.Int || d._type == JsonType.Long ? Convert.ToDouble(d._value) : throw new InvalidCastException("Instance of JsonData doesn't hold a double");
        public static explicit operator int(JsonData d) => d._type == JsonType.Int || d._type == JsonType.Long ? Convert.ToInt32(d._value) : throw new InvalidCastException("Instance of JsonData doesn't hold an int");
        public static explicit operator long(JsonData d) => d._type == JsonType.Int || d._type == JsonType.Long ? Convert.ToInt64(d._value) : throw new InvalidCastException("Instance of JsonData doesn't hold a long");
        public static explicit operator string(JsonData d) => d?._type == JsonType.String ? (string)d._value : throw new InvalidCastException("Instance of JsonData doesn't hold a string");

        public bool Equals(JsonData other) => other != null && ToJson() == other.ToJson();
        public override bool Equals(object obj) => obj is JsonData d && Equals(d);
        public override int GetHashCode() => ToJson().GetHashCode();

        public string ToJson()
        {
            var w = new JsonWriter();
            ToJson(w);
            return w.ToString();
        }
        public void ToJson(JsonWriter writer) { writer.WriteData(this); }

        /// <summary>Scalars give their value; objects and arrays give their JSON text.</summary>
        public override string ToString()
        {
            switch (_type)
            {
                case JsonType.String: return (string)_value;
                case JsonType.Int:
                case JsonType.Long: return Convert.ToString(_value, CultureInfo.InvariantCulture);
                case JsonType.Double: return ((double)_value).ToString("R", CultureInfo.InvariantCulture);
                case JsonType.Boolean: return (bool)_value ? "True" : "False";
                case JsonType.Object:
                case JsonType.Array: return ToJson();
                default: return "";
            }
        }

        internal object Scalar => _value;

        internal static JsonData FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var o = new JsonData();
                    o.SetJsonType(JsonType.Object);
                    foreach (var p in e.EnumerateObject()) o._object[p.Name] = FromElement(p.Value);
                    return o;
                case JsonValueKind.Array:
                    var a = new JsonData();
                    a.SetJsonType(JsonType.Array);
                    foreach (var item in e.EnumerateArray()) a._array.Add(FromElement(item));
                    return a;
                case JsonValueKind.String: return new JsonData(e.GetString());
                case JsonValueKind.Number:
                    if (e.TryGetInt32(out var i)) return new JsonData(i);
                    if (e.TryGetInt64(out var l)) return new JsonData(l);
                    return new JsonData(e.GetDouble());
                case JsonValueKind.True: return new JsonData(true);
                case JsonValueKind.False: return new JsonData(false);
                default: return null;
            }
        }
    }

    public class JsonWriter
    {
        int _indent;
        bool _hasValue;
        public JsonWriter() : this(new StringWriter(CultureInfo.InvariantCulture)) { }
        public JsonWriter(StringBuilder sb) : this(new StringWriter(sb, CultureInfo.InvariantCulture)) { }
        public JsonWriter(TextWriter writer) { TextWriter = writer; }
        public bool PrettyPrint { get; set; }
        public int IndentValue { get; set; } = 4;
        public TextWriter TextWriter { get; }
        public override string ToString() => TextWriter.ToString();
        public void Reset() { if (TextWriter is StringWriter sw) sw.GetStringBuilder().Clear(); _hasValue = false; }

        void NewLine() { if (PrettyPrint) { TextWriter.Write('\n'); TextWriter.Write(new string(' ', _indent * IndentValue)); } }

        internal void WriteData(JsonData d)
        {
            if (d == null) { TextWriter.Write("null"); return; }
            switch (d.GetJsonType())
            {
                case JsonType.Object:
                    WriteObject(d.Keys.Select(k => new KeyValuePair<string, Action>(k, () => WriteData(d[k]))));
                    break;
                case JsonType.Array:
                    WriteArray(d.Cast<JsonData>().Select(x => (Action)(() => WriteData(x))));
                    break;
                case JsonType.None: TextWriter.Write("null"); break;
                default: WriteScalar(d.Scalar); break;
            }
            _hasValue = true;
        }

        internal void WriteObject(IEnumerable<KeyValuePair<string, Action>> members)
        {
            TextWriter.Write('{');
            _indent++;
            bool first = true;
            foreach (var m in members)
            {
                if (!first) TextWriter.Write(',');
                first = false;
                NewLine();
                WriteString(m.Key);
                TextWriter.Write(PrettyPrint ? " : " : ":");
                m.Value();
            }
            _indent--;
            if (!first) NewLine();
            TextWriter.Write('}');
        }

        internal void WriteArray(IEnumerable<Action> items)
        {
            TextWriter.Write('[');
            _indent++;
            bool first = true;
            foreach (var write in items)
            {
                if (!first) TextWriter.Write(',');
                first = false;
                NewLine();
                write();
            }
            _indent--;
            if (!first) NewLine();
            TextWriter.Write(']');
        }

        internal void WriteScalar(object v)
        {
            switch (v)
            {
                case null: TextWriter.Write("null"); break;
                case string s: WriteString(s); break;
                case bool b: TextWriter.Write(b ? "true" : "false"); break;
                case float f: TextWriter.Write(((double)f).ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: TextWriter.Write(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case decimal m: TextWriter.Write(m.ToString(CultureInfo.InvariantCulture)); break;
                case char c: WriteString(c.ToString()); break;
                case Enum e: TextWriter.Write(Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture)); break;
                case IFormattable n: TextWriter.Write(n.ToString(null, CultureInfo.InvariantCulture)); break;
                default: WriteString(v.ToString()); break;
            }
        }

        void WriteString(string s) { TextWriter.Write(JsonSerializer.Serialize(s)); }
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            try
            {
                // This parses with System.Text.Json's default options, which reject comments and
                // single-quoted strings as invalid JSON, whereas LitJson's JsonReader accepts both
                // by default.
                using var doc = JsonDocument.Parse(json);
                return JsonData.FromElement(doc.RootElement);
            }
            catch (System.Text.Json.JsonException e) { throw new JsonException("Invalid JSON text: " + e.Message, e); }
        }

        public static T ToObject<T>(string json) => (T)Map(ToObject(json), typeof(T));

        public static string ToJson(object obj)
        {
            var w = new JsonWriter();
            ToJson(obj, w);
            return w.ToString();
        }

        public static void ToJson(object obj, JsonWriter writer) { Write(obj, writer, 0); }

        static readonly BindingFlags Public = BindingFlags.Instance | BindingFlags.Public;

        static void Write(object obj, JsonWriter w, int depth)
        {
            if (depth > 64) throw new JsonException("Max allowed object depth reached while trying to export from type " + obj?.GetType());
            switch (obj)
            {
                case null: w.WriteScalar(null); return;
                case JsonData d: d.ToJson(w); return;
                case string _:
                case bool _:
                case char _:
                case Enum _:
                case IFormattable _: w.WriteScalar(obj); return;
                case IDictionary dict:
                    w.WriteObject(dict.Keys.Cast<object>().Select(k => new KeyValuePair<string, Action>(k.ToString(), () => Write(dict[k], w, depth + 1))));
                    return;
                case IEnumerable list:
                    w.WriteArray(list.Cast<object>().Select(x => (Action)(() => Write(x, w, depth + 1))));
                    return;
            }
            var t = obj.GetType();
            var members = new List<KeyValuePair<string, Action>>();
            foreach (var p in t.GetProperties(Public))
                if (p.CanRead && p.GetIndexParameters().Length == 0)
                    members.Add(new KeyValuePair<string, Action>(p.Name, () => Write(p.GetValue(obj), w, depth + 1)));
            foreach (var f in t.GetFields(Public))
                members.Add(new KeyValuePair<string, Action>(f.Name, () => Write(f.GetValue(obj), w, depth + 1)));
            w.WriteObject(members);
        }

        static object Map(JsonData d, Type t)
        {
            if (t == typeof(JsonData)) return d;
            var underlying = Nullable.GetUnderlyingType(t);
            if (d == null || d.GetJsonType() == JsonType.None)
                return t.IsValueType && underlying == null ? Activator.CreateInstance(t) : null;
            if (underlying != null) t = underlying;
            if (t == typeof(object)) return d.IsObject || d.IsArray ? d : d.Scalar;
            if (t == typeof(string)) return d.IsObject || d.IsArray ? d.ToJson() : d.ToString();
            if (t.IsEnum) return Enum.ToObject(t, d.IsString ? Convert.ToInt64(Enum.Parse(t, d.ToString(), true)) : Convert.ToInt64(d.Scalar, CultureInfo.InvariantCulture));
            if (t.IsPrimitive || t == typeof(decimal))
            {
                object v = d.Scalar;
                if (t == typeof(bool) && v is string bs) return bs == "1" || bool.Parse(bs);
                if (v is bool b && t != typeof(bool)) v = b ? 1 : 0;
                if (v is double dbl && (t != typeof(double) && t != typeof(float) && t != typeof(decimal))) v = Math.Truncate(dbl);
                return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            }
            if (t.IsArray)
            {
                var items = d.Cast<JsonData>().ToList();
                var arr = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(Map(items[i], t.GetElementType()), i);
                return arr;
            }
            if (typeof(IDictionary).IsAssignableFrom(t))
            {
                var dict = (IDictionary)Activator.CreateInstance(t);
                var args = t.IsGenericType ? t.GetGenericArguments() : new[] { typeof(string), typeof(object) };
                foreach (var k in d.Keys) dict[Convert.ChangeType(k, args[0], CultureInfo.InvariantCulture)] = Map(d[k], args[1]);
                return dict;
            }
            if (typeof(IList).IsAssignableFrom(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                var elem = t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
                foreach (JsonData item in d) list.Add(Map(item, elem));
                return list;
            }
            if (!d.IsObject) throw new JsonException("Can't assign value '" + d + "' to type " + t);
            var obj = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            foreach (var key in d.Keys)
            {
                var f = t.GetField(key, Public);
                if (f != null) { f.SetValue(obj, Map(d[key], f.FieldType)); continue; }
                var p = t.GetProperty(key, Public);
                if (p != null && p.CanWrite) p.SetValue(obj, Map(d[key], p.PropertyType));
            }
            return obj;
        }
    }
}
