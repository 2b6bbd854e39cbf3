// Stand-in for the UnitHelper conversions (Assets.Plugins.UnitHelper): inches, screen pixels, world units and canvas units, computed for real.
using UnityEngine;

namespace Assets.Plugins.UnitHelper
{
    /// <summary>
    /// Converts physical sizes (inches, through Screen.dpi; 96 when the screen reports none) to screen pixels,
    /// world units (through the camera's projection, measured where its centre ray meets the ground plane y = 0)
    /// and canvas units (anchored positions in a canvas of the given size, centre anchors).
    /// </summary>
    public static class UnitHelper
    {
        const float FallbackDpi = 96f;

        static float Dpi => Screen.dpi > 0f ? Screen.dpi : FallbackDpi;

        public static float InchesToScreenUnits(float inches) => inches * Dpi;

        public static float ScreenUnitsToInches(float screenUnits) => screenUnits / Dpi;

        /// <summary>World length that covers the given inches on screen.</summary>
        public static float InchesToWorldUnits(float inches, Camera camera) => InchesToScreenUnits(inches) * WorldUnitsPerPixel(camera);

        /// <summary>The anchored position in a canvas of canvasSize (centre anchors) at which the world point appears.</summary>
        public static Vector2 WorldToCanvasPoint(Vector3 worldPoint, Vector2 canvasSize, Camera camera = null)
        {
            camera = camera != null ? camera : Camera.main;
            if (camera == null) return Vector2.zero;
            var vp = camera.WorldToViewportPoint(worldPoint);
            return new Vector2((vp.x - 0.5f) * canvasSize.x, (vp.y - 0.5f) * canvasSize.y);
        }

        /// <summary>The canvas length (canvas of canvasSize over the whole screen) that a world length spans on screen.</summary>
        public static float WorldToCanvasUnits(float worldUnits, Vector2 canvasSize, Camera camera = null)
        {
            camera = camera != null ? camera : Camera.main;
            float pixels = worldUnits / WorldUnitsPerPixel(camera);
            float screenHeight = camera != null ? camera.pixelHeight : Screen.height;
            return pixels * canvasSize.y / screenHeight;
        }

        /// <summary>World units per screen pixel: for a perspective camera at the distance where its centre ray meets y = 0 (else 10 units ahead).</summary>
        static float WorldUnitsPerPixel(Camera camera)
        {
            camera = camera != null ? camera : Camera.main;
            if (camera == null) return 0.01f;
            float height = camera.pixelHeight;
            if (camera.orthographic) return 2f * camera.orthographicSize / height;
            var t = camera.transform;
            float distance = 10f;
            var forward = t.forward;
            if (Mathf.Abs(forward.y) > 1e-4f)
            {
                float along = -t.position.y / forward.y;
                if (along > camera.nearClipPlane) distance = along;
            }
            return 2f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) / height;
        }
    }
}
