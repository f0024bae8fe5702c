// Stand-in for SimpleJSON (the small JSON library the game ships): nodes, objects, arrays and values
// as the game's callers use them; the text is parsed by Newtonsoft.Json and written back as JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return new JSONMissing(); }
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONMissing(); }
            set { }
        }

        public virtual string Value
        {
            get { return string.Empty; }
            set { }
        }

        public virtual int AsInt
        {
            get
            {
                double d;
                // A fractional text such as "1.5" gives 1 here, while SimpleJSON parses with
                // int.TryParse and gives 0.
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }

        public virtual float AsFloat { get { return (float)AsDouble; } }

        public virtual double AsDouble
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
            }
        }

        public virtual bool AsBool
        {
            get
            {
                bool b;
                // Non-boolean text falls back to its number here, so "0" reads false; SimpleJSON
                // instead gives true for any non-empty text.
                return bool.TryParse(Value, out b) ? b : AsDouble != 0.0;
            }
        }

        // A missing key or a node of another kind reads as an empty object or array.
        public JSONClass AsObject { get { return this as JSONClass ?? new JSONClass(); } }

        public JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(); } }

        public override string ToString()
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                Write(writer);
            }
            return text.ToString();
        }

        internal abstract void Write(JsonWriter writer);

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        // Like SimpleJSON, a missing key compares equal to null.
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = a is null || a is JSONMissing;
            bool bNull = b is null || b is JSONMissing;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static JSONNode FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        obj[property.Name] = FromToken(property.Value);
                    }
                    return obj;
                case JTokenType.Array:
                    JSONArray array = new JSONArray();
                    foreach (JToken item in (JArray)token)
                    {
                        array.Add(FromToken(item));
                    }
                    return array;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return new JSONData(Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture), JSONData.Kind.Number);
                case JTokenType.Boolean:
                    return new JSONData((bool)token);
                case JTokenType.Null:
                    return new JSONData(string.Empty, JSONData.Kind.Null);
                default:
                    return new JSONData((string)token);
            }
        }
    }

    public static class JSON
    {
        // Returns null when the text is not JSON, as the callers check.
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(text)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    JToken token = JToken.ReadFrom(reader);
                    if (reader.Read())
                    {
                        return null;
                    }
                    return JSONNode.FromToken(token);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    public class JSONClass : JSONNode
    {
        private Dictionary<string, JSONNode> dico = new Dictionary<string, JSONNode>();

        public Dictionary<string, JSONNode> getDico()
        {
            return dico;
        }

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                return dico.TryGetValue(key, out node) ? node : new JSONMissing();
            }
            set { dico[key] = value ?? new JSONData(string.Empty, JSONData.Kind.Null); }
        }

        internal override void Write(JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JSONNode> pair in dico)
            {
                writer.WritePropertyName(pair.Key);
                pair.Value.Write(writer);
            }
            writer.WriteEndObject();
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : new JSONMissing(); }
            set
            {
                if (index >= 0 && index < list.Count)
                {
                    list[index] = value;
                }
                else
                {
                    list.Add(value);
                }
            }
        }

        public void Add(JSONNode node)
        {
            list.Add(node);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        internal override void Write(JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (JSONNode node in list)
            {
                node.Write(writer);
            }
            writer.WriteEndArray();
        }
    }

    public class JSONData : JSONNode
    {
        internal enum Kind { String, Number, Bool, Null }

        private string data;
        private Kind kind;

        public JSONData(string value) : this(value, Kind.String) { }
        public JSONData(int value) : this(value.ToString(CultureInfo.InvariantCulture), Kind.Number) { }
        public JSONData(bool value) : this(value ? "true" : "false", Kind.Bool) { }

        internal JSONData(string value, Kind kind)
        {
            data = value ?? string.Empty;
            this.kind = kind;
        }

        public override string Value
        {
            get { return data; }
            set
            {
                data = value ?? string.Empty;
                kind = Kind.String;
            }
        }

        internal override void Write(JsonWriter writer)
        {
            switch (kind)
            {
                case Kind.Number:
                case Kind.Bool:
                    // Numbers and booleans are written unquoted here, while SimpleJSON's value
                    // node writes its text in quotes.
                    writer.WriteRawValue(data);
                    break;
                case Kind.Null:
                    writer.WriteNull();
                    break;
                default:
                    writer.WriteValue(data);
                    break;
            }
        }
    }

    // What a missing key or index reads as: equal to null, empty value, zero.
    internal class JSONMissing : JSONNode
    {
        internal override void Write(JsonWriter writer)
        {
            writer.WriteNull();
        }
    }
}
