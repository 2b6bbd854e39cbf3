// Project class missing from the sources, rewritten from its callers (SetCameraSubController, SetCamera_LandscapeSubController, SaveLoader).
using UnityEngine;

/// <summary>
/// A render camera placed in the flat (the RoomCamera prefab: this rig, the Camera under it, its
/// gizmos "Cam/RotationCam" and "Cam/DraggableCam" and a name label). It holds the camera's name,
/// field of view and output size as the camera creator shows and saves them.
/// </summary>
public class RoomCamera : MonoBehaviour
{
    [SerializeField]
    private string camName;

    /// <summary>Field of view as set on the creator's slider.</summary>
    public int Fov = 60;

    /// <summary>Output size in pixels (the creator keeps it within 500..1920 × 500..1080).</summary>
    public int Width = 1920;
    public int Height = 1080;

    public bool Is360;

    /// <summary>
    /// The camera's name. The object is named after it too: the camera list buttons are named and
    /// labelled with CamName and are matched against the object's name.
    /// </summary>
    public string CamName
    {
        get { return camName; }
        set
        {
            camName = value;
            if (value != null)
            {
                gameObject.name = value;
            }
        }
    }
}
