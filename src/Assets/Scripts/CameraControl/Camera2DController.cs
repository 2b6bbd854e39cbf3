// Project class missing from the sources, rewritten from its callers (FloorplanerController, DesignController pieces, Room, CameraPosHistory, WebGLLoader).
using UnityEngine;

namespace Assets.Scripts.CameraControl
{
    /// <summary>
    /// The top-down orthographic camera of the floor planner and of the design's 2D view.
    /// <para>One finger drags the plan (the camera moves so the point under the finger stays under it),
    /// two fingers pinch to change orthographicSize within MinOrthographicSize..MaxOrthographicSize.</para>
    /// <para>In the design scene a tap goes to DesignController.Cam3Dtouch (select wall / floor / ceiling …);
    /// in the floor planner FloorplanerController handles taps itself.</para>
    /// </summary>
    public class Camera2DController : CameraControllerBase
    {
        public float MinOrthographicSize = 1f;
        public float MaxOrthographicSize = 50f;

        protected override void Pinch(float fromDistance, float toDistance)
        {
            if (toDistance > 0f)
            {
                // fingers apart: smaller size (closer); together: larger size
                Zoom(fromDistance / toDistance);
            }
        }

        /// <summary>Pans: the ground point under the finger stays under it.</summary>
        protected override void Drag(Vector2 from, Vector2 to)
        {
            Camera cam = CameraComponent;
            if (cam == null || from == to)
            {
                return;
            }

            Vector3 fromWorld;
            Vector3 toWorld;
            if (!GroundPoint(cam.ScreenPointToRay(from), out fromWorld) || !GroundPoint(cam.ScreenPointToRay(to), out toWorld))
            {
                return;
            }

            cam.transform.position += fromWorld - toWorld;
        }

        private void Zoom(float factor)
        {
            Camera cam = CameraComponent;
            if (cam == null)
            {
                return;
            }

            cam.orthographicSize = Mathf.Clamp(cam.orthographicSize * factor, MinOrthographicSize, MaxOrthographicSize);
        }
    }
}
