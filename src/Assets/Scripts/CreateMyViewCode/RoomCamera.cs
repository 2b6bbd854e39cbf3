// Project class missing from the sources, rewritten from its callers (SetCameraSubController, SetCamera_LandscapeSubController, SaveLoader).
using UnityEngine;

/// <summary>A render camera placed in the flat: its name, field of view and output size as the camera step shows them.</summary>
public class RoomCamera : MonoBehaviour
{
    private string camName;
    public int Fov = 60;
    public int Width = 1920;
    public int Height = 1080;
    public bool Is360;

    /// <summary>The object takes the name too: the camera list matches its buttons (named CamName) with the camera's object name.</summary>
    public string CamName
    {
        get { return camName; }
        set { camName = value; gameObject.name = value; }
    }
}
