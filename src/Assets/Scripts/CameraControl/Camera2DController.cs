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
    public class Camera2DController : MonoBehaviour, ICameraController, ITouchable
    {
        public float MinOrthographicSize = 1f;
        public float MaxOrthographicSize = 50f;

        /// <summary>A release within this many screen pixels of the press, and within TapTime seconds, is a tap.</summary>
        private const float TapDistance = 15f;
        private const float TapTime = 0.5f;

        private Camera _camera;
        private GameObject _cameraGameObject;

        private bool _isDown;
        private Vector2 _downPosition;
        private float _downTime;

        private bool _hasDragPosition;
        private Vector2 _dragPosition;
        private int _dragFrame;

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
            SetDragPosition(_downPosition);
        }

        public void OnTouchDrag(TouchObject touchObject)
        {
            Vector2 position = touchObject.Touch.position;

            // the previous position is from an earlier touch: start from here
            if (!_hasDragPosition || Time.frameCount - _dragFrame > 1)
            {
                SetDragPosition(position);
                return;
            }

            Pan(_dragPosition, position);
            SetDragPosition(position);
        }

        public void OnTouchDragEnd(TouchObject touchObject)
        {
            _hasDragPosition = false;
        }

        public void OnTouchUp(TouchObject touchObject)
        {
            bool tap = _isDown && IsTap(touchObject);
            _isDown = false;
            _hasDragPosition = false;

            if (tap)
            {
                NotifyDesignTap(touchObject);
            }
        }

        public void OnTwoTouch(TouchObject[] touchObjects)
        {
            // a pinch is no tap, and the one-finger drag starts again afterwards
            _isDown = false;
            _hasDragPosition = false;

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
            if (_pinchDistance > 0f && distance > 0f && Time.frameCount - _pinchFrame <= 1)
            {
                // fingers apart: smaller size (closer); together: larger size
                Zoom(_pinchDistance / distance);
            }

            _pinchDistance = distance;
            _pinchFrame = Time.frameCount;
        }

        private void SetDragPosition(Vector2 position)
        {
            _hasDragPosition = true;
            _dragPosition = position;
            _dragFrame = Time.frameCount;
        }

        private void Pan(Vector2 from, Vector2 to)
        {
            Camera cam = CameraComponent;
            if (cam == null || from == to)
            {
                return;
            }

            Vector3 fromWorld;
            Vector3 toWorld;
            if (!GroundPoint(cam, from, out fromWorld) || !GroundPoint(cam, to, out toWorld))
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

        /// <summary>The point of the ground plane (y = 0) under a screen position.</summary>
        private static bool GroundPoint(Camera cam, Vector2 screenPosition, out Vector3 point)
        {
            Ray ray = cam.ScreenPointToRay(screenPosition);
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
