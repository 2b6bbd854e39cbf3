// Stand-in for Unity's UnityEngine.UI graphics: Graphic, MaskableGraphic, Image, RawImage and Text (nothing is drawn).
using System.Globalization;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI element that would draw: its colour and its RectTransform.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { transform._isRect = true; return (RectTransform)transform; } }

        internal static string Quote(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";
        internal static string Num(float f) => f.ToString("0.###", CultureInfo.InvariantCulture);
    }

    public abstract class MaskableGraphic : Graphic { }

    /// <summary>The input script prints `fill=…` for a Filled image.</summary>
    public class Image : MaskableGraphic, IScriptDescribed
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }

        string IScriptDescribed.ScriptDescribe() => type == Type.Filled ? "fill=" + Num(_fillAmount) : null;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    /// <summary>The input script prints `text="…"`.</summary>
    public class Text : MaskableGraphic, IScriptDescribed
    {
        string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }
        string IScriptDescribed.ScriptDescribe() => "text=" + Quote(_text);
    }
}
