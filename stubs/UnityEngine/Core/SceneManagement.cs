// Stand-in for Unity's SceneManager: scene loads call back into the host's scene table (the start program builds each scene's roots).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int _handle;
        internal Scene(int handle) { _handle = handle; }
        public int handle => _handle;
        public string name => SceneManager.NameOf(_handle);
        public int buildIndex => SceneManager.IndexOf(_handle);
        /// <summary>
        /// Gives the bare scene name. In Unity a scene's path is its asset path, with folders and
        /// the .unity extension.
        /// </summary>
        public string path => name;
        public bool isLoaded => _handle != 0;
        public bool IsValid() => _handle != 0;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() { var h = _handle; return Engine.Roots().Where(r => r._sceneHandle == h).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;
        public override bool Equals(object o) => o is Scene s && s._handle == _handle;
        public override int GetHashCode() => _handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, (string name, int index)> _scenes = new Dictionary<int, (string, int)> { [1] = ("Main", 0) };
        static int _nextHandle = 2;

        /// <summary>The host's scene table: builds the roots of a scene, given its build index, or -1 and its name/path.</summary>
        public static Action<int, string> HostBuildScene;
        /// <summary>The host's build settings: scene names by build index.</summary>
        public static readonly Dictionary<int, string> BuildScenes = new Dictionary<int, string>();

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;

        internal static string NameOf(int handle) => handle == -1 ? "DontDestroyOnLoad" : _scenes.TryGetValue(handle, out var s) ? s.name : "";
        internal static int IndexOf(int handle) => _scenes.TryGetValue(handle, out var s) ? s.index : -1;

        /// <summary>
        /// Fixed at 1 even after additive loads, while Unity counts every loaded scene.
        /// </summary>
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => BuildScenes.Count;
        public static Scene GetActiveScene() => new Scene(Engine.CurrentSceneHandle);
        /// <summary>
        /// The index is ignored and the active scene is returned, while Unity returns the loaded
        /// scene at that index.
        /// </summary>
        public static Scene GetSceneAt(int index) => GetActiveScene();
        /// <summary>
        /// Does nothing and reports success, while Unity makes the given scene the active one.
        /// </summary>
        public static bool SetActiveScene(Scene scene) => true;

        /// <summary>Names the first scene (the host calls this before it builds scene 0).</summary>
        public static void SetFirstScene(int buildIndex, string name) { _scenes[Engine.CurrentSceneHandle] = (name, buildIndex); }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => DoLoad(sceneBuildIndex, null, mode);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => DoLoad(-1, sceneName, mode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadAsync(sceneBuildIndex, null, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadAsync(-1, sceneName, mode);

        sealed class SceneLoad : AsyncOperation
        {
            public int Index; public string Name; public LoadSceneMode Mode; bool _started;
            protected internal override void Poll()
            {
                if (_started) return;
                SetProgress(0.9f);
                if (!allowSceneActivation) return;
                _started = true;
                DoLoad(Index, Name, Mode);
                Finish();
            }
        }
        static AsyncOperation LoadAsync(int index, string name, LoadSceneMode mode)
        {
            var op = new SceneLoad { Index = index, Name = name, Mode = mode };
            Engine.Track(op);
            return op;
        }

        static void DoLoad(int index, string name, LoadSceneMode mode)
        {
            if (index < 0 && name != null)
                foreach (var kv in BuildScenes)
                    if (kv.Value == name || System.IO.Path.GetFileNameWithoutExtension(name) == kv.Value) index = kv.Key;
            if (name == null && !BuildScenes.TryGetValue(index, out name)) name = "Scene" + index;
            var old = GetActiveScene();
            int handle = _nextHandle++;
            _scenes[handle] = (System.IO.Path.GetFileNameWithoutExtension(name), index);
            if (mode == LoadSceneMode.Single) { Engine.ReplaceScene(handle); sceneUnloaded?.Invoke(old); }
            else Engine.CurrentSceneHandle = handle;
            if (HostBuildScene == null) Debug.LogError("No scene table: scene " + name + " has no content");
            else HostBuildScene(index, name);
            sceneLoaded?.Invoke(new Scene(handle), mode);
        }

        /// <summary>
        /// Both overloads unload nothing and return a finished operation, while Unity removes the
        /// scene and its objects.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { var op = new AsyncOperation(); op.Finish(); return op; }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { var op = new AsyncOperation(); op.Finish(); return op; }
    }
}
