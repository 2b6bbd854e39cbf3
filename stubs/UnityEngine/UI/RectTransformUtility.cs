// Stand-in for Unity's RectTransformUtility and the UI's camera members (Canvas.worldCamera, PointerEventData.pressEventCamera): plain screen/rect arithmetic.
namespace UnityEngine
{
    public sealed partial class Canvas
    {
        public Camera worldCamera { get; set; }
    }

    /// <summary>Screen/rect conversions; a null camera means a screen-space overlay canvas, whose world space is screen pixels.</summary>
    public static class RectTransformUtility
    {
        /// <summary>Where the screen point meets the rect's plane, in world space; a null camera means a screen-space overlay canvas.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            if (rect == null) return false;
            // With no camera, this stub takes the rect's z and ignores its rotation. Unity casts a
            // forward ray from the point onto the rect's plane, so tilted rects give other points.
            if (cam == null) { worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z); return true; }
            var ray = cam.ScreenPointToRay(screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!plane.Raycast(ray, out float enter)) return false;
            worldPoint = ray.GetPoint(enter);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }
}

namespace UnityEngine.EventSystems
{
    public partial class PointerEventData
    {
        /// <summary>The camera of the UI under the press: the stand-in does no UI raycasting, so none (an overlay canvas).</summary>
        public Camera pressEventCamera => null;
    }
}
