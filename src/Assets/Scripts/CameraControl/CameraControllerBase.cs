// Project class: what Camera2DController, Camera3DController and CameraAerialController share (the camera they give, finger tracking, taps, pinches).
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.CameraControl
{
    /// <summary>
    /// Base of the camera controllers. It tracks the dragging finger and hands each move to Drag,
    /// hands two-finger pinches to Pinch, and sends a tap in the design scene to DesignController.Cam3Dtouch
    /// (select wall / floor / ceiling …); in the floor planner FloorplanerController handles taps itself.
    /// </summary>
    public abstract class CameraControllerBase : MonoBehaviour, ICameraController, ITouchable
    {
        /// <summary>A release within this many screen pixels of the press, and within TapTime seconds, is a tap.</summary>
        private const float TapDistance = 15f;
        private const float TapTime = 0.5f;

        private Camera _camera;
        private GameObject _cameraGameObject;

        private bool _isDown;
        private Vector2 _downPosition;
        private float _downTime;

        // last position of each tracked finger (see TracksEachFinger), and the frame it was seen in
        private readonly Dictionary<int, Vector2> _dragPositions = new Dictionary<int, Vector2>();
        private readonly Dictionary<int, int> _dragFrames = new Dictionary<int, int>();

        private float _pinchDistance;
        private int _pinchFrame;

        /// <summary>
        /// False: one drag track, whatever finger moves, ended by a pinch. True: a track per finger that a pinch
        /// leaves alone (InputManager hands the 3D camera the second finger while the first is on the joystick).
        /// </summary>
        protected virtual bool TracksEachFinger
        {
            get { return false; }
        }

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
            SetDragPosition(Finger(touchObject), _downPosition);
        }

        public void OnTouchDrag(TouchObject touchObject)
        {
            int finger = Finger(touchObject);
            Vector2 position = touchObject.Touch.position;

            Vector2 last;
            int lastFrame;
            if (!_dragPositions.TryGetValue(finger, out last) || !_dragFrames.TryGetValue(finger, out lastFrame) || Time.frameCount - lastFrame > 1)
            {
                // a new finger, or one from an earlier touch: start from here
                SetDragPosition(finger, position);
                return;
            }

            SetDragPosition(finger, position);
            Drag(last, position);
        }

        public void OnTouchDragEnd(TouchObject touchObject)
        {
            ClearDragPositions();
        }

        public void OnTouchUp(TouchObject touchObject)
        {
            bool tap = _isDown && IsTap(touchObject);
            _isDown = false;
            ClearDragPositions();

            if (tap)
            {
                Tapped(touchObject);
            }
        }

        public void OnTwoTouch(TouchObject[] touchObjects)
        {
            // a pinch is no tap, and the one-finger drag starts again afterwards
            _isDown = false;
            if (!TracksEachFinger)
            {
                ClearDragPositions();
            }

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
            if (_pinchDistance > 0f && Time.frameCount - _pinchFrame <= 1)
            {
                Pinch(_pinchDistance, distance);
            }

            _pinchDistance = distance;
            _pinchFrame = Time.frameCount;
        }

        /// <summary>One finger moved from one screen position to another (in consecutive frames).</summary>
        protected abstract void Drag(Vector2 from, Vector2 to);

        /// <summary>The two fingers' distance changed from one screen distance (above 0) to another (in consecutive frames).</summary>
        protected abstract void Pinch(float fromDistance, float toDistance);

        /// <summary>The point of the ground plane (y = 0) that a ray hits.</summary>
        protected static bool GroundPoint(Ray ray, out Vector3 point)
        {
            Plane ground = new Plane(Vector3.up, Vector3.zero);
            float enter;
            if (ground.Raycast(ray, out enter))
            {
                point = ray.GetPoint(enter);
                return true;
            }

            point = Vector3.zero;
            return false;
        }

        protected static float SignedAngle(float angle)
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

        private int Finger(TouchObject touchObject)
        {
            return TracksEachFinger ? touchObject.Touch.fingerId : 0;
        }

        private void SetDragPosition(int finger, Vector2 position)
        {
            _dragPositions[finger] = position;
            _dragFrames[finger] = Time.frameCount;
        }

        private void ClearDragPositions()
        {
            _dragPositions.Clear();
            _dragFrames.Clear();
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
        protected virtual void Tapped(TouchObject touchObject)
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
