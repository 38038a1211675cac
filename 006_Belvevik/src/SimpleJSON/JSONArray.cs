/*
 * Holds a JSON array as an ordered list of child nodes that can be read, changed, printed as text
 * and written in a binary form. Out-of-range reads and string-keyed reads return a JSONLazyCreator
 * bound to this array instead of throwing. Out-of-range and keyed writes append instead, so an
 * array can be built by assigning to indices or keys it does not yet have.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraroBex;

namespace SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                // A negative or too-large index reads as a lazy creator rather than raising an
                // exception.
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return new JSONLazyCreator(this);
                return m_List[aIndex];
            }
            set
            {
                // Any index outside 0..Count-1 appends. With three items, both arr[-1] = x and
                // arr[10] = x put x at index 3.
                if (aIndex < 0 || aIndex >= m_List.Count)
                    m_List.Add(value);
                else
                    m_List[aIndex] = value;
            }
        }

        /// <summary>
        /// The key is ignored: setting appends, and getting always yields a new lazy creator, never
        /// an existing child.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            set { m_List.Add(value); }
            get { return new JSONLazyCreator(this); }
        }

        public override int Count { get { return m_List.Count; } }

        public override void Add(string aKey, JSONNode aItem)
        {
            // The key is ignored here, as it is in the string indexer.
            m_List.Add(aItem);
        }

        public override JSONNode Remove(int aIndex)
        {
            // An out-of-range index removes nothing and returns null.
            if (aIndex < 0 || aIndex >= m_List.Count)
                return null;
            JSONNode tmp = m_List[aIndex];
			m_List.RemoveAt(aIndex);
            return tmp;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            // Returns the argument whether or not it was in the list. List.Remove drops only the
            // first matching entry.
            m_List.Remove(aNode);
            return aNode;
        }

        public override IEnumerable<JSONNode> Childs { get { foreach (JSONNode N in m_List) yield return N; } }

        public IEnumerator GetEnumerator()
        {
            foreach (JSONNode N in m_List)
                yield return N;
        }

        public override string ToString()
        {
            string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
                // The opening "[ " is two characters, so a separator goes before every element
                // except the first. [1, 2] prints "[ 1, 2 ]", and an empty array prints "[  ]".
                if (tmp.Length > 2) tmp += ", ";
                tmp += N.ToString();
            }
            tmp += " ]";
            return tmp;
        }

        public override string ToString(string aPrefix)
        {
            string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
                // After the first element the string is longer than three characters, so only
                // later elements get a comma. Each child starts on a new line indented by the
                // prefix plus three spaces.
                if (tmp.Length > 3) tmp += ", ";
                tmp += "\n" + aPrefix + "   ";
                tmp += N.ToString(aPrefix + "   ");
            }
            tmp += "\n" + aPrefix + "]";
            return tmp;
        }
        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            // The layout is the tag byte, then the count as a four-byte int from BinaryWriter,
            // then each child serialized in order. An empty array writes only the tag and 0.
            aWriter.Write((byte)JSONBinaryTag.Array);
            aWriter.Write(m_List.Count);
            for (int i = 0; i < m_List.Count; i++)
            {
                m_List[i].Serialize(aWriter);
            }
        }
    }
}
