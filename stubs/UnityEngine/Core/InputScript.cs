// Stand-in for the device and the user: runs the input script (wait, click, type, select, slide, tap, drag, key, pick, print, tree).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>Implemented by the UI stand-ins so that the input script can drive and print them.</summary>
    public interface IScriptTextInput { void ScriptType(string text); }
    public interface IScriptSelectable { void ScriptSelect(int index); }
    public interface IScriptSlidable { void ScriptSlide(float value); }
    public interface IScriptDescribed { string ScriptDescribe(); }

    public static class InputScript
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>Where print, tree and the script's own messages go.</summary>
        public static TextWriter Output { get => _output ?? Console.Out; set => _output = value; }
        static TextWriter _output;
        /// <summary>Folder against which `pick FILE` paths are resolved.</summary>
        public static string BaseFolder { get; set; } = Directory.GetCurrentDirectory();

        public static void Run(IEnumerable<string> lines)
        {
            foreach (var raw in lines) Execute(raw);
        }

        /// <summary>Runs one command of the input script, then lets the frames it needs pass.</summary>
        public static void Execute(string line)
        {
            var args = Split(line);
            if (args.Count == 0 || args[0].StartsWith("#")) return;
            string cmd = args[0].ToLowerInvariant();
            try
            {
                switch (cmd)
                {
                    case "wait": Engine.RunFor(F(args, 1)); return;
                    case "click": Click(args[1]); break;
                    case "type": WithComponent<IScriptTextInput>(args[1], c => c.ScriptType(args.Count > 2 ? string.Join(" ", args.Skip(2)) : "")); break;
                    case "select": WithComponent<IScriptSelectable>(args[1], c => c.ScriptSelect((int)F(args, 2))); break;
                    case "slide": WithComponent<IScriptSlidable>(args[1], c => c.ScriptSlide(F(args, 2))); break;
                    case "tap":
                        Input.QueuePointer(new Vector2(F(args, 1), F(args, 2)), true);
                        Input.QueuePointer(new Vector2(F(args, 1), F(args, 2)), false);
                        break;
                    case "drag":
                    {
                        var a = new Vector2(F(args, 1), F(args, 2)); var b = new Vector2(F(args, 3), F(args, 4));
                        int steps = args.Count > 5 ? (int)F(args, 5) : 12;
                        Input.QueuePointer(a, true);
                        for (int i = 1; i <= steps; i++) Input.QueuePointer(Vector2.Lerp(a, b, i / (float)steps), null);
                        Input.QueuePointer(b, false);
                        break;
                    }
                    case "key":
                    {
                        var key = Input.KeyOf(args[1]);
                        if (key == KeyCode.None) { Say($"input: unknown key {args[1]}"); return; }
                        Input.QueueKey(key, true);
                        int frames = args.Count > 2 ? (int)(F(args, 2) * 60) : 0;
                        for (int i = 0; i < frames; i++) Input.QueueIdleFrame();
                        Input.QueueKey(key, false);
                        break;
                    }
                    case "pick": DevicePicker.QueuePick(Path.GetFullPath(Path.Combine(BaseFolder, args[1]))); return;
                    case "print": { var go = Resolve(args[1]); if (go != null) Say(Describe(go, args[1], 0)); return; }
                    case "tree": { var go = Resolve(args[1]); if (go != null) Say(Tree(go, 0)); return; }
                    default: Say($"input: unknown command {args[0]}"); return;
                }
            }
            catch (ArgumentOutOfRangeException) { Say($"input: missing argument in '{line.Trim()}'"); return; }
            while (Input.HasPendingEvents) Engine.Step();
            Engine.Step();
        }

        static float F(List<string> args, int i) => float.Parse(args[i], Inv);
        static void Say(string s) { Output.WriteLine(s); Output.Flush(); }

        static List<string> Split(string line)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var ch in line ?? "")
            {
                if (ch == '"') { quoted = !quoted; any = true; continue; }
                if (char.IsWhiteSpace(ch) && !quoted) { if (any) list.Add(sb.ToString()); sb.Clear(); any = false; continue; }
                sb.Append(ch); any = true;
            }
            if (any) list.Add(sb.ToString());
            return list;
        }

        /// <summary>Finds RootName/child/child among the scene's roots (inactive ones too), creating nothing; a step `#N` is the
        /// Nth child, whatever its name (lists repeat names, and a name may hold a '/').</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            foreach (var root in Engine.Roots())
                if (root.name == parts[0])
                {
                    var t = root.transform;
                    foreach (var part in parts.Skip(1).Where(p => p.Length > 0))
                        if (t != null) t = part.StartsWith("#") && int.TryParse(part.Substring(1), out int n) ? (n >= 1 && n <= t.childCount ? t.GetChild(n - 1) : null) : t.FindStrict(part);
                    if (t != null) return t.gameObject;
                }
            return null;
        }
        static GameObject Resolve(string path)
        {
            var go = Find(path);
            if (go == null) Say($"input: no object {path}");
            return go;
        }

        static void Click(string path)
        {
            var go = Resolve(path);
            if (go == null) return;
            if (!go.activeInHierarchy) { Say($"input: {path} is inactive"); return; }
            // The events go straight to the named object and up its parents through
            // ExecuteHierarchy, with the pointer at position zero. In Unity, a real click reaches
            // whichever object an EventSystem raycast finds under the pointer, so here an object
            // covered by another one still gets the click.
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, clickCount = 1, pointerPress = go, position = Vector2.zero };
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            if (ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler) == null)
                Say($"input: nothing to click at {path}");
        }

        static void WithComponent<T>(string path, Action<T> act) where T : class
        {
            var go = Resolve(path);
            if (go == null) return;
            if (!go.activeInHierarchy) { Say($"input: {path} is inactive"); return; }
            var c = go.GetComponents<Component>().OfType<T>().FirstOrDefault();
            if (c == null) { Say($"input: {path} has no {typeof(T).Name.Replace("IScript", "").ToLowerInvariant()} control"); return; }
            act(c);
        }

        static string Describe(GameObject go, string label, int depth)
        {
            var sb = new StringBuilder();
            sb.Append(new string(' ', depth * 2)).Append(label).Append(go.activeInHierarchy ? " [active]" : go.activeSelf ? " [active, parent inactive]" : " [inactive]");
            foreach (var d in go.GetComponents<Component>().OfType<IScriptDescribed>())
            {
                var s = d.ScriptDescribe();
                if (!string.IsNullOrEmpty(s)) sb.Append(' ').Append(s);
            }
            if (!go.transform._isRect && go.GetComponentsInParent<Canvas>(true).Length == 0) // a scene object, not UI: where it stands, and its turn
                sb.Append(string.Format(Inv, " pos=({0:0.###}, {1:0.###}, {2:0.###}) rotY={3:0.#}", go.transform.position.x, go.transform.position.y, go.transform.position.z, go.transform.eulerAngles.y));
            foreach (Transform child in go.transform)
                sb.Append('\n').Append(Describe(child.gameObject, child.name, depth + 1));
            return sb.ToString();
        }

        static string Tree(GameObject go, int depth)
        {
            var sb = new StringBuilder();
            sb.Append(new string(' ', depth * 2)).Append(go.name).Append(go.activeSelf ? "" : " (inactive)");
            var comps = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name).ToList();
            if (comps.Count > 0) sb.Append(" : ").Append(string.Join(", ", comps));
            foreach (Transform child in go.transform) sb.Append('\n').Append(Tree(child.gameObject, depth + 1));
            return sb.ToString();
        }
    }
}
