// Stand-in for SimpleJSON's node classes (not the real library): JSONNode, JSONClass, JSONData and JSONLazyCreator, with a small parser and printer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using BraroBex;

namespace SimpleJSON
{
    /// <summary>
    /// Base of every node. A plain node holds nothing: reads give null or empty and writes are
    /// dropped; JSONArray, JSONClass, JSONData and JSONLazyCreator give the members their meaning.
    /// </summary>
    public class JSONNode
    {
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }

        public virtual JSONNode this[string aKey] { get { return null; } set { } }

        public virtual string Value { get { return ""; } set { } }

        public virtual int Count { get { return 0; } }

        public virtual void Add(string aKey, JSONNode aItem) { }

        public virtual JSONNode Remove(int aIndex) { return null; }

        public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

        public override string ToString() { return ""; }

        public virtual string ToString(string aPrefix) { return ToString(); }

        public virtual void Serialize(BinaryWriter aWriter) { }

        /// <summary>
        /// A node reads as its value, so `string s = node["key"];` works; a missing key reads as
        /// null.
        /// </summary>
        public static implicit operator string(JSONNode d)
        {
            // This stub defines no == operator, so d == null tests only for a null reference,
            // unlike SimpleJSON, where a JSONLazyCreator also compares equal to null; a missing
            // key still converts to null here because JSONLazyCreator.Value returns null.
            return d == null ? null : d.Value;
        }

