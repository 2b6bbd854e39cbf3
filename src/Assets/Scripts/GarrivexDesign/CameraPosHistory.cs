/*
 * Keeps one saved camera view in a static instance: Record stores yaw and pitch when a 3D
 * controller is among the children, or the child camera's local position when a 2D one is, and
 * Reset clears it.
 */
using UnityEngine;

public class CameraPosHistory : MonoBehaviour
{
    public static CameraPosHistory Instance;

    public bool Recorded = false;
    public Vector3 Camera2DPos;

    public Quaternion CameraArrayRo;

    public Quaternion CameraRo;

    public void Start()
    {
        // Instance is only set once Start runs, so it is null before then, and the last object to
        // start wins.
        Instance = this;
    }

    public void Record()
    {
        Recorded = true;

        if (gameObject.GetComponentInChildren<Assets.Scripts.CameraControl.Camera3DController>())
        {
            CameraArrayRo = Quaternion.Euler(0, gameObject.transform.localRotation.eulerAngles.y, 0);
            CameraRo = Quaternion.Euler(transform.GetComponentInChildren<Camera>().transform.localRotation.eulerAngles.x, 0, 0);
        }
        else if (gameObject.GetComponentInChildren<Assets.Scripts.CameraControl.Camera2DController>())
        {
            Camera2DPos = transform.GetComponentInChildren<Camera>().transform.localPosition;
        }
    }

    public void Reset()
    {
        Recorded = false;
        CameraArrayRo = Quaternion.Euler(0, 0, 0);
        Camera2DPos = Vector3.zero;
        CameraRo = Quaternion.Euler(0, 0, 0);
    }
}
