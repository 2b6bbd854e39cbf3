// Stand-in for the SimpleJSON plugin: JSON tree on top of Newtonsoft.Json (node base class, conversions, parser).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;
using Newtonsoft.Json;

namespace SimpleJSON
{
    /// <summary>Entry point of the plugin: <c>JSON.Parse(text)</c>.</summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }

    /// <summary>
    /// Base of every node. Reading a missing key (or an index out of range) gives a stand-in node that
    /// compares equal to null, reads as ""/0/false/empty, and creates the child on its parent when
    /// something is assigned through it.
    /// </summary>
    public abstract class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // ---- tree access -------------------------------------------------------------------
        public virtual JSONNode this[string aKey]
        {
            get => new JSONLazyCreator(this, aKey ?? "");
            set { }
        }

        public virtual JSONNode this[int aIndex]
        {
            get => new JSONLazyCreator(this, null);
            set { }
        }

        public virtual int Count => 0;

        public virtual bool HasKey(string aKey) => false;

        public virtual void Add(string aKey, JSONNode aItem) { }

        public virtual void Add(JSONNode aItem) => Add(null, aItem);

        public virtual JSONNode Remove(string aKey) => null;

        public virtual JSONNode Remove(int aIndex) => null;

        public virtual JSONNode Remove(JSONNode aNode) => null;

        public virtual IEnumerable<string> Keys { get { yield break; } }

        public virtual IEnumerable<JSONNode> Children { get { yield break; } }

        public IEnumerable<KeyValuePair<string, JSONNode>> Linq
        {
            get { foreach (var pair in this) yield return pair; }
        }

        /// <summary>Object members as (key, value); array elements as ("", value); nothing for other nodes.</summary>
        public virtual IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // ---- values --------------------------------------------------------------------------
        public virtual string Value
        {
            get => "";
            set { }
        }

        public virtual double AsDouble
        {
            get => ParseDouble(Value);
            set => Value = value.ToString("R", Inv);
        }

        public virtual float AsFloat
        {
            get => (float)AsDouble;
            set => AsDouble = ToDouble(value);
        }

        public virtual int AsInt
        {
            get => ToInt(AsDouble);
            set => AsDouble = value;
        }

        public virtual long AsLong
        {
            get => long.TryParse(Value, NumberStyles.Integer, Inv, out long l) ? l : ToLong(AsDouble);
            set => Value = value.ToString(Inv);
        }

        public virtual bool AsBool
        {
            get
            {
                string v = Value;
                if (bool.TryParse(v, out bool b)) return b;
                return double.TryParse(v, NumberStyles.Float, Inv, out double d) && d != 0;
            }
            set => Value = value ? "true" : "false";
        }

        /// <summary>This node if it is an array, else an empty array (a missing key's array joins its parent once filled).</summary>
        public virtual JSONArray AsArray => new JSONArray();

        /// <summary>This node if it is an object, else an empty object (a missing key's object joins its parent once filled).</summary>
        public virtual JSONObject AsObject => new JSONObject();

        // ---- text ------------------------------------------------------------------------------
        /// <summary>Compact JSON text.</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal abstract void WriteTo(StringBuilder sb);

        // ---- conversions -----------------------------------------------------------------------
        public static implicit operator JSONNode(string s) => s == null ? new JSONNull() : new JSONString(s);
        public static implicit operator string(JSONNode d) => IsNullLike(d) ? null : d.Value;

        public static implicit operator JSONNode(int n) => new JSONNumber(n);
        public static implicit operator int(JSONNode d) => IsNullLike(d) ? 0 : d.AsInt;

        public static implicit operator JSONNode(long n) => new JSONNumber(n);
        public static implicit operator long(JSONNode d) => IsNullLike(d) ? 0L : d.AsLong;

        public static implicit operator JSONNode(float n) => new JSONNumber(ToDouble(n));
        public static implicit operator float(JSONNode d) => IsNullLike(d) ? 0f : d.AsFloat;

        public static implicit operator JSONNode(double n) => new JSONNumber(n);
        public static implicit operator double(JSONNode d) => IsNullLike(d) ? 0d : d.AsDouble;

        public static implicit operator JSONNode(bool b) => new JSONBool(b);
        public static implicit operator bool(JSONNode d) => !IsNullLike(d) && d.AsBool;

        /// <summary>Lets an enumerated pair stand for its value: <c>foreach (JSONObject o in array)</c>.</summary>
        public static implicit operator JSONNode(KeyValuePair<string, JSONNode> aPair) => aPair.Value;

