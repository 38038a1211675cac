/*
 * Wraps a Newtonsoft JToken so callers can read it through typed getters and indexers, and build
 * JSON objects and arrays with Add and AddField. A node is made by parsing object text, from a
 * token type, or around an existing token. Child access wraps the same child token references in
 * new JsonNode instances. The list and keys views are built on first read and cached, so every
 * mutating method clears both caches before it changes the token. Two exception types are declared
 * alongside.
 */
using Newtonsoft.Json.Linq;

using System;
using System.Collections;
using System.Collections.Generic;

public class FieldNotFoundException : Exception
{
	private string _field;
	public override string Message
	{
        get { return base.Message + " Invalid field specified: " + _field; }
	}
}
public class InvalidTypeException : Exception
{
    public InvalidTypeException(string message) : base(message) { }
}

public class JsonNode
{
    private JToken _jtoken;
    private ArrayList _list;
    private ArrayList _keys;

    public JsonNode()
    {
        _jtoken = new JObject();
    }
    public JsonNode(JTokenType type)
    {
        if (type == JTokenType.Array)
            _jtoken = new JArray();
        else if (type == JTokenType.String)
            _jtoken = new JValue("");
        else
            _jtoken = new JObject();
    }
    public JsonNode(string jsonText)
    {
        // JObject.Parse accepts only an object at the root, so array or scalar text throws here.
        _jtoken = JObject.Parse(jsonText);
    }
    public JsonNode(JToken j)
    {
        if (j is JContainer)
        {
            _jtoken = (j as JContainer);
        }
        else
        {
            _jtoken = (j as JValue);
        }
    }
    public string str
    {
        get { return _jtoken.Value<string>(); }
        // Replaces the token with a new JValue, so a parent container keeps its old child token.
        set { _jtoken = new JValue(value); }
    }
    /// <summary>
    /// Value&lt;string&gt; turns a boolean token into "True" or "False", which Boolean.Parse
    /// accepts.
    /// </summary>
    public bool b { get { return Boolean.Parse(_jtoken.Value<string>()); } }
    /// <summary>
    /// A JSON null reads as 0 rather than failing the int conversion.
    /// </summary>
    public int i { get { return (_jtoken.Type == JTokenType.Null) ? 0 : _jtoken.Value<int>(); } }
    public double n { get { return _jtoken.Value<double>(); } }
    public float f { get { return _jtoken.Value<float>(); } }
    public double d { get { return _jtoken.Value<double>(); } }
    public long l { get { return _jtoken.Value<long>(); } }
    public uint u { get { return _jtoken.Value<uint>(); } }
    /// <summary>
    /// Each read returns a new, empty node, so separate calls never share state.
    /// </summary>
    public static JsonNode arr { get {return new JsonNode(new JArray());} }
    public static JsonNode obj { get { return new JsonNode(); } }
    public class Type
    {
        public static JTokenType NULL = JTokenType.Null;
        public static JTokenType STRING = JTokenType.String;
        public static JTokenType OBJECT = JTokenType.Object;
        public static JTokenType INTEGER = JTokenType.Integer;
        public static JTokenType FLOAT = JTokenType.Float;
        public static JTokenType ARRAY = JTokenType.Array;
    }
    public JTokenType type
    {
        get
        {
            if (_jtoken != null) return _jtoken.Type;
            else return _jtoken.Type;
        }
    }
    /// <summary>
    /// Arrays yield their elements in order, and objects yield their values in sorted key order.
    /// For {"b":1,"a":2} the list is [2,1].
    /// </summary>
    public ArrayList list
    {
        get
        {
            if (_list == null)
            {
                _list = new ArrayList();
                if (_jtoken is JArray)
                {
                    foreach (JToken j in (_jtoken as JArray))
                        _list.Add(new JsonNode(j));
                }
                else if (_jtoken is JObject)
                {
                    // Sorts the cached _keys in place, so keys also returns sorted names after
                    // list has been read.
                    keys.Sort();
                    foreach (object key in keys)
                    {
                        _list.Add(new JsonNode(_jtoken[key]));
                    }
                }
            }
            return _list;
        }
    }
    /// <summary>
    /// Names come in document order until list sorts them, and for a non-object token the foreach
    /// over null throws.
    /// </summary>
    public ArrayList keys
    {
        get
        {
            if (_keys == null)
            {
                _keys = new ArrayList();
                foreach (KeyValuePair<string, JToken> j in (_jtoken as JObject))
                    _keys.Add(j.Key);
            }
            return _keys;
        }
    }
    public JsonNode this[int index]
    {
        get { return new JsonNode(_jtoken[index]); }
    }
    public JsonNode this[string index]
    {
        get { return GetNullableField(index); }
    }
    public JsonNode GetField(string s)
    {
        return GetNullableField(s);
    }

    /// <summary>
    /// Returns C# null when the node is not an object, the name is null or empty, or the key is
    /// absent. A key present with a JSON null value yields a node whose type is Null.
    /// </summary>
    public JsonNode GetNullableField(string s)
    {
        JObject m = _jtoken as JObject;
        JToken t;
        if (m != null && !(string.IsNullOrEmpty(s)) && m.TryGetValue(s, out t))
            return new JsonNode(t);
        return null;
    }
    public void Add(JsonNode j)
    {
        // Clears both caches so the next list or keys read rebuilds them from the changed token.
        _keys = _list = null;
        var a = _jtoken as JArray;
        if(j._jtoken != null)
            a.Add(j._jtoken);
        else
            a.Add(j._jtoken);
    }
    /// <summary>
    /// The object value is converted to a token by JProperty, and JObject.Add throws if the name
    /// already exists.
    /// </summary>
    public void AddField(string n, object o)
    {
        _keys = _list = null;
        (_jtoken as JObject).Add(new JProperty(n,o));
    }
    public void AddField(string n, JsonNode j)
    {
        _keys = _list = null;
        (_jtoken as JObject).Add(new JProperty(n, j._jtoken));
    }
    /// <summary>
    /// Returns true even when the value is JSON null; HasFieldValue below returns false in that
    /// case.
    /// </summary>
    public bool HasField(string s)
    {
        JToken t;
        var m = _jtoken as JObject;
        return m.TryGetValue(s, out t);
    }
    public bool HasFieldValue(string s)
    {
        JToken t;
        var m = _jtoken as JObject;
        return m.TryGetValue(s, out t) && t.Type != JTokenType.Null;
    }
    /// <summary>
    /// JToken.ToString writes indented JSON by default.
    /// </summary>
    public string print()
    {
        return _jtoken.ToString();
    }
    public override string ToString()
    {
        return _jtoken.ToString();
    }
    public T ToObject<T>()
    {
        return _jtoken.ToObject<T>();
    }
}
