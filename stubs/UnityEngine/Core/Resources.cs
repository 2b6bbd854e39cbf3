// Stand-in for Unity's Resources and TextAsset: data files from the build's Resources folder, placeholders for art and prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text
        {
            get
            {
                var s = Encoding.UTF8.GetString(_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
        public byte[] bytes => _bytes;
        public long dataSize => _bytes.Length;
        public override string ToString() => text;
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object _asset;
        public Object asset => _asset;
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> _cache = new Dictionary<(string, Type), Object>();
        static Resources() { Engine.ResetHooks += () => _cache.Clear(); }

        /// <summary>The folder that holds the data files (the build output's Resources folder).</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly string[] TextExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        static string FindFile(string path)
        {
            var full = Path.Combine(Root, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var leaf = Path.GetFileName(full);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == leaf && TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path)
        {
            if (FindFile(path) != null) return Load(path, typeof(TextAsset));
            var guess = path.StartsWith("Materials/") ? typeof(Object).Assembly.GetType("UnityEngine.Material") ?? typeof(GameObject) : typeof(GameObject);
            return Load(path, guess);
        }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            var type = systemTypeInstance ?? typeof(Object);
            if (type == typeof(Object)) return Load(path);
            if (_cache.TryGetValue((path, type), out var cached) && Object.IsAlive(cached)) return cached;
            Object result;
            if (type == typeof(TextAsset))
            {
                var file = FindFile(path);
                if (file == null) return null;
                result = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            else if (typeof(Component).IsAssignableFrom(type))
                result = ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            else
                result = Placeholders.Asset(type, Path.GetFileName(path));
            _cache[(path, type)] = result;
            return result;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        /// <summary>Text assets are the folder's files; art and prefabs are the placeholders named in the folder's
        /// ".placeholders" list (one name a line), as the folder's content is not written.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Root, path ?? "");
            if (!Directory.Exists(dir)) return new Object[0];
            if (systemTypeInstance == typeof(TextAsset))
                return Directory.GetFiles(dir).Where(f => TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                    .OrderBy(f => f, StringComparer.Ordinal)
                    .Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'), typeof(TextAsset))).ToArray();
            var list = Path.Combine(dir, ".placeholders");
            if (!File.Exists(list)) return new Object[0];
            var type = systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance;
            return File.ReadAllLines(list).Select(l => l.Trim()).Where(l => l.Length > 0)
                .Select(n => Load(path.TrimEnd('/') + "/" + n, type)).Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { _asset = Load(path, type) };
            // The request is finished at once with the asset already loaded. Unity's
            // ResourceRequest loads in the background and is normally not done on the call that
            // starts it.
            r.Finish();
            return r;
        }
        /// <summary>
        /// Nothing is unloaded and the operation is just returned finished, while Unity frees the
        /// assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
        /// <summary>
        /// Empty body: the asset stays loaded and stays in the cache, while Unity frees its memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
