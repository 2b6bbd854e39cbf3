// Stand-in for Unity's Canvas, CanvasRenderer and the UI Outline effect (settings kept; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    /// <summary>The root of a UI tree (its worldCamera is in RectTransformUtility.cs, beside the other camera members).</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    /// <summary>Where a Graphic's geometry would go; it holds nothing.</summary>
    public sealed class CanvasRenderer : Component { }
}

namespace UnityEngine.UI
{
    public class Outline : UIBehaviour { }
}
