// Stand-in for Unity's UnityEngine.UI.ScrollRect: normalized positions computed from the rects, drag moves the content, onValueChanged when the content moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        RectTransform _content, _viewport;
        Vector2 _dragStartPointer, _dragStartContent;
        bool _dragging;
        Rect? _seenContent;
        Rect _seenView;

        /// <summary>The scrolled content; on a placeholder it is the child Viewport/Content, where Unity's Scroll View keeps it.</summary>
        public RectTransform content { get => _content = Wired(_content, "Viewport/Content"); set => _content = value; }
        /// <summary>The visible area: on a placeholder the child Viewport; otherwise this object's rect when unset.</summary>
        public RectTransform viewport { get => _viewport = Wired(_viewport, "Viewport"); set => _viewport = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        /// <summary>Fires (in LateUpdate, as Unity's) whenever the content or the view moved or changed size.</summary>
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        RectTransform Wired(RectTransform current, string path)
        {
            if (current != null || !gameObject.IsPlaceholder) return current;
            var t = transform.Find(path);
            if (t == null) return null;
            t._isRect = true;
            return (RectTransform)t;
        }
        /// <summary>The view without creating anything: the viewport, else an existing Viewport child of a placeholder, else this rect.</summary>
        RectTransform View
        {
            get
            {
                var v = _viewport != null ? _viewport : gameObject.IsPlaceholder ? transform.FindStrict("Viewport") : null;
                var t = v != null ? v : transform;
                t._isRect = true;
                return (RectTransform)t;
            }
        }

        /// <summary>The content's rect in the view's local space (the view's own rect when there is no content).</summary>
        Rect ContentInView(RectTransform view)
        {
            var c = content;
            if (c == null) return view.rect;
            var corners = new Vector3[4];
            c.GetWorldCorners(corners);
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (var w in corners)
            {
                Vector2 p = view.InverseTransformPoint(w);
                min = Vector2.Min(min, p); max = Vector2.Max(max, p);
            }
            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }

        /// <summary>0 with the content's left (bottom) edge at the view's, 1 with its right (top) edge at the view's.</summary>
        float GetNormalized(int axis)
        {
            var view = View;
            Rect cr = ContentInView(view), vr = view.rect;
            float contentSize = axis == 0 ? cr.width : cr.height, viewSize = axis == 0 ? vr.width : vr.height;
            float contentMin = axis == 0 ? cr.xMin : cr.yMin, viewMin = axis == 0 ? vr.xMin : vr.yMin;
            if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        /// <summary>Moves the content so that the given share of its hidden part lies before the view's edge.</summary>
        void SetNormalized(float value, int axis)
        {
            var c = content;
            if (c == null) return;
            var view = View;
            Rect cr = ContentInView(view), vr = view.rect;
            float contentSize = axis == 0 ? cr.width : cr.height, viewSize = axis == 0 ? vr.width : vr.height;
            float contentMin = axis == 0 ? cr.xMin : cr.yMin, viewMin = axis == 0 ? vr.xMin : vr.yMin;
            float delta = viewMin - value * (contentSize - viewSize) - contentMin;
            if (Mathf.Abs(delta) < 1e-4f) return;
            c.position += view.TransformVector(axis == 0 ? new Vector3(delta, 0, 0) : new Vector3(0, delta, 0));
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(GetNormalized(0), GetNormalized(1));
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }

        public virtual void StopMovement() => velocity = Vector2.zero;

        /// <summary>A new instance (a clone too) has seen nothing yet, so its first LateUpdate reports the position.</summary>
        protected override void Awake() { _seenContent = null; _dragging = false; }

        protected virtual void LateUpdate()
        {
            if (_content == null) return;
            var view = View;
            Rect cr = ContentInView(view), vr = view.rect;
            if (_seenContent == cr && _seenView == vr) return;
            _seenContent = cr; _seenView = vr;
            onValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            _dragging = true;
            _dragStartPointer = eventData.position;
            _dragStartContent = content.anchoredPosition;
        }
        /// <summary>Moves the content with the pointer along the enabled axes (no elasticity or inertia).</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            var d = eventData.position - _dragStartPointer;
            content.anchoredPosition = _dragStartContent + new Vector2(horizontal ? d.x : 0, vertical ? d.y : 0);
        }
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) _dragging = false;
        }
    }
}
