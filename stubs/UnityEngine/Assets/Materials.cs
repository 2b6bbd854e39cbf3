// Stand-in for Unity's Shader and Material: named properties (colours, floats, textures, keywords) kept for the code to read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        internal Shader() { }
        /// <summary>
        /// Any name gives a new shader here, even a name no shader has, while Unity's Shader.Find
        /// returns null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        /// <summary>
        /// Ids here are the names' string hash codes, so two names could share one id, while Unity
        /// gives each property name its own id.
        /// </summary>
        public static int PropertyToID(string name) => name.GetHashCode();
        public int renderQueue { get; set; } = 2000;
        public bool isSupported => true;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        readonly HashSet<string> _keywords = new HashSet<string>();
        /// <summary>The renderer whose own copy this is (Renderer.material clones a shared material once).</summary>
        internal Renderer _owner;
        internal Material() { shader = Shader.Find("Standard"); }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source._props) _props[kv.Key] = kv.Value;
            foreach (var k in source._keywords) _keywords.Add(k);
        }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public bool enableInstancing { get; set; }
        public bool doubleSidedGI { get; set; }
        public string[] shaderKeywords { get => new List<string>(_keywords).ToArray(); set { _keywords.Clear(); foreach (var k in value) _keywords.Add(k); } }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        T Get<T>(string n, T fallback) => _props.TryGetValue(n, out var v) && v is T t ? t : fallback;
        /// <summary>
        /// Every name answers true here, while Unity answers false for a property that the
        /// material's shader does not have.
        /// </summary>
        public bool HasProperty(string n) => true;
        public bool HasProperty(int id) => true;
        /// <summary>The main colour answers to URP's name (_BaseColor) and the built-in one (_Color).</summary>
        static string ColorKey(string n) => n == "_BaseColor" ? "_Color" : n;
        public Color GetColor(string n) => Get(ColorKey(n), Color.white);
        public void SetColor(string n, Color value) => _props[ColorKey(n)] = value;
        public float GetFloat(string n) => Get(n, 0f);
        public void SetFloat(string n, float value) => _props[n] = value;
        public int GetInt(string n) => Get(n, 0);
        public void SetInt(string n, int value) => _props[n] = value;
        public Vector4 GetVector(string n) => Get(n, Vector4.zero);
        public void SetVector(string n, Vector4 value) => _props[n] = value;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTexture(string n, Texture value) => _props[n] = value;
        public Vector2 GetTextureScale(string n) => Get(n + "_ST_scale", Vector2.one);
        public void SetTextureScale(string n, Vector2 value) => _props[n + "_ST_scale"] = value;
        public Vector2 GetTextureOffset(string n) => Get(n + "_ST_offset", Vector2.zero);
        public void SetTextureOffset(string n, Vector2 value) => _props[n + "_ST_offset"] = value;
        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
        public void CopyPropertiesFromMaterial(Material mat) { foreach (var kv in mat._props) _props[kv.Key] = kv.Value; }
        public void SetOverrideTag(string tag, string val) => _props["tag:" + tag] = val;
    }
}
