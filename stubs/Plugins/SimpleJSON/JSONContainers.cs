// Stand-in for the SimpleJSON plugin: JSONObject and JSONArray (insertion-ordered containers).
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace SimpleJSON
{
    public class JSONObject : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                if (aKey != null && m_Dict.TryGetValue(aKey, out var node)) return node;
                return new JSONLazyCreator(this, aKey ?? "");
            }
            set => Add(aKey, value);
        }

        public override JSONNode this[int aIndex]
        {
            // An index out of range gives a missing node here, and assigning through it adds a
            // member under a fresh key. In SimpleJSON the JSONObject getter returns null there,
            // and the setter does nothing.
            get => aIndex >= 0 && aIndex < m_Dict.Count ? m_Dict.GetAt(aIndex).Value : new JSONLazyCreator(this, null);
            set
            {
                if (aIndex >= 0 && aIndex < m_Dict.Count)
                {
                    Adopt();
                    m_Dict.SetAt(aIndex, Stored(value));
                }
                else Add(null, value);
            }
        }

        public override int Count => m_Dict.Count;

        public override bool HasKey(string aKey) => aKey != null && m_Dict.ContainsKey(aKey);

        /// <summary>Adds or replaces the member; a null key gets a fresh unique key.</summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            Adopt();
            // A null key becomes a 32-digit GUID without hyphens. SimpleJSON's JSONObject uses
            // Guid.NewGuid().ToString(), which keeps the hyphens.
            m_Dict[aKey ?? Guid.NewGuid().ToString("N")] = Stored(aItem);
        }

        public override JSONNode Remove(string aKey)
        {
            if (aKey == null || !m_Dict.Remove(aKey, out var node)) return null;
            return node;
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_Dict.Count) return null;
            var node = m_Dict.GetAt(aIndex).Value;
            m_Dict.RemoveAt(aIndex);
            return node;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            for (int i = 0; i < m_Dict.Count; i++)
            {
                if (ReferenceEquals(m_Dict.GetAt(i).Value, aNode))
                {
                    m_Dict.RemoveAt(i);
                    return aNode;
                }
            }
            return null;
        }

        public override IEnumerable<string> Keys => new List<string>(m_Dict.Keys);

        public override IEnumerable<JSONNode> Children => new List<JSONNode>(m_Dict.Values);

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() =>
            new List<KeyValuePair<string, JSONNode>>(m_Dict).GetEnumerator();

        public override JSONObject AsObject => this;

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var pair in m_Dict)
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append(JsonConvert.ToString(pair.Key)).Append(':');
                pair.Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> m_List = new List<JSONNode>();

        /// <summary>An index out of range reads as a missing node; assigning through it appends.</summary>
        public override JSONNode this[int aIndex]
        {
            get => aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONLazyCreator(this, null);
            set
            {
                Adopt();
                if (aIndex >= 0 && aIndex < m_List.Count) m_List[aIndex] = Stored(value);
                else m_List.Add(Stored(value));
            }
        }

        /// <summary>Arrays have no keys: reading gives a missing node, assigning appends.</summary>
        public override JSONNode this[string aKey]
        {
            get => new JSONLazyCreator(this, null);
            set => Add(value);
        }

        public override int Count => m_List.Count;

        public override void Add(string aKey, JSONNode aItem)
        {
            Adopt();
            m_List.Add(Stored(aItem));
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_List.Count) return null;
            var node = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return node;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            // Matches by reference only. SimpleJSON's JSONArray.Remove(JSONNode) goes through
            // List.Remove, which uses the nodes' Equals, so there an equal string, number or bool
            // node may be removed instead.
            int i = m_List.FindIndex(n => ReferenceEquals(n, aNode));
            if (i < 0) return null;
            m_List.RemoveAt(i);
            return aNode;
        }

        public override IEnumerable<JSONNode> Children => new List<JSONNode>(m_List);

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (var node in new List<JSONNode>(m_List))
                yield return new KeyValuePair<string, JSONNode>("", node);
        }

        public override JSONArray AsArray => this;

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0) sb.Append(',');
                m_List[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }
}
