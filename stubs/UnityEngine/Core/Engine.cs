// Stand-in for Unity's player loop: scene roots, lifecycle messages, coroutines, Invoke, Destroy and real-clock frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: the start program and tests drive frames through it.</summary>
    public static class Engine
    {
        static readonly List<GameObject> _roots = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> _destroyQueue = new List<(Object, float)>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static readonly List<AsyncOperation> _asyncOps = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Stopwatch _clock = Stopwatch.StartNew();
        static double _lastFrameAt;
        static float _fixedAccumulator;

        class InvokeEntry { public MonoBehaviour Owner; public string Method; public float At; public float Repeat; }

        /// <summary>Seconds between frames on the real clock (about 60 frames a second).</summary>
        public static double FrameSeconds { get; set; } = 1.0 / 60.0;
        /// <summary>Set while the host runs; the scene table registers itself here.</summary>
        public static int CurrentSceneHandle { get; internal set; } = 1;
        /// <summary>Raised after each frame (the input script uses it).</summary>
        public static event Action AfterFrame;

        internal static float RealtimeSinceStartup => (float)_clock.Elapsed.TotalSeconds;

        // ---------- scene membership ----------
        internal static void AddRoot(GameObject go)
        {
            if (!_roots.Contains(go)) _roots.Add(go);
            if (go._sceneHandle == 0) go._sceneHandle = go._dontDestroyOnLoad ? -1 : CurrentSceneHandle;
        }
        internal static void RemoveRoot(GameObject go) => _roots.Remove(go);
        internal static int RootIndex(GameObject go) => _roots.IndexOf(go);
        internal static void MarkSceneObject(GameObject go)
        {
            foreach (var g in go.Walk(true)) g._isAsset = false;
        }
        /// <summary>The scene's root objects, in creation order.</summary>
        public static IReadOnlyList<GameObject> Roots() => _roots.Where(r => !r._destroyed).ToList();
        /// <summary>All scene objects, depth first from each root (inactive included).</summary>
        public static IEnumerable<GameObject> AllSceneObjects()
        {
            foreach (var root in _roots.ToArray())
                if (!root._destroyed)
                    foreach (var go in root.Walk(true)) yield return go;
        }

        // ---------- components and lifecycle ----------
        internal static Component AddComponent(GameObject go, Type type, bool fromPlaceholder)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException($"AddComponent: {type} is not a concrete component type");
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                go._transform._isRect |= type == typeof(RectTransform);
                return go._transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && !t.IsAbstract && go.FindOwn(t) == null) AddComponent(go, t, fromPlaceholder);
            var c = Create(type);
            c._gameObject = go;
            go._components.Add(c);
            if (fromPlaceholder) Placeholders.FillFields(c);
            if (c is MonoBehaviour mb && go.activeInHierarchy && !go._isAsset) Activate(mb);
            else if (c is Behaviour b && !(c is MonoBehaviour) && go.activeInHierarchy && !go._isAsset) b._awoken = true;
            return c;
        }

        /// <summary>Creates a component as the engine does: through its parameterless constructor, or without one when it has none.</summary>
        internal static Component Create(Type type)
            => type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? (Component)Activator.CreateInstance(type, true)
                : (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);

        /// <summary>Awake (once) and OnEnable for a behaviour that is now active in the scene.</summary>
        static void Activate(MonoBehaviour mb)
        {
            if (mb._destroyed) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                _behaviours.Add(mb);
                Call(mb, "Awake");
                if (mb._destroyed || !mb.gameObject.activeInHierarchy) return;
            }
            if (mb._enabled && !mb._enabledCalled)
            {
                mb._enabledCalled = true;
                Call(mb, "OnEnable");
            }
        }
        static void Deactivate(MonoBehaviour mb)
        {
            if (mb._enabledCalled)
            {
                mb._enabledCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            if (go._isAsset) return;
            // Unity runs the messages over the subtree whose effective activity changed
            var objects = Subtree(go).ToList();
            if (active)
            {
                foreach (var g in objects)
                    foreach (var mb in g._components.OfType<MonoBehaviour>().ToArray())
                        if (g.activeInHierarchy) Activate(mb);
            }
            else
            {
                foreach (var g in objects)
                    foreach (var mb in g._components.OfType<MonoBehaviour>().ToArray())
                    {
                        Deactivate(mb);
                        StopCoroutines(mb, c => true);
                    }
            }
        }
        /// <summary>The object and the descendants whose own active flag chain is on below it.</summary>
        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var c in go._transform._children.ToArray())
                if (c.gameObject._activeSelf)
                    foreach (var g in Subtree(c.gameObject)) yield return g;
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.gameObject == null || !mb.gameObject.activeInHierarchy || mb.gameObject._isAsset) return;
            if (mb._enabled) Activate(mb); else Deactivate(mb);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (_methods)
            {
                if (_methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                    if (m != null) break;
                }
                _methods[(type, name)] = m;
                return m;
            }
        }

        /// <summary>Calls a message method with no arguments; an exception is logged as Unity does.</summary>
        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            try
            {
                var r = m.Invoke(mb, null);
                // A Start, Awake or OnEnable that returns IEnumerator is run as a coroutine here,
                // while Unity allows this for Start only, because Awake and OnEnable cannot be
                // coroutines.
                if (r is IEnumerator e && (name == "Start" || name == "Awake" || name == "OnEnable")) StartCoroutine(mb, e, name);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        internal static bool CallByName(MonoBehaviour mb, string name, object value)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { value } : null);
                if (r is IEnumerator e) StartCoroutine(mb, e, name);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }

        // ---------- destroy ----------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            // An asset GameObject destroyed with no delay goes at once here, while Unity refuses
            // to destroy assets this way and logs an error.
            if (t <= 0 && obj is GameObject g0 && g0._isAsset) { DestroyNow(obj); return; }
            _destroyQueue.Add((obj, Time.time + t));
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    // as in Unity, the hierarchy stays in place while OnDisable and OnDestroy run, the parent's first
                    var tree = go.Walk(true).ToList();
                    foreach (var g in tree)
                        foreach (var c in g._components.ToArray())
                            if (c is MonoBehaviour mb && g.activeInHierarchy) Deactivate(mb);
                    foreach (var c in tree.SelectMany(g => g._components.ToArray()))
                    {
                        if (c is MonoBehaviour mb && mb._awoken) Call(mb, "OnDestroy");
                        if (c is MonoBehaviour m2) StopCoroutines(m2, x => true);
                        c._destroyed = true;
                    }
                    if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
                    else _roots.Remove(go);
                    foreach (var g in tree) g._destroyed = true;
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour cmb)
                    {
                        if (cmb.gameObject.activeInHierarchy) Deactivate(cmb);
                        if (cmb._awoken) Call(cmb, "OnDestroy");
                        StopCoroutines(cmb, x => true);
                    }
                    comp.gameObject?._components.Remove(comp);
                    comp._destroyed = true;
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner._destroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _root = routine, _methodName = methodName };
            co._stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in _coroutines.ToArray())
                if (co._owner == owner && !co._done && which(co)) Finish(co);
        }
        static void Finish(Coroutine co)
        {
            co._done = true;
            co._waitingOn = null;
            _coroutines.Remove(co);
        }

        /// <summary>Runs a coroutine until its next yield and records what it waits on.</summary>
        static void Advance(Coroutine co)
        {
            co._waitingOn = null;
            while (!co._done)
            {
                var top = co._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
                if (co._done) return;
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                switch (y)
                {
                    case null: co._waitingOn = Frame; return;
                    case WaitForSeconds w: co._waitingOn = y; co._resumeAt = Time.time + w._seconds; return;
                    case CustomYieldInstruction _: co._waitingOn = y; return;
                    case IEnumerator e: co._stack.Push(e); continue;
                    case Coroutine c: if (c._done) continue; co._waitingOn = c; return;
                    case AsyncOperation op: Track(op); co._waitingOn = op; return;
                    case WaitForEndOfFrame _: co._waitingOn = y; return;
                    case WaitForFixedUpdate _: co._waitingOn = y; return;
                    default: co._waitingOn = Frame; return;
                }
            }
        }
        static readonly object Frame = new object();

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done) continue;
                if (co._owner._destroyed) { Finish(co); continue; }
                if (ready(co)) Advance(co);
            }
        }
        static bool ReadyAfterUpdate(Coroutine co)
        {
            switch (co._waitingOn)
            {
                case WaitForSeconds _: return Time.time >= co._resumeAt;
                case CustomYieldInstruction c:
                    try { return !c.keepWaiting; } catch (Exception ex) { Debug.LogException(ex); Finish(co); return false; }
                case Coroutine c: return c._done;
                case AsyncOperation op: return op.isDone;
                case WaitForEndOfFrame _: return false;
                case WaitForFixedUpdate _: return false;
                default: return co._waitingOn == Frame;
            }
        }

        // ---------- Invoke ----------
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
            => _invokes.Add(new InvokeEntry { Owner = mb, Method = method, At = Time.time + time, Repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method) => _invokes.RemoveAll(i => i.Owner == mb && (method == null || i.Method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => _invokes.Any(i => i.Owner == mb && (method == null || i.Method == method));

        // ---------- async operations ----------
        /// <summary>Watches an operation so that its completed event fires on the main thread.</summary>
        public static void Track(AsyncOperation op) { if (!_asyncOps.Contains(op)) _asyncOps.Add(op); }

        /// <summary>Work queued for the start of the next frame (scene loads and other deferred host work).</summary>
        static readonly List<Action> _nextFrame = new List<Action>();
        public static void RunNextFrame(Action a) => _nextFrame.Add(a);

        // ---------- the frame ----------
        /// <summary>Runs one frame, paced on the real clock.</summary>
        public static void Step()
        {
            // what was destroyed between frames (an input-script action stands for one in the last frame's Update) goes with that frame
            foreach (var d in _destroyQueue.ToArray())
                if (d.at <= Time.time) { _destroyQueue.Remove(d); DestroyNow(d.obj); }
            var now = _clock.Elapsed.TotalSeconds;
            var wait = _lastFrameAt + FrameSeconds - now;
            // Frames are paced by FrameSeconds on the real clock, and Application.targetFrameRate
            // plays no part in this loop, unlike Unity.
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            now = _clock.Elapsed.TotalSeconds;
            float dt = _lastFrameAt == 0 ? (float)FrameSeconds : (float)(now - _lastFrameAt);
            _lastFrameAt = now;
            Time.Advance(dt);
            Input.BeginFrame();
            MainThreadContext.Install();
            MainThreadContext.RunPending();

            foreach (var a in _nextFrame.ToArray()) { _nextFrame.Remove(a); Safe(a); }
            RunStarts();

            _fixedAccumulator += Time.deltaTime;
            int steps = 0;
            // At most three fixed steps run in a frame, and any time still owed is dropped: with
            // deltaTime 0.1 and fixedDeltaTime 0.02, three steps leave 0.04, then the count test
            // fails with steps at 4 and the 0.04 is thrown away. Unity instead runs as many steps
            // as fit, bounded by maximumDeltaTime.
            while (_fixedAccumulator >= Time.fixedDeltaTime && steps++ < 3)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.InFixedStep = true;
                ForEachLive("FixedUpdate");
                PhysicsStep?.Invoke();
                ResumeCoroutines(co => co._waitingOn is WaitForFixedUpdate);
                Time.InFixedStep = false;
            }
            if (steps > 3) _fixedAccumulator = 0;

            ForEachLive("Update");
            foreach (var op in _asyncOps.ToArray())
            {
                op.Poll();
                if (op.isDone) { _asyncOps.Remove(op); op.Finish(); }
            }
            ResumeCoroutines(ReadyAfterUpdate);
            RunInvokes();
            ForEachLive("LateUpdate");
            ResumeCoroutines(co => co._waitingOn is WaitForEndOfFrame);

            foreach (var d in _destroyQueue.ToArray())
                if (d.at <= Time.time) { _destroyQueue.Remove(d); DestroyNow(d.obj); }
            _behaviours.RemoveAll(b => b._destroyed);
            Input.EndFrame();
            AfterFrame?.Invoke();
        }

        /// <summary>Runs a physics step each fixed update (set by the physics stand-in).</summary>
        public static Action PhysicsStep;

        static void Safe(Action a)
        {
            try { a(); } catch (Exception ex) { Debug.LogException(ex); }
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var pending = _behaviours.Where(b => !b._started && b._awoken && !b._destroyed && b.isActiveAndEnabled).ToList();
                if (pending.Count == 0) return;
                foreach (var b in pending)
                {
                    if (b._started || b._destroyed || !b.isActiveAndEnabled) continue;
                    b._started = true;
                    Call(b, "Start");
                }
            }
        }

        static void ForEachLive(string message)
        {
            foreach (var b in _behaviours.ToArray())
                if (b._started && !b._destroyed && b.isActiveAndEnabled) Call(b, message);
        }

        static void RunInvokes()
        {
            foreach (var i in _invokes.ToArray())
            {
                if (i.At > Time.time) continue;
                if (i.Owner._destroyed) { _invokes.Remove(i); continue; }
                if (i.Repeat > 0) i.At += i.Repeat; else _invokes.Remove(i);
                if (i.Owner.isActiveAndEnabled || i.Repeat <= 0) CallByName(i.Owner, i.Method, null);
            }
        }

        /// <summary>Runs frames for the given seconds of real time.</summary>
        public static void RunFor(double seconds)
        {
            var end = _clock.Elapsed.TotalSeconds + seconds;
            do Step(); while (_clock.Elapsed.TotalSeconds < end);
        }
        /// <summary>Runs frames until the condition holds or the timeout passes; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, double timeoutSeconds = 10)
        {
            var end = _clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!condition())
            {
                if (_clock.Elapsed.TotalSeconds > end) return false;
                Step();
            }
            return true;
        }
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }

        /// <summary>Destroys every object and clears the loop's state (for a fresh start in the same process).</summary>
        public static void Reset()
        {
            foreach (var r in _roots.ToArray()) DestroyNow(r);
            _roots.Clear(); _behaviours.Clear(); _coroutines.Clear(); _destroyQueue.Clear(); _invokes.Clear(); _asyncOps.Clear(); _nextFrame.Clear();
            _fixedAccumulator = 0;
            CurrentSceneHandle = 1;
            MainThreadContext.Clear();
            ResetHooks?.Invoke();
        }
        /// <summary>Other parts of the stand-in clear their caches here on Reset.</summary>
        public static event Action ResetHooks;

        /// <summary>Loads a scene: destroys the old scene's roots (but DontDestroyOnLoad ones) and lets the host build the new one.</summary>
        internal static void ReplaceScene(int handle)
        {
            foreach (var r in _roots.ToArray())
                if (!r._dontDestroyOnLoad) DestroyNow(r);
                else r._sceneHandle = -1;
            CurrentSceneHandle = handle;
        }
    }
}
