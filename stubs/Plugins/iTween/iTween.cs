// Stand-in for the iTween tweening plugin (class iTween): tweens run over time on a hidden iTween component of the target.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens position, rotation, scale, alpha or a plain value over time. Each target gets one hidden iTween
/// component whose Update advances its tweens by Time.deltaTime through the ease curve. Hashtable keys are
/// read case-insensitively; callbacks ("onstart", "onupdate", "oncomplete") are method names sent with
/// SendMessage to "...target" (a GameObject) or else to the tween's own target.
/// </summary>
public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only three ease types exist here, while iTween's own enum has many more (easeInQuad, spring,
    /// bounce and others); ParseEase turns any other name into easeOutExpo, which is also iTween's
    /// default.
    /// </summary>
    public enum EaseType { linear, easeInOutSine, easeOutExpo }

    enum Kind { Move, Rotate, Scale, Fade, Value }

    /// <summary>One running tween.</summary>
    sealed class Tween
    {
        public Kind Kind;
        public bool By;
        public Hashtable Args;
        public float Time = 1f, Delay, Elapsed;
        public bool Started;
        public EaseType Ease = EaseType.easeOutExpo;
        public string Loop = "none";
        public bool Local;
        public Vector3 From, To;
        public Quaternion StartRotation;
        public object ValueFrom, ValueTo;
        public List<(Renderer renderer, Color start)> FadeTargets;
        public float FadeTo;
    }

    readonly List<Tween> _tweens = new List<Tween>();

    // ---------- the calls src makes ----------

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0) { Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
        for (int i = 0; i < args.Length - 1; i += 2) table.Add(args[i], args[i + 1]);
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, Kind.Move, false, args);

    public static void RotateTo(GameObject target, Vector3 rotation, float time) => RotateTo(target, Hash("rotation", rotation, "time", time));
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, Kind.Rotate, false, args);

    /// <summary>Rotates by "amount" (or "x"/"y"/"z") in full turns (1 = 360 degrees) in the target's own space.</summary>
    public static void RotateBy(GameObject target, Hashtable args) => Launch(target, Kind.Rotate, true, args);

    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, Kind.Scale, false, args);

    /// <summary>Fades the alpha of the target's (and by default its children's) renderer colours to "alpha"/"amount".</summary>
    public static void FadeTo(GameObject target, Hashtable args) => Launch(target, Kind.Fade, false, args);

    /// <summary>Interpolates "from" to "to" (float, Vector2, Vector3, Color or Rect) and sends each value to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, Kind.Value, false, args);

    // ---------- launching ----------

    static void Launch(GameObject target, Kind kind, bool by, Hashtable args)
    {
        if (target == null) { Debug.LogError("iTween Error: the target GameObject is null."); return; }
        // Only the keys read here, in Begin and in Callback take effect; other iTween keys such as
        // "ignoretimescale", "name", "orienttopath" or "looktarget" stay in Args but are ignored,
        // while iTween itself honours them.
        args = Clean(args);
        var t = new Tween { Kind = kind, By = by, Args = args };
        if (args.ContainsKey("time")) t.Time = Num(args["time"]);
        if (args.ContainsKey("delay")) t.Delay = Num(args["delay"]);
        if (args.ContainsKey("islocal")) t.Local = Convert.ToBoolean(args["islocal"]);
        if (args.ContainsKey("easetype")) t.Ease = ParseEase(args["easetype"]);
        if (args.ContainsKey("looptype")) t.Loop = args["looptype"]?.ToString() ?? "none";
        if (kind == Kind.Value)
        {
            if (!args.ContainsKey("from") || !args.ContainsKey("to") || !args.ContainsKey("onupdate"))
            {
                Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
                return;
            }
            t.ValueFrom = args["from"];
            t.ValueTo = args["to"];
        }

        var runner = target.GetComponent<iTween>();
        if (runner == null)
        {
            runner = target.AddComponent<iTween>();
            runner.hideFlags = HideFlags.HideInInspector;
        }
        // a new tween of the same kind replaces the running one (value tweens run side by side)
        if (kind != Kind.Value) runner._tweens.RemoveAll(x => x.Kind == kind);
        runner._tweens.Add(t);
    }

    /// <summary>Keys lower-cased, as iTween reads them.</summary>
    static Hashtable Clean(Hashtable args)
    {
        var clean = new Hashtable();
        if (args == null) return clean;
        foreach (DictionaryEntry e in args) clean[e.Key.ToString().ToLowerInvariant()] = e.Value;
        return clean;
    }

    static float Num(object o) => o is float f ? f : Convert.ToSingle(o, System.Globalization.CultureInfo.InvariantCulture);

    static EaseType ParseEase(object o)
    {
        if (o is EaseType e) return e;
        return Enum.TryParse(o?.ToString(), true, out EaseType parsed) ? parsed : EaseType.easeOutExpo;
    }

    // ---------- running ----------

    void Update()
    {
        foreach (var t in _tweens.ToArray())
        {
            if (!_tweens.Contains(t)) continue;
            if (!t.Started)
            {
                if (t.Delay > 0f) { t.Delay -= UnityEngine.Time.deltaTime; if (t.Delay > 0f) continue; }
                Begin(t);
                if (!_tweens.Contains(t)) continue;
            }
            t.Elapsed += UnityEngine.Time.deltaTime;
            float p = t.Time <= 0f ? 1f : Mathf.Clamp01(t.Elapsed / t.Time);
            Apply(t, Ease(t.Ease, p));
            if (t.Kind != Kind.Value) Callback(t, "onupdate", t.Args.ContainsKey("onupdateparams") ? t.Args["onupdateparams"] : null);
            if (p >= 1f) Complete(t);
        }
    }

    /// <summary>Reads the start values (at the moment the tween begins, after its delay) and the end values.</summary>
    void Begin(Tween t)
    {
        t.Started = true;
        var a = t.Args;
        var tr = transform;
        switch (t.Kind)
        {
            case Kind.Move:
                t.From = t.Local ? tr.localPosition : tr.position;
                t.To = a.ContainsKey("position") ? VectorArg(a["position"], t.Local, Kind.Move) : t.From;
                t.To = Components(a, t.To);
                break;
            case Kind.Rotate:
                if (t.By)
                {
                    t.StartRotation = tr.localRotation;
                    t.From = Vector3.zero;
                    t.To = Components(a, a.ContainsKey("amount") ? (Vector3)a["amount"] : Vector3.zero) * 360f;
                }
                else
                {
                    t.From = t.Local ? tr.localEulerAngles : tr.eulerAngles;
                    t.To = a.ContainsKey("rotation") ? VectorArg(a["rotation"], t.Local, Kind.Rotate) : t.From;
                    t.To = Components(a, t.To);
                    // the shortest way round on each axis
                    t.To = new Vector3(t.From.x + Mathf.DeltaAngle(t.From.x, t.To.x), t.From.y + Mathf.DeltaAngle(t.From.y, t.To.y), t.From.z + Mathf.DeltaAngle(t.From.z, t.To.z));
                }
                break;
            case Kind.Scale:
                t.From = tr.localScale;
                t.To = a.ContainsKey("scale") ? VectorArg(a["scale"], true, Kind.Scale) : t.From;
                t.To = Components(a, t.To);
                break;
            case Kind.Fade:
                t.FadeTo = a.ContainsKey("alpha") ? Num(a["alpha"]) : a.ContainsKey("amount") ? Num(a["amount"]) : 0f;
                bool children = !a.ContainsKey("includechildren") || Convert.ToBoolean(a["includechildren"]);
                t.FadeTargets = new List<(Renderer, Color)>();
                foreach (var r in children ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>())
                    t.FadeTargets.Add((r, r is SpriteRenderer sr ? sr.color : r.material.color));
                break;
        }
        if (a.ContainsKey("speed") && t.Kind != Kind.Value)
        {
            float distance = t.Kind == Kind.Fade ? 1f : Vector3.Distance(t.From, t.To);
            float speed = Num(a["speed"]);
            if (speed > 0f) t.Time = distance / speed;
        }
        Callback(t, "onstart", a.ContainsKey("onstartparams") ? a["onstartparams"] : null);
    }

    /// <summary>"x", "y", "z" override single components of the end value.</summary>
    static Vector3 Components(Hashtable a, Vector3 v)
    {
        if (a.ContainsKey("x")) v.x = Num(a["x"]);
        if (a.ContainsKey("y")) v.y = Num(a["y"]);
        if (a.ContainsKey("z")) v.z = Num(a["z"]);
        return v;
    }

    static Vector3 VectorArg(object o, bool local, Kind kind)
    {
        if (o is Transform t)
        {
            switch (kind)
            {
                case Kind.Move: return local ? t.localPosition : t.position;
                case Kind.Rotate: return local ? t.localEulerAngles : t.eulerAngles;
                default: return t.localScale;
            }
        }
        if (o is Vector2 v2) return v2;
        return (Vector3)o;
    }

    void Apply(Tween t, float e)
    {
        var tr = transform;
        switch (t.Kind)
        {
            case Kind.Move:
                var pos = Vector3.LerpUnclamped(t.From, t.To, e);
                if (t.Local) tr.localPosition = pos; else tr.position = pos;
                break;
            case Kind.Rotate:
                var euler = Vector3.LerpUnclamped(t.From, t.To, e);
                if (t.By) tr.localRotation = t.StartRotation * Quaternion.Euler(euler);
                else if (t.Local) tr.localRotation = Quaternion.Euler(euler);
                else tr.rotation = Quaternion.Euler(euler);
                break;
            case Kind.Scale:
                tr.localScale = Vector3.LerpUnclamped(t.From, t.To, e);
                break;
            case Kind.Fade:
                foreach (var (r, start) in t.FadeTargets)
                {
                    if (r == null) continue;
                    var c = start;
                    c.a = Mathf.LerpUnclamped(start.a, t.FadeTo, e);
                    if (r is SpriteRenderer sr) sr.color = c; else r.material.color = c;
                }
                break;
            case Kind.Value:
                Callback(t, "onupdate", ValueAt(t.ValueFrom, t.ValueTo, e));
                break;
        }
    }

    static object ValueAt(object from, object to, float e)
    {
        switch (from)
        {
            case Vector3 v: return Vector3.LerpUnclamped(v, (Vector3)to, e);
            case Vector2 v: return Vector2.LerpUnclamped(v, (Vector2)to, e);
            case Color c: return Color.LerpUnclamped(c, (Color)to, e);
            case Rect r:
                var rt = (Rect)to;
                return new Rect(Mathf.LerpUnclamped(r.x, rt.x, e), Mathf.LerpUnclamped(r.y, rt.y, e), Mathf.LerpUnclamped(r.width, rt.width, e), Mathf.LerpUnclamped(r.height, rt.height, e));
            default: return Mathf.LerpUnclamped(Num(from), Num(to), e);
        }
    }

    void Complete(Tween t)
    {
        Callback(t, "oncomplete", t.Args.ContainsKey("oncompleteparams") ? t.Args["oncompleteparams"] : null);
        switch (t.Loop.ToLowerInvariant())
        {
            case "loop":
                t.Elapsed = 0f;
                Apply(t, 0f);
                break;
            case "pingpong":
                t.Elapsed = 0f;
                (t.From, t.To) = (t.To, t.From);
                (t.ValueFrom, t.ValueTo) = (t.ValueTo, t.ValueFrom);
                if (t.By) { t.StartRotation = transform.localRotation; t.To = -t.From; t.From = Vector3.zero; }
                break;
            default:
                _tweens.Remove(t);
                break;
        }
    }

    /// <summary>Sends the callback named under the key to "&lt;key&gt;target" or else to this tween's target.</summary>
    void Callback(Tween t, string key, object value)
    {
        if (!t.Args.ContainsKey(key)) return;
        var receiver = t.Args.ContainsKey(key + "target") ? t.Args[key + "target"] as GameObject : gameObject;
        if (receiver == null) return;
        switch (t.Args[key])
        {
            case string method: receiver.SendMessage(method, value, SendMessageOptions.DontRequireReceiver); break;
            case Action<object> action: action(value); break;
        }
    }

    static float Ease(EaseType type, float p)
    {
        switch (type)
        {
            case EaseType.linear: return p;
            case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * p) - 1f);
            default: return p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
        }
    }
}
