// Stand-in for the SimpleJSON plugin: leaf nodes (string, number, bool, null) and the missing-key node.
using System.Text;
using Newtonsoft.Json;

namespace SimpleJSON
{
    public class JSONString : JSONNode
    {
        string m_Data;

        public JSONString(string aData) { m_Data = aData ?? ""; }

        public override string Value
        {
            get => m_Data;
            set => m_Data = value ?? "";
        }

        internal override void WriteTo(StringBuilder sb) => sb.Append(JsonConvert.ToString(m_Data));

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj is string s) return m_Data == s;
            if (obj is JSONString js) return m_Data == js.m_Data;
            return false;
        }

        public override int GetHashCode() => m_Data.GetHashCode();
    }

    public class JSONNumber : JSONNode
    {
        double m_Data;

        public JSONNumber(double aData) { m_Data = aData; }

        public JSONNumber(string aData) { m_Data = ParseDouble(aData); }

        public override string Value
        {
            get => m_Data.ToString("R", Inv);
            // Text that does not parse sets the number to 0. SimpleJSON's JSONNumber leaves the
            // old value in place when TryParse fails.
            set => m_Data = ParseDouble(value);
        }

        public override double AsDouble
        {
            get => m_Data;
            set => m_Data = value;
        }

        public override long AsLong
        {
            get => ToLong(m_Data);
            set => m_Data = value;
        }

        public override bool AsBool
        {
            get => m_Data != 0;
            set => m_Data = value ? 1 : 0;
        }

        /// <summary>
        /// NaN and infinities come out as quoted text. SimpleJSON's JSONNumber appends its Value as
        /// is, which gives a bare NaN.
        /// </summary>
        internal override void WriteTo(StringBuilder sb) => sb.Append(FormatNumber(m_Data));

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            switch (obj)
            {
                case JSONNumber n: return m_Data == n.m_Data;
                case float f: return (float)m_Data == f;
                case double d: return m_Data == d;
                case int i: return m_Data == i;
                case long l: return m_Data == l;
                case short s: return m_Data == s;
                case byte b: return m_Data == b;
                case uint ui: return m_Data == ui;
                case ulong ul: return m_Data == ul;
                case decimal m: return m_Data == (double)m;
                default: return false;
            }
        }

        public override int GetHashCode() => m_Data.GetHashCode();
    }

    public class JSONBool : JSONNode
    {
        bool m_Data;

        public JSONBool(bool aData) { m_Data = aData; }

        public JSONBool(string aData) { m_Data = bool.TryParse(aData, out bool b) && b; }

        public override string Value
        {
            get => m_Data ? "true" : "false";
            // Text that does not parse as a bool sets false. SimpleJSON's JSONBool keeps its old
            // value then.
            set => m_Data = bool.TryParse(value, out bool b) && b;
        }

        public override bool AsBool
        {
            get => m_Data;
            set => m_Data = value;
        }

        public override double AsDouble
        {
            get => m_Data ? 1 : 0;
            set => m_Data = value != 0;
        }

        public override long AsLong
        {
            get => m_Data ? 1 : 0;
            set => m_Data = value != 0;
        }

        internal override void WriteTo(StringBuilder sb) => sb.Append(m_Data ? "true" : "false");

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj is bool b) return m_Data == b;
            if (obj is JSONBool jb) return m_Data == jb.m_Data;
            return false;
        }

        public override int GetHashCode() => m_Data.GetHashCode();
    }

    /// <summary>A JSON null. It compares equal to C# null.</summary>
    public class JSONNull : JSONNode
    {
        public override string Value
        {
            get => "null";
            set { }
        }

        public override bool AsBool
        {
            get => false;
            set { }
        }

        internal override void WriteTo(StringBuilder sb) => sb.Append("null");

        public override bool Equals(object obj) => IsNullLike(obj);

        public override int GetHashCode() => 0;
    }

    /// <summary>
    /// What reading a missing key (or an index past the end) gives: equal to null, reads as ""/0/false,
    /// and assigning through it (<c>node["a"]["b"] = 1</c>) creates the missing child on its parent.
    /// </summary>
    internal sealed class JSONLazyCreator : JSONNode
    {
        readonly JSONNode m_Owner;
        readonly string m_Key;   // null: append to the owner as an array element
        JSONNode m_Made;         // the node put in the owner through this one, once there is one

        internal JSONLazyCreator(JSONNode owner, string key)
        {
            m_Owner = owner;
            m_Key = key;
        }

        /// <summary>Puts <paramref name="node"/> into the owner in the place this node stands for.</summary>
        internal void Attach(JSONNode node)
        {
            m_Made = node;
            switch (m_Owner)
            {
                case JSONLazyCreator lazy:
                    if (m_Key == null) lazy.Make<JSONArray>().Add(node);
                    else lazy.Make<JSONObject>().Add(m_Key, node);
                    break;
                case JSONArray array:
                    array.Add(node);
                    break;
                case JSONObject obj:
                    if (m_Key == null) obj.Add(node);
                    else obj.Add(m_Key, node);
                    break;
                // any other owner (a string, number …) cannot hold children: nothing is stored
            }
        }

        T Make<T>() where T : JSONNode, new()
        {
            if (m_Made is T made) return made;
            var node = new T();
            Attach(node);
            return node;
        }

        public override JSONNode this[string aKey]
        {
            get => m_Made is not null ? m_Made[aKey] : new JSONLazyCreator(this, aKey ?? "");
            set => Make<JSONObject>()[aKey] = value;
        }

        public override JSONNode this[int aIndex]
        {
            get => m_Made is not null ? m_Made[aIndex] : new JSONLazyCreator(this, null);
            set => Make<JSONArray>()[aIndex] = value;
        }

        public override void Add(string aKey, JSONNode aItem) => Make<JSONObject>().Add(aKey, aItem);

        public override void Add(JSONNode aItem) => Make<JSONArray>().Add(aItem);

        public override JSONArray AsArray
        {
            get
            {
                if (m_Made is JSONArray made) return made;
                // The empty array joins the owner only when something is first added to it.
                // SimpleJSON's lazy creator adds it to the parent as soon as AsArray is read, so
                // reading alone leaves an empty member there. AsObject differs in the same way.
                return new JSONArray { PendingOwner = this };
            }
        }

        public override JSONObject AsObject
        {
            get
            {
                if (m_Made is JSONObject made) return made;
                return new JSONObject { PendingOwner = this };
            }
        }

        /// <summary>
        /// A missing node writes nothing here. SimpleJSON's JSONLazyCreator writes "null".
        /// </summary>
        internal override void WriteTo(StringBuilder sb) { }

        public override bool Equals(object obj) => IsNullLike(obj);

        public override int GetHashCode() => 0;
    }
}
