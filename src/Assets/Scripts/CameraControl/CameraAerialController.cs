// Project class missing from the sources, rewritten from its callers (FloorplanerController NextStep/BackStep, DesignController.ChangeCamDollHouse, Joystick_Port).
using UnityEngine;

namespace Assets.Scripts.CameraControl
{
    /// <summary>
    /// The aerial ("doll house") view of the flat. The rig (CameraArray) is the pivot: it is tilted
    /// and turned, and the camera sits on it at a distance looking down at it (e.g. rig (-42.3, 45, 0),
    /// camera at local (0, 10, 0) turned (90, 0, 0)). The joystick moves the pivot.
    /// <para>One finger drag orbits: left/right turns the pivot around the world's up axis, up/down
    /// tilts it (MinTilt..MaxTilt; 0 is straight above).</para>
    /// <para>Two fingers pinch to bring the camera nearer to / further from the pivot (MinDistance..MaxDistance).</para>
    /// <para>In the design scene a tap goes to DesignController.Cam3Dtouch.</para>
    /// </summary>
    public class CameraAerialController : CameraControllerBase
    {
        /// <summary>Degrees orbited per screen pixel dragged.</summary>
        public float RotateSpeed = 0.2f;
        public float MinTilt = -85f;
        public float MaxTilt = 85f;
        public float MinDistance = 2f;
        public float MaxDistance = 40f;

        protected override void Drag(Vector2 from, Vector2 to)
        {
            Vector2 delta = to - from;
            if (delta != Vector2.zero)
            {
                Orbit(delta.x * RotateSpeed, -delta.y * RotateSpeed);
            }
        }

        protected override void Pinch(float fromDistance, float toDistance)
        {
            if (toDistance > 0f)
            {
                // fingers apart: nearer; together: further
                Zoom(fromDistance / toDistance);
            }
        }

        /// <summary>Turns the pivot: yaw around the world's up axis, tilt around its own x axis (clamped).</summary>
        private void Orbit(float yaw, float tilt)
        {
            Transform pivot = transform.parent;
            if (pivot == null)
            {
                // no rig: orbit the camera around the point it looks at on the ground
                OrbitSelf(yaw);
                return;
            }

            Vector3 euler = pivot.eulerAngles;
            float newTilt = Mathf.Clamp(SignedAngle(euler.x) + tilt, MinTilt, MaxTilt);
            pivot.rotation = Quaternion.Euler(newTilt, euler.y + yaw, 0f);
        }

        private void OrbitSelf(float yaw)
        {
            Vector3 center;
            if (!GroundPoint(new Ray(transform.position, transform.forward), out center))
            {
                center = transform.position + transform.forward * 10f;
            }
            transform.RotateAround(center, Vector3.up, yaw);
        }

        /// <summary>Scales the camera's distance from the pivot (its local position), or the field of view without a rig.</summary>
        private void Zoom(float factor)
        {
            Transform pivot = transform.parent;
            Vector3 local = transform.localPosition;
            float distance = local.magnitude;

            if (pivot == null || distance < 1e-3f)
            {
                Camera cam = CameraComponent;
                if (cam != null)
                {
                    cam.fieldOfView = Mathf.Clamp(cam.fieldOfView * factor, 20f, 100f);
                }
                return;
            }

            float newDistance = Mathf.Clamp(distance * factor, MinDistance, MaxDistance);
            transform.localPosition = local * (newDistance / distance);
        }
    }
}
