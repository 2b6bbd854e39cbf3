// Project class missing from the sources, rewritten from its callers (DesignController pieces, Design_LandscapeController, InputManager, Window, CameraPosHistory, FloorplanerController).
using System.Collections.Generic;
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
    public class Camera3DController : MonoBehaviour, ICameraController, ITouchable
    {
        /// <summary>When set, touches only turn the camera; a pinch does not move it.</summary>
        public bool isLockMove;

        /// <summary>Degrees turned per screen pixel dragged.</summary>
        public float RotateSpeed = 0.15f;
        public float MinPitch = -60f;
        public float MaxPitch = 60f;
        /// <summary>Metres walked per screen pixel that the two fingers spread.</summary>
        public float WalkSpeed = 0.01f;

        private const float TapDistance = 15f;
        private const float TapTime = 0.5f;

        private Camera _camera;
        private GameObject _cameraGameObject;

        private bool _isDown;
        private Vector2 _downPosition;
        private float _downTime;

        // last position of each finger that drags the view, and the frame it was seen in
        private readonly Dictionary<int, Vector2> _dragPositions = new Dictionary<int, Vector2>();
        private readonly Dictionary<int, int> _dragFrames = new Dictionary<int, int>();

        private float _pinchDistance;
        private int _pinchFrame;

        public Camera CameraComponent
        {
            get
            {
                if (_camera == null)
                {
                    _camera = GetComponent<Camera>();
                }
                return _camera;
            }
            set { _camera = value; }
        }

        public GameObject CameraGameObject
        {
            get
            {
                if (_cameraGameObject == null)
                {
                    _cameraGameObject = gameObject;
                }
                return _cameraGameObject;
            }
            set { _cameraGameObject = value; }
        }

        public void OnTap()
        {
        }

        public void OnTouchDown(TouchObject touchObject)
        {
            _isDown = true;
            _downPosition = touchObject.Touch.position;
            _downTime = Time.time;
            SetDragPosition(touchObject.Touch.fingerId, _downPosition);
        }

        public void OnTouchDrag(TouchObject touchObject)
        {
            int finger = touchObject.Touch.fingerId;
            Vector2 position = touchObject.Touch.position;

            Vector2 last;
            int lastFrame;
            if (!_dragPositions.TryGetValue(finger, out last) || !_dragFrames.TryGetValue(finger, out lastFrame) || Time.frameCount - lastFrame > 1)
            {
                // a new finger, or one from an earlier touch: start from here
                SetDragPosition(finger, position);
                return;
            }

            Vector2 delta = position - last;
            SetDragPosition(finger, position);

            if (delta != Vector2.zero)
            {
                Turn(-delta.x * RotateSpeed, delta.y * RotateSpeed);
            }
        }

        public void OnTouchDragEnd(TouchObject touchObject)
        {
            _dragPositions.Clear();
            _dragFrames.Clear();
        }

        public void OnTouchUp(TouchObject touchObject)
        {
            bool tap = _isDown && IsTap(touchObject);
            _isDown = false;
            _dragPositions.Clear();
            _dragFrames.Clear();

            if (tap)
            {
                NotifyDesignTap(touchObject);
            }
        }

        public void OnTwoTouch(TouchObject[] touchObjects)
        {
            _isDown = false;

            if (touchObjects == null || touchObjects.Length < 2)
            {
                return;
            }

            Touch first = touchObjects[0].Touch;
            Touch second = touchObjects[1].Touch;
            if (IsFinished(first) || IsFinished(second))
            {
                _pinchDistance = 0f;
                return;
            }

            float distance = Vector2.Distance(first.position, second.position);
            if (!isLockMove && _pinchDistance > 0f && Time.frameCount - _pinchFrame <= 1)
            {
                Walk((distance - _pinchDistance) * WalkSpeed);
            }

            _pinchDistance = distance;
            _pinchFrame = Time.frameCount;
        }

        private void SetDragPosition(int finger, Vector2 position)
        {
            _dragPositions[finger] = position;
            _dragFrames[finger] = Time.frameCount;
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

        private static float SignedAngle(float angle)
        {
            angle %= 360f;
            if (angle > 180f)
            {
                angle -= 360f;
            }
            else if (angle < -180f)
            {
                angle += 360f;
            }
            return angle;
        }

        private bool IsTap(TouchObject touchObject)
        {
            return Vector2.Distance(_downPosition, touchObject.Touch.position) < TapDistance && Time.time - _downTime <= TapTime;
        }

        private static bool IsFinished(Touch touch)
        {
            return touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
        }

        /// <summary>
        /// A tap in the design scene selects what is under the finger (as Window and Door do for their taps).
        /// </summary>
        private static void NotifyDesignTap(TouchObject touchObject)
        {
            if (FloorplanerController.Instance != null)
            {
                return;
            }

            GameObject container = GameObject.Find("ControllerContainer");
            DesignController designController;
            if (container != null && container.TryGetComponent(out designController) && designController.isActiveAndEnabled)
            {
                designController.Cam3Dtouch(touchObject, true);
            }
        }
    }
}