        /// <summary>
        /// Quotes a string for JSON output.
        /// </summary>
        internal static string Quote(string aText)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in aText ?? "")
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }

        /// <summary>
        /// Parses JSON text into a tree: objects become JSONClass, arrays JSONArray and every other
        /// value JSONData. Throws FormatException on malformed text.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            int pos = 0;
            JSONNode node = ParseValue(aJSON, ref pos);
            SkipSpace(aJSON, ref pos);
            if (pos != aJSON.Length)
                throw new FormatException("JSON Parse: unexpected text at " + pos);
            return node;
        }

        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                pos++;
        }

        private static void Expect(string s, ref int pos, char c)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length || s[pos] != c)
                throw new FormatException("JSON Parse: expected '" + c + "' at " + pos);
            pos++;
        }

        private static JSONNode ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length)
                throw new FormatException("JSON Parse: unexpected end");
            char c = s[pos];
            if (c == '{')
            {
                pos++;
                JSONClass obj = new JSONClass();
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    string key = ParseString(s, ref pos);
                    Expect(s, ref pos, ':');
                    obj.Add(key, ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                pos++;
                JSONArray arr = new JSONArray();
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ']') { pos++; return arr; }
                while (true)
                {
                    arr.Add(null, ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, ']');
                    return arr;
                }
            }
            if (c == '"')
                return new JSONData(ParseString(s, ref pos));

            // A bare literal (number, true, false, null) runs to the next delimiter and is kept
            // unquoted.
            int start = pos;
            while (pos < s.Length && ",]}".IndexOf(s[pos]) < 0 && !char.IsWhiteSpace(s[pos]))
                pos++;
            string literal = s.Substring(start, pos - start);
            double number;
            // Any token that is not true, false, null or an invariant-culture number makes this
            // stub throw FormatException, and Parse also throws on trailing text. SimpleJSON's
            // parser is lenient and keeps such tokens as string values.
            if (literal != "true" && literal != "false" && literal != "null" &&
                !double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                throw new FormatException("JSON Parse: bad value '" + literal + "' at " + start);
            return new JSONData(literal, false);
        }

        private static string ParseString(string s, ref int pos)
        {
            if (pos >= s.Length || s[pos] != '"')
                throw new FormatException("JSON Parse: expected a string at " + pos);
            pos++;
            StringBuilder sb = new StringBuilder();
            while (pos < s.Length && s[pos] != '"')
            {
                char c = s[pos++];
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                    break;
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > s.Length)
                            throw new FormatException("JSON Parse: bad escape at " + pos);
                        sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
                        pos += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            if (pos >= s.Length)
                throw new FormatException("JSON Parse: unterminated string");
            pos++;
            return sb.ToString();
        }
    }

    /// <summary>
    /// A JSON object: keys in the order they were added. Adding an existing key replaces its value.
    /// </summary>
    public class JSONClass : JSONNode
    {
        private List<string> m_Keys = new List<string>();
        private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (aKey != null && m_Dict.TryGetValue(aKey, out node))
                    return node;
                // A missing key gives a JSONLazyCreator, which compares unequal to null in this
                // stub. In SimpleJSON, node["missing"] == null is true, so such checks behave
                // differently here.
                return new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_Keys.Count)
                    return null;
                return m_Dict[m_Keys[aIndex]];
            }
            set
            {
                if (aIndex >= 0 && aIndex < m_Keys.Count)
                    m_Dict[m_Keys[aIndex]] = value;
            }
        }

        public override int Count { get { return m_Keys.Count; } }

        /// <summary>
        /// A null key gets a fresh unique key, so the item is kept rather than dropped.
        /// </summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            if (aKey == null)
                aKey = Guid.NewGuid().ToString();
            if (!m_Dict.ContainsKey(aKey))
                m_Keys.Add(aKey);
            m_Dict[aKey] = aItem;
        }

        public override IEnumerable<JSONNode> Childs { get { foreach (string key in m_Keys) yield return m_Dict[key]; } }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            foreach (string key in m_Keys)
            {
                if (sb.Length > 1) sb.Append(", ");
                sb.Append(Quote(key)).Append(':').Append(m_Dict[key].ToString());
            }
            return sb.Append('}').ToString();
        }

        public override string ToString(string aPrefix)
        {
            StringBuilder sb = new StringBuilder("{");
            foreach (string key in m_Keys)
            {
                if (sb.Length > 1) sb.Append(", ");
                sb.Append('\n').Append(aPrefix).Append("   ");
                sb.Append(Quote(key)).Append(" : ").Append(m_Dict[key].ToString(aPrefix + "   "));
            }
            return sb.Append('\n').Append(aPrefix).Append('}').ToString();
        }

        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Class);
            aWriter.Write(m_Keys.Count);
            foreach (string key in m_Keys)
            {
                aWriter.Write(key);
                m_Dict[key].Serialize(aWriter);
            }
        }
    }

    /// <summary>
    /// A single value. Strings print quoted; literals read by the parser (numbers, true, false,
    /// null) print as they were written.
    /// </summary>
    public class JSONData : JSONNode
    {
        private string m_Data;
        private bool m_Quoted;

        public JSONData(string aData) : this(aData, true) { }

        public JSONData(string aData, bool aQuoted)
        {
            m_Data = aData;
            m_Quoted = aQuoted;
        }

        public override string Value
        {
            get { return m_Data; }
            set { m_Data = value; m_Quoted = true; }
        }

        public override string ToString()
        {
            // Literals read by the parser, such as numbers and booleans, print without quotes
            // here. SimpleJSON's JSONData always prints its value inside quotes.
            return m_Quoted ? Quote(m_Data) : m_Data;
        }

        public override string ToString(string aPrefix)
        {
            return ToString();
        }

        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Value);
            aWriter.Write(m_Data ?? "");
        }
    }

    /// <summary>
    /// Stands where a read found nothing. It holds no value; the first write through it creates
    /// the missing container and adds it to the node the read came from (under the read's key,
    /// or appended when there was none).
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private string m_Key;

        public JSONLazyCreator(JSONNode aNode)
        {
            m_Node = aNode;
            m_Key = null;
        }

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        public override string Value
        {
            get { return null; }
        }

        private void Set(JSONNode aVal)
        {
            if (m_Node == null)
                return;
            m_Node.Add(m_Key, aVal);
            m_Node = null;
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this); }
            set { Add(null, value); }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { Add(aKey, value); }
        }

        /// <summary>
        /// Without a key the created container is an array, with one it is an object.
        /// </summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            JSONNode container = aKey == null ? (JSONNode)new JSONArray() : new JSONClass();
            container.Add(aKey, aItem);
            Set(container);
        }
    }
}
