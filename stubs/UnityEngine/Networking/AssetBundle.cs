// Stand-in for Unity's AssetBundle, AssetBundleCreateRequest and Caching: bundles are UTF-8 JSON (DESIGN.md); models become box prefabs (with the project scripts a model names), materials coloured Materials.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>{"assets":[{"name":"sofa","type":"GameObject","size":[2,0.8,0.9]},{"name":"oak","type":"Material","color":"#aa8844"}],"scenes":["Assets/Scenes/x.unity"]};
    /// a model may name the project scripts its prefab carries: "components":["FurniturePlaceableChecker"].</summary>
    public class AssetBundle : Object
    {
        sealed class Entry { public string Path, Name, Type; public Vector3 Size; public Color? Color; public string[] Components; public Object Loaded; }

        /// <summary>The bundles loaded now, by content: Unity refuses a second load of a bundle that is still loaded.</summary>
        static readonly Dictionary<string, AssetBundle> Loaded = new Dictionary<string, AssetBundle>();
        static AssetBundle() { Engine.ResetHooks += () => { lock (Loaded) Loaded.Clear(); }; }

        List<Entry> _assets = new List<Entry>();
        string[] _scenes = new string[0];
        string _key;

        internal AssetBundle() { }

        public static AssetBundle LoadFromMemory(byte[] binary) => Load(binary, "Memory");

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest(path);
            Engine.Track(request);
            return request;
        }

        internal static AssetBundle LoadFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError($"Unable to open archive file: {path}");
                return null;
            }
            return Load(File.ReadAllBytes(path), path);
        }

        static AssetBundle Load(byte[] bytes, string source)
        {
            JObject json = null;
            try { if (bytes != null && bytes.Length > 0) json = JToken.Parse(Encoding.UTF8.GetString(bytes)) as JObject; }
            catch (Exception) { json = null; }
            if (json == null)
            {
                Debug.LogError($"Unable to read header from archive file: {source}");
                return null;
            }
            var key = Convert.ToHexString(SHA256.HashData(bytes));
            lock (Loaded)
            {
                if (Loaded.TryGetValue(key, out var other) && !other._destroyed)
                {
                    Debug.LogError($"The AssetBundle '{source}' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
                var bundle = new AssetBundle { name = source == "Memory" ? "" : Path.GetFileName(source), _key = key };
                foreach (var a in (json["assets"] as JArray) ?? new JArray())
                {
                    var entryName = (string)a["name"] ?? "";
                    var type = (string)a["type"] ?? "GameObject";
                    var path = entryName.Contains('/') ? entryName : "assets/" + entryName + Extension(type);
                    var size = a["size"] as JArray;
                    bundle._assets.Add(new Entry
                    {
                        Path = path.ToLowerInvariant(),
                        Name = System.IO.Path.GetFileNameWithoutExtension(entryName),
                        Type = type,
                        Size = size != null && size.Count >= 3 ? new Vector3((float)size[0], (float)size[1], (float)size[2]) : Vector3.one,
                        Color = ParseColor((string)a["color"]),
                        Components = (a["components"] as JArray)?.Select(c => (string)c).ToArray() ?? new string[0],
                    });
                }
                bundle._scenes = ((json["scenes"] as JArray) ?? new JArray()).Select(s => (string)s).ToArray();
                Loaded[key] = bundle;
                return bundle;
            }
        }

        static string Extension(string type)
        {
            switch (type)
            {
                case "GameObject": return ".prefab";
                case "Material": return ".mat";
                default: return ".asset";
            }
        }

        /// <summary>#rgb, #rrggbb or #rrggbbaa.</summary>
        static Color? ParseColor(string html)
        {
            if (string.IsNullOrEmpty(html)) return null;
            var hex = html.TrimStart('#');
            if (hex.Length == 3) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return null;
            if (hex.Length == 6) v = (v << 8) | 0xff;
            return new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }

        /// <summary>Lower-case asset paths, as Unity gives them ("assets/sofa.prefab"); LoadAsset takes these or the bare name.</summary>
        public string[] GetAllAssetNames() => _assets.Select(a => a.Path).ToArray();
        public string[] GetAllScenePaths() => (string[])_scenes.Clone();

        public T LoadAsset<T>(string name) where T : Object
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (_destroyed)
            {
                Debug.LogError("This AssetBundle has been unloaded.");
                return null;
            }
            foreach (var e in _assets)
            {
                bool match = string.Equals(e.Path, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(System.IO.Path.GetFileName(e.Path), name, StringComparison.OrdinalIgnoreCase);
                if (!match) continue;
                var asset = Materialise(e);
                if (asset is T t) return t;
            }
            return null;
        }

        /// <summary>The asset object, made once per bundle: a prefab asset with a box mesh (standing on its origin), renderer and box collider, or a coloured material.</summary>
        static Object Materialise(Entry e)
        {
            if (e.Loaded != null) return e.Loaded;
            // Only GameObject and Material entries become objects in this stub, so any other type
            // stays null and LoadAsset returns null for it, whereas Unity loads whatever asset
            // types a bundle holds.
            switch (e.Type)
            {
                case "GameObject":
                    var go = new GameObject(e.Name, true);
                    var mesh = Mesh.Box(e.Size);
                    mesh.vertices = mesh.vertices.Select(v => v + new Vector3(0, e.Size.y / 2, 0)).ToArray(); // standing on its origin, as furniture models do
                    mesh.RecalculateBounds();
                    mesh.name = e.Name;
                    go.AddComponent<MeshFilter>().sharedMesh = mesh;
                    go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = e.Name, color = e.Color ?? Color.white };
                    var box = go.AddComponent<BoxCollider>();
                    box.center = mesh.bounds.center;
                    box.size = e.Size;
                    foreach (var c in e.Components)
                        go.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c)).First(t => t != null));
                    e.Loaded = go;
                    break;
                case "Material":
                    e.Loaded = new Material(Shader.Find("Standard")) { name = e.Name, color = e.Color ?? Color.white };
                    break;
            }
            return e.Loaded;
        }

        /// <summary>Frees the bundle (it then compares equal to null); with true, the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (_destroyed) return;
            lock (Loaded) if (_key != null && Loaded.TryGetValue(_key, out var b) && ReferenceEquals(b, this)) Loaded.Remove(_key);
            if (unloadAllLoadedObjects)
                foreach (var e in _assets)
                    if (e.Loaded != null) DestroyImmediate(e.Loaded, true);
            _destroyed = true;
        }
    }

    /// <summary>Loads the bundle file on the first frame after the request (or at once when assetBundle is read).</summary>
    public class AssetBundleCreateRequest : AsyncOperation
    {
        readonly string _path;
        AssetBundle _bundle;
        bool _loaded;
        internal AssetBundleCreateRequest(string path) { _path = path; }

        public AssetBundle assetBundle { get { Load(); return _bundle; } }
        public override bool isDone => _loaded;
        protected internal override void Poll() => Load();

        void Load()
        {
            if (_loaded) return;
            _loaded = true;
            _bundle = AssetBundle.LoadFile(_path);
            Finish();
        }
    }

    public static class Caching
    {
        /// <summary>
        /// Fixed at true in this stub, while Unity reports whether its caching system is ready for
        /// use.
        /// </summary>
        public static bool ready => true;
    }
}