        // ---- missing-key containers ---------------------------------------------------------------
        /// <summary>Set on the empty container that a missing key's AsArray/AsObject hands out: the first
        /// Add or assignment puts the container in the missing key's place.</summary>
        internal JSONLazyCreator PendingOwner;

        internal void Adopt()
        {
            var owner = PendingOwner;
            if (owner is null) return;
            PendingOwner = null;
            owner.Attach(this);
        }

        /// <summary>What a container stores for an assigned value: a missing node or C# null becomes JSON null.</summary>
        internal static JSONNode Stored(JSONNode node)
        {
            if (IsNullLike(node)) return new JSONNull();
            node.PendingOwner = null; // now it has a place of its own
            return node;
        }

        // ---- equality --------------------------------------------------------------------------
        internal static bool IsNullLike(object o) => o is null || o is JSONNull || o is JSONLazyCreator;

        /// <summary>
        /// A missing key or JSON null equals null (and each other); a string, number or bool node equals a
        /// node or C# value of the same kind with the same value; objects and arrays compare by reference.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = IsNullLike(a), bNull = IsNullLike(b);
            if (aNull || bNull) return aNull && bNull;
            return a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public override bool Equals(object obj) => ReferenceEquals(this, obj);

        public override int GetHashCode() => base.GetHashCode();

        // ---- parsing ---------------------------------------------------------------------------
        /// <summary>Parses JSON text into a tree; null or blank text gives null, malformed text throws.</summary>
        public static JSONNode Parse(string aJSON)
        {
            aJSON = aJSON?.TrimStart('\uFEFF'); // a byte-order mark left at the start of a text file
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            using var reader = new JsonTextReader(new StringReader(aJSON))
            {
                DateParseHandling = DateParseHandling.None,
                FloatParseHandling = FloatParseHandling.Double,
                MaxDepth = 1024,
            };
            if (!ReadToken(reader)) return null;
            JSONNode root = ReadValue(reader);
            if (ReadToken(reader))
                throw new JsonReaderException("SimpleJSON: unexpected text after the JSON value at position " + reader.LinePosition);
            return root;
        }

        static bool ReadToken(JsonTextReader reader)
        {
            while (reader.Read())
                if (reader.TokenType != JsonToken.Comment) return true;
            return false;
        }

        static JSONNode ReadValue(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                {
                    var obj = new JSONObject();
                    while (ReadToken(reader))
                    {
                        if (reader.TokenType == JsonToken.EndObject) return obj;
                        string key = (string)reader.Value;
                        if (!ReadToken(reader)) break;
                        obj.Add(key, ReadValue(reader));
                    }
                    throw new JsonReaderException("SimpleJSON: unterminated object");
                }
                case JsonToken.StartArray:
                {
                    var arr = new JSONArray();
                    while (ReadToken(reader))
                    {
                        if (reader.TokenType == JsonToken.EndArray) return arr;
                        arr.Add(ReadValue(reader));
                    }
                    throw new JsonReaderException("SimpleJSON: unterminated array");
                }
                case JsonToken.String:
                    return new JSONString((string)reader.Value);
                case JsonToken.Integer:
                    return new JSONNumber(reader.Value is BigInteger big ? (double)big : Convert.ToDouble(reader.Value, Inv));
                case JsonToken.Float:
                    return new JSONNumber(Convert.ToDouble(reader.Value, Inv));
                case JsonToken.Boolean:
                    return new JSONBool((bool)reader.Value);
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return new JSONNull();
                default:
                    return new JSONString(Convert.ToString(reader.Value, Inv) ?? "");
            }
        }

        // ---- number helpers --------------------------------------------------------------------
        internal static double ParseDouble(string s) =>
            double.TryParse(s, NumberStyles.Float, Inv, out double d) ? d : 0d;

        /// <summary>A float widened through its shortest text, so 0.1f is written "0.1" and reads back as 0.1f.</summary>
        internal static double ToDouble(float f) =>
            float.IsFinite(f) ? double.Parse(f.ToString("R", Inv), Inv) : f;

        internal static int ToInt(double d) =>
            double.IsNaN(d) ? 0 : d >= int.MaxValue ? int.MaxValue : d <= int.MinValue ? int.MinValue : (int)d;

        internal static long ToLong(double d) =>
            double.IsNaN(d) ? 0 : d >= long.MaxValue ? long.MaxValue : d <= long.MinValue ? long.MinValue : (long)d;

        internal static string FormatNumber(double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d))
                return JsonConvert.ToString(d.ToString("R", Inv)); // JSON has no NaN/Infinity: written as text
            return d.ToString("R", Inv);
        }
    }
}
