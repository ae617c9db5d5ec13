// Stand-in for the SimpleJSON library (old JSONClass API, as the SDK's sign-in sample uses it): nodes over Newtonsoft.Json.Linq.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    /// <summary>A JSON value. A missing field reads as an empty string and, like a JSON null,
    /// compares equal to "null"; setting a missing field's value adds it to its object.</summary>
    public class JSONNode
    {
        JToken token;          // null for a field that is not there
        readonly JObject owner; // the object a missing field would be added to
        readonly string key;

        internal JSONNode(JToken token) { this.token = token; }

        JSONNode(JObject owner, string key) { this.owner = owner; this.key = key; }

        public static JSONNode Parse(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                return new JSONNode(JToken.ReadFrom(reader));
            }
        }

        bool IsNull { get { return token == null || token.Type == JTokenType.Null; } }

        public string Value
        {
            get
            {
                if (IsNull) return "";
                if (token.Type == JTokenType.String) return (string)token;
                return token.ToString(Formatting.None);
            }
        }

        public JSONNode this[string name]
        {
            get
            {
                var obj = token as JObject;
                JToken value;
                if (obj != null && obj.TryGetValue(name, out value)) return new JSONNode(value);
                return new JSONNode(obj, name);
            }
            set
            {
                var obj = token as JObject;
                if (obj == null) return;
                obj[name] = (object)value == null || value.token == null ? JValue.CreateNull() : value.token;
            }
        }

        public int AsInt
        {
            get
            {
                double d;
                return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
            set { Set(new JValue(value)); }
        }

        void Set(JToken value)
        {
            if (token != null && token.Parent != null) token.Replace(value);
            else if (token == null && owner != null) owner[key] = value;
            token = value;
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONNode(s == null ? JValue.CreateNull() : new JValue(s));
        }

        public static implicit operator string(JSONNode d)
        {
            return (object)d == null ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, string b)
        {
            if ((object)a == null || a.IsNull) return b == null || b == "null";
            return a.Value == b;
        }

        public static bool operator !=(JSONNode a, string b) { return !(a == b); }

        public override bool Equals(object obj) { return ReferenceEquals(this, obj); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString()
        {
            return token == null ? "" : token.ToString(Formatting.None);
        }
    }

    /// <summary>A JSON object node.</summary>
    public class JSONClass : JSONNode
    {
        public JSONClass() : base(new JObject()) { }
    }
}
