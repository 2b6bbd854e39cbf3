// Project class missing from the sources, rewritten from its callers (DesignController pieces, Design_LandscapeController, InputManager, Window, CameraPosHistory, FloorplanerController).
using UnityEngine;

namespace Assets.Scripts.CameraControl
{
    /// <summary>
    /// The first-person camera inside the flat. The camera sits under its rig (CameraArray): the rig
    /// turns left/right (yaw) and the camera itself looks up/down (local pitch, MinPitch..MaxPitch),
    /// as CameraPosHistory and DesignController.SaveRoom3DCamPos record them. The joystick moves the rig.
    /// <para>One finger drags the view (the scene follows the finger). InputManager also hands it the
    /// second finger while the first one is on the joystick.</para>
    /// <para>Two fingers pinch to walk forward/back, unless isLockMove (set by CameraToRoomCenter) holds the camera in place.</para>
    /// <para>In the design scene a tap goes to DesignController.Cam3Dtouch.</para>
    /// </summary>
    public class Camera3DController : CameraControllerBase
    {
        /// <summary>When set, touches only turn the camera; a pinch does not move it.</summary>
        public bool isLockMove;

        /// <summary>Degrees turned per screen pixel dragged.</summary>
        public float RotateSpeed = 0.15f;
        public float MinPitch = -60f;
        public float MaxPitch = 60f;
        /// <summary>Metres walked per screen pixel that the two fingers spread.</summary>
        public float WalkSpeed = 0.01f;

        protected override bool TracksEachFinger
        {
            get { return true; }
        }

        protected override void Drag(Vector2 from, Vector2 to)
        {
            Vector2 delta = to - from;
            if (delta != Vector2.zero)
            {
                Turn(-delta.x * RotateSpeed, delta.y * RotateSpeed);
            }
        }

        protected override void Pinch(float fromDistance, float toDistance)
        {
            if (!isLockMove)
            {
                Walk((toDistance - fromDistance) * WalkSpeed);
            }
        }

        /// <summary>Yaw on the rig (around the world's up axis), pitch on the camera (local x, clamped).</summary>
        private void Turn(float yaw, float pitch)
        {
            Transform cam = transform;
            Transform rig = cam.parent;

            if (rig != null)
            {
                rig.Rotate(0f, yaw, 0f, Space.World);
                Vector3 local = cam.localEulerAngles;
                float newPitch = Mathf.Clamp(SignedAngle(local.x) + pitch, MinPitch, MaxPitch);
                cam.localRotation = Quaternion.Euler(newPitch, local.y, local.z);
            }
            else
            {
                Vector3 euler = cam.eulerAngles;
                float newPitch = Mathf.Clamp(SignedAngle(euler.x) + pitch, MinPitch, MaxPitch);
                cam.rotation = Quaternion.Euler(newPitch, euler.y + yaw, 0f);
            }
        }

        /// <summary>Moves the rig along the camera's view, kept level.</summary>
        private void Walk(float distance)
        {
            if (distance == 0f)
            {
                return;
            }

            Vector3 forward = transform.forward;
            forward.y = 0f;
            if (forward.sqrMagnitude < 1e-6f)
            {
                return;
            }

            Transform rig = transform.parent != null ? transform.parent : transform;
            rig.position += forward.normalized * distance;
        }
    }
}
