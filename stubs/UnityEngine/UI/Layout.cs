// Stand-in for Unity's UI layout: RectOffset, LayoutGroup and its kinds, AspectRatioFitter (sizes its rect), LayoutRebuilder (settings kept; built-in groups do no layout maths).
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
    /// <summary>Arranges its children: the stand-in lays out the enabled groups after each frame, as Unity's canvas update
    /// does, and when LayoutRebuilder is asked to.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        static readonly List<LayoutGroup> _enabledGroups = new List<LayoutGroup>();
        static LayoutGroup()
        {
            Engine.AfterFrame += () => { foreach (var g in _enabledGroups.ToArray()) if (g.isActiveAndEnabled) try { LayoutRebuilder.Rebuild(g); } catch (Exception ex) { Debug.LogException(ex); } };
            Engine.ResetHooks += _enabledGroups.Clear;
        }
        protected override void OnEnable() => _enabledGroups.Add(this);
        protected override void OnDisable() => _enabledGroups.Remove(this);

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

    /// <summary>Resizes its rect to the aspect ratio when the mode or ratio is set, as Unity's does (anchors are not laid out: the size goes to sizeDelta).</summary>
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }
        AspectMode _mode;
        float _ratio = 1f;
        public AspectMode aspectMode { get => _mode; set { _mode = value; UpdateRect(); } }
        public float aspectRatio { get => _ratio; set { _ratio = value; UpdateRect(); } }
        protected override void OnEnable() => UpdateRect();

        void UpdateRect()
        {
            if (!isActiveAndEnabled || _ratio <= 0f) return;
            var rt = (RectTransform)transform;
            var size = rt.sizeDelta;
            var parent = transform.parent is RectTransform p ? p.rect.size : size;
            switch (_mode)
            {
                case AspectMode.WidthControlsHeight: rt.sizeDelta = new Vector2(size.x, size.x / _ratio); break;
                case AspectMode.HeightControlsWidth: rt.sizeDelta = new Vector2(size.y * _ratio, size.y); break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    rt.anchoredPosition = Vector2.zero;
                    rt.sizeDelta = (parent.y * _ratio < parent.x) ^ (_mode == AspectMode.FitInParent)
                        ? new Vector2(parent.x, parent.x / _ratio) : new Vector2(parent.y * _ratio, parent.y);
                    break;
            }
        }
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
        internal static void Rebuild(LayoutGroup g) { g.CalculateLayoutInputHorizontal(); g.CalculateLayoutInputVertical(); g.SetLayoutHorizontal(); g.SetLayoutVertical(); }
    }
}
