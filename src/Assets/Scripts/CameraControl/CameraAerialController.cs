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
    public class CameraAerialController : MonoBehaviour, ICameraController, ITouchable
    {
        /// <summary>Degrees orbited per screen pixel dragged.</summary>
        public float RotateSpeed = 0.2f;
        public float MinTilt = -85f;
        public float MaxTilt = 85f;
        public float MinDistance = 2f;
        public float MaxDistance = 40f;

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

            if (!_hasDragPosition || Time.frameCount - _dragFrame > 1)
            {
                SetDragPosition(position);
                return;
            }

            Vector2 delta = position - _dragPosition;
            SetDragPosition(position);

            if (delta != Vector2.zero)
            {
                Orbit(delta.x * RotateSpeed, -delta.y * RotateSpeed);
            }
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
                // fingers apart: nearer; together: further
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
            Ray ray = new Ray(transform.position, transform.forward);
            Plane ground = new Plane(Vector3.up, Vector3.zero);
            float enter;
            Vector3 center = ground.Raycast(ray, out enter) ? ray.GetPoint(enter) : transform.position + transform.forward * 10f;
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
