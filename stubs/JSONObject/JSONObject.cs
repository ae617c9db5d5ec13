// Stand-in for the JSONObject asset (the request-body builder and response reader): parses and writes JSON through Newtonsoft.Json.Linq.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    JToken token;

    public JSONObject()
    {
        token = JValue.CreateNull();
    }

    public JSONObject(string str) : this(str, -2, false, false) { }

    /// <summary>The depth and strictness arguments are accepted and ignored; text that does not
    /// parse (or is empty) gives a null object, as a lenient parser would.</summary>
    public JSONObject(string str, int maxDepth, bool storeExcessLevels, bool strict)
    {
        token = Parse(str);
    }

    JSONObject(JToken token)
    {
        this.token = token;
    }

    static JToken Parse(string str)
    {
        if (string.IsNullOrWhiteSpace(str)) return JValue.CreateNull();
        try
        {
            using (var reader = new JsonTextReader(new StringReader(str)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }
        catch (JsonException e)
        {
            UnityEngine.Debug.LogWarning("JSONObject: cannot parse JSON: " + e.Message);
            return JValue.CreateNull();
        }
    }

    public Type type
    {
        get
        {
            switch (token.Type)
            {
                case JTokenType.Object: return Type.OBJECT;
                case JTokenType.Array: return Type.ARRAY;
                case JTokenType.Integer:
                case JTokenType.Float: return Type.NUMBER;
                case JTokenType.Boolean: return Type.BOOL;
                case JTokenType.String: return Type.STRING;
                default: return Type.NULL;
            }
        }
    }

    public string str { get { return token.Type == JTokenType.String ? (string)token : null; } }

    public double n { get { return type == Type.NUMBER ? (double)token : 0; } }

    public long i { get { return token.Type == JTokenType.Integer ? (long)token : (long)n; } }

    public bool b { get { return token.Type == JTokenType.Boolean && (bool)token; } }

    /// <summary>The values of an object or the elements of an array.</summary>
    public List<JSONObject> list
    {
        get
        {
            var result = new List<JSONObject>();
            var obj = token as JObject;
            if (obj != null)
                foreach (var p in obj.Properties()) result.Add(new JSONObject(p.Value));
            var arr = token as JArray;
            if (arr != null)
                foreach (var t in arr) result.Add(new JSONObject(t));
            return result;
        }
    }

    public List<string> keys
    {
        get
        {
            var result = new List<string>();
            var obj = token as JObject;
            if (obj != null)
                foreach (var p in obj.Properties()) result.Add(p.Name);
            return result;
        }
    }

    JObject AsObject()
    {
        var obj = token as JObject;
        if (obj != null) return obj;
        obj = new JObject();
        if (token.Parent != null) token.Replace(obj);
        token = obj;
        return obj;
    }

    public void AddField(string name, string val) { AsObject()[name] = val == null ? JValue.CreateNull() : new JValue(val); }
    public void AddField(string name, int val) { AsObject()[name] = new JValue(val); }
    public void AddField(string name, long val) { AsObject()[name] = new JValue(val); }
    public void AddField(string name, float val) { AddField(name, (double)val); }
    public void AddField(string name, bool val) { AsObject()[name] = new JValue(val); }
    public void AddField(string name, JSONObject obj) { AsObject()[name] = obj == null ? JValue.CreateNull() : obj.token; }

    public void AddField(string name, double val)
    {
        // Whole numbers are written without a fraction, so that integer fields read them back.
        bool whole = val == Math.Floor(val) && Math.Abs(val) < 1e15;
        AsObject()[name] = whole ? new JValue((long)val) : new JValue(val);
    }

    public bool HasField(string name)
    {
        var obj = token as JObject;
        return obj != null && obj.ContainsKey(name);
    }

    /// <summary>The field's value, or null when this is not an object or has no such field.</summary>
    public JSONObject GetField(string name)
    {
        var obj = token as JObject;
        JToken value;
        if (obj != null && obj.TryGetValue(name, out value)) return new JSONObject(value);
        return null;
    }

    /// <summary>Sets <paramref name="field"/> from a number field; false when there is none.</summary>
    public bool GetField(ref double field, string name)
    {
        var value = GetField(name);
        if (value == null || value.type != Type.NUMBER) return false;
        field = value.n;
        return true;
    }

    /// <summary>Adds the other object's fields to this one (a field of the same name is replaced);
    /// two arrays are joined; a null object takes the other's contents.</summary>
    public void Merge(JSONObject other)
    {
        if (other == null || other.token.Type == JTokenType.Null) return;
        if (token.Type == JTokenType.Null)
        {
            var copy = other.token.DeepClone();
            if (token.Parent != null) token.Replace(copy);
            token = copy;
            return;
        }
        var mine = token as JObject;
        var theirs = other.token as JObject;
        if (mine != null && theirs != null)
        {
            foreach (var p in theirs.Properties()) mine[p.Name] = p.Value.DeepClone();
            return;
        }
        var myArray = token as JArray;
        var theirArray = other.token as JArray;
        if (myArray != null && theirArray != null)
        {
            foreach (var t in theirArray) myArray.Add(t.DeepClone());
        }
    }

    public string Print(bool pretty = false)
    {
        return token.ToString(pretty ? Formatting.Indented : Formatting.None);
    }

    public override string ToString()
    {
        return Print();
    }
}
