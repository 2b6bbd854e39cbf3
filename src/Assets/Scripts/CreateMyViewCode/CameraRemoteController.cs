// Project class missing from the sources, rewritten from its callers (SetCameraSubController.SelectCamera, SetCamera_LandscapeSubController.SelectCamera / SetFullScene).
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The control pad over a render camera's preview: dragging on it turns the selected RoomCamera —
/// left/right turns its rig (the RoomCamera object) around the up axis, up/down tilts the camera
/// under it (MinPitch..MaxPitch). Moving is the joystick's job, height and FOV are the sliders'.
/// </summary>
public class CameraRemoteController : MonoBehaviour, IDragHandler
{
    /// <summary>Degrees turned per screen pixel dragged.</summary>
    public float RotateSpeed = 0.2f;
    public float MinPitch = -80f;
    public float MaxPitch = 80f;

    private Camera _targetCamera;

    public void SetTargetCamera(Camera camera)
    {
        _targetCamera = camera;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Turn(eventData.delta);
    }

    /// <summary>Turns the target as a drag of the given screen delta does (the view follows the finger's direction).</summary>
    protected void Turn(Vector2 delta)
    {
        if (_targetCamera == null || delta == Vector2.zero)
        {
            return;
        }

        Transform cam = _targetCamera.transform;
        Transform rig = Rig(_targetCamera);
        float yaw = delta.x * RotateSpeed;
        float pitch = -delta.y * RotateSpeed;

        if (rig != cam)
        {
            rig.Rotate(0f, yaw, 0f, Space.World);
            Vector3 local = cam.localEulerAngles;
            cam.localRotation = Quaternion.Euler(Mathf.Clamp(SignedAngle(local.x) + pitch, MinPitch, MaxPitch), local.y, local.z);
        }
        else
        {
            Vector3 euler = cam.eulerAngles;
            cam.rotation = Quaternion.Euler(Mathf.Clamp(SignedAngle(euler.x) + pitch, MinPitch, MaxPitch), euler.y + yaw, 0f);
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
}
