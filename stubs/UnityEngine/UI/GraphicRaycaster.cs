// Stand-in for Unity's GraphicRaycaster: the canvas's graphics under a screen point, front-most first (a screen-space overlay canvas: world units are pixels).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>Adds the active raycast-target graphics whose rect holds the point; later in the hierarchy is drawn on top, so it comes first.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                var g = graphics[i];
                if (g.raycastTarget && g.isActiveAndEnabled && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, null))
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, module = this, depth = i, screenPosition = eventData.position });
            }
        }
    }
}
