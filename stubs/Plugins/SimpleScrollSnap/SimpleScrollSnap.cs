// Stand-in for the Simple Scroll-Snap plugin (DanielLochner.Assets.SimpleScrollSnap): panel paging over a ScrollRect's content.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DanielLochner.Assets.SimpleScrollSnap
{
    /// <summary>
    /// Pages through panels, the children of the ScrollRect's content. Going to a panel clamps the number to the
    /// panels there are, moves the content so that the panel sits at the viewport's centre, and raises
    /// onPanelChanged when the current panel changes. A drag along the scroll axis that ends further than
    /// <see cref="SwipeThreshold"/> pixels away swipes to the next or previous panel; a shorter one snaps back.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class SimpleScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>Pixels a drag must cover to swipe to the neighbouring panel.</summary>
        public const float SwipeThreshold = 50f;

        public UnityEvent onPanelChanged = new UnityEvent();

        Vector2 _dragStart;

        public int CurrentPanel { get; private set; }
        public int NumberOfPanels => Content != null ? Content.childCount : 0;

        ScrollRect Scroll => GetComponent<ScrollRect>();
        RectTransform Content => Scroll != null ? Scroll.content : null;
        bool Horizontal => Scroll == null || Scroll.horizontal || !Scroll.vertical;

        public void GoToPanel(int panelNumber)
        {
            int count = NumberOfPanels;
            int target = count == 0 ? 0 : Mathf.Clamp(panelNumber, 0, count - 1);
            Centre(target);
            if (target == CurrentPanel) return;
            CurrentPanel = target;
            onPanelChanged.Invoke();
        }
        public void GoToNextPanel() => GoToPanel(CurrentPanel + 1);
        public void GoToPreviousPanel() => GoToPanel(CurrentPanel - 1);
        public void GoToFirstPanel() => GoToPanel(0);

        /// <summary>Moves the content along the scroll axis so the panel's centre is at the viewport's centre.</summary>
        void Centre(int panel)
        {
            var content = Content;
            if (content == null || panel >= content.childCount) return;
            var scroll = Scroll;
            var view = scroll.viewport != null ? scroll.viewport : (RectTransform)scroll.transform;
            var target = content.GetChild(panel);
            var targetCentre = target is RectTransform rt ? rt.TransformPoint(rt.rect.center) : target.position;
            var shift = (Vector3)view.rect.center - view.InverseTransformPoint(targetCentre);
            if (Horizontal) shift.y = 0; else shift.x = 0;
            shift.z = 0;
            content.position += view.TransformVector(shift);
        }

        public void OnBeginDrag(PointerEventData eventData) => _dragStart = eventData.position;

        public void OnEndDrag(PointerEventData eventData)
        {
            var d = eventData.position - _dragStart;
            float along = Horizontal ? d.x : d.y;
            if (along <= -SwipeThreshold) { if (Horizontal) GoToNextPanel(); else GoToPreviousPanel(); }
            else if (along >= SwipeThreshold) { if (Horizontal) GoToPreviousPanel(); else GoToNextPanel(); }
            else GoToPanel(CurrentPanel);
        }
    }
}
