// Project class missing from the sources, rewritten from its caller (SetCameraSubController.SetFullScene) and its sibling Joystick_Port.
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The virtual joystick on a render camera's full-screen preview: while it is held, the target
/// camera's rig (its RoomCamera, else its parent) moves level along the camera's view —
/// up/down forward and back, left/right sideways — at up to MoveSpeed metres a second.
/// The handle ("Handle" child) follows the finger within the joystick's radius.
/// </summary>
public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>Metres a second at full tilt.</summary>
    public float MoveSpeed = 2f;
    public float HandleRange = 1f;
    public float DeadZone = 0f;
    public AxisOptions AxisOptions = AxisOptions.Both;

    private Camera _targetCamera;
    private RectTransform _background;
    private RectTransform _handle;
    private Vector2 _input = Vector2.zero;

    protected virtual void Start()
    {
        FindParts();
    }

    public void SetTargetCamera(Camera camera)
    {
        _targetCamera = camera;
        _input = Vector2.zero;
        FindParts();
        ResetHandle();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        UpdateInput(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        UpdateInput(eventData.position);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Release();
    }

    // the same from InputManager's touches (passed on by the ITouchableUI on this object)
    public void OnTouchDown(TouchObject touchObject)
    {
        UpdateInput(touchObject.Touch.position);
    }

    public void OnTouchDrag(TouchObject touchObject)
    {
        UpdateInput(touchObject.Touch.position);
    }

    public void OnTouchDragEnd(TouchObject touchObject)
    {
        Release();
    }

    public void OnTouchUp(TouchObject touchObject)
    {
        Release();
    }

    protected virtual void Update()
    {
        if (_targetCamera == null || _input == Vector2.zero)
        {
            return;
        }

        Transform cam = _targetCamera.transform;
        Vector3 forward = cam.forward;
        forward.y = 0f;
        Vector3 right = cam.right;
        right.y = 0f;
        if (forward.sqrMagnitude < 1e-6f)
        {
            // looking straight down: forward is where the camera's top points
            forward = cam.up;
            forward.y = 0f;
        }

        Vector3 move = forward.normalized * _input.y + right.normalized * _input.x;
        Rig(_targetCamera).position += move * MoveSpeed * Time.deltaTime;
    }

    private void FindParts()
    {
        if (_background == null)
        {
            _background = GetComponent<RectTransform>();
        }
        if (_handle == null)
        {
            Transform handle = transform.Find("Handle");
            if (handle != null)
            {
                _handle = handle.GetComponent<RectTransform>();
            }
        }
    }

    /// <summary>The stick's value from a screen position: the offset from the joystick's centre over its radius.</summary>
    private void UpdateInput(Vector2 screenPosition)
    {
        FindParts();
        if (_background == null)
        {
            return;
        }

        Vector2 center = new Vector2(_background.position.x, _background.position.y);
        Vector2 radius = _background.sizeDelta / 2f;
        if (radius.x <= 0f || radius.y <= 0f)
        {
            return;
        }

        Vector2 value = new Vector2((screenPosition.x - center.x) / radius.x, (screenPosition.y - center.y) / radius.y);
        if (AxisOptions == AxisOptions.Horizontal)
        {
            value.y = 0f;
        }
        else if (AxisOptions == AxisOptions.Vertical)
        {
            value.x = 0f;
        }

        float magnitude = value.magnitude;
        if (magnitude <= DeadZone)
        {
            value = Vector2.zero;
        }
        else if (magnitude > 1f)
        {
            value = value / magnitude;
        }

        _input = value;
        if (_handle != null)
        {
            _handle.anchoredPosition = Vector2.Scale(_input, radius) * HandleRange;
        }
    }

    private void Release()
    {
        _input = Vector2.zero;
        ResetHandle();
    }

    private void ResetHandle()
    {
        if (_handle != null)
        {
            _handle.anchoredPosition = Vector2.zero;
        }
    }

    /// <summary>The RoomCamera that holds the camera, else its parent, else the camera itself.</summary>
    private static Transform Rig(Camera camera)
    {
        RoomCamera roomCamera = camera.GetComponentInParent<RoomCamera>(true);
        if (roomCamera != null)
        {
            return roomCamera.transform;
        }

        return camera.transform.parent != null ? camera.transform.parent : camera.transform;
    }
}
