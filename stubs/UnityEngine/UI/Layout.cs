// Stand-in for Unity's UI layout: RectOffset, LayoutGroup and its kinds, AspectRatioFitter, LayoutRebuilder (settings kept; built-in groups do no layout maths).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Arranges its children; the stand-in runs a group's layout only when LayoutRebuilder is asked to.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        readonly List<RectTransform> _rectChildren = new List<RectTransform>();
        public RectOffset padding { get; set; } = new RectOffset();
        protected RectTransform rectTransform { get { transform._isRect = true; return (RectTransform)transform; } }
        /// <summary>The active children that take part in the layout (gathered by CalculateLayoutInputHorizontal).</summary>
        protected List<RectTransform> rectChildren => _rectChildren;

        public virtual void CalculateLayoutInputHorizontal()
        {
            _rectChildren.Clear();
            foreach (Transform child in transform)
                if (child.gameObject.activeInHierarchy) { child._isRect = true; _rectChildren.Add((RectTransform)child); }
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        /// <summary>Sizes a child and places it pos from this rect's left edge (axis 0) or top edge (axis 1).</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            var own = rectTransform.rect;
            rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
            var p = rect.anchoredPosition;
            if (axis == 0) p.x = own.xMin + pos + size * rect.pivot.x;
            else p.y = own.yMax - pos - size * (1f - rect.pivot.y);
            rect.anchoredPosition = p;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() { }
    }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() { }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }
        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;
    }

    public static class LayoutRebuilder
    {
        /// <summary>Runs the enabled layout groups under the rect: inputs children first, then the placing, as Unity's rebuild orders them.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            var groups = Array.FindAll(layoutRoot.GetComponentsInChildren<LayoutGroup>(), g => g.isActiveAndEnabled);
            for (int i = groups.Length - 1; i >= 0; i--) { groups[i].CalculateLayoutInputHorizontal(); groups[i].CalculateLayoutInputVertical(); }
            foreach (var g in groups) { g.SetLayoutHorizontal(); g.SetLayoutVertical(); }
        }
    }
}
