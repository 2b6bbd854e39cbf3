// Project interface missing from the sources, rewritten from its callers (FloorplanerController.ActiveCameraController, Node, FloorplanerScaler, FloorplanerWallOpening).
using UnityEngine;

namespace Assets.Scripts.CameraControl
{
    /// <summary>
    /// The camera controller that is active in the floor planner (2D / 3D / Aerial). It takes the
    /// touches that hit nothing touchable, and gives the camera that screen points are converted with.
    /// </summary>
    public interface ICameraController : ITouchHandler
    {
        Camera CameraComponent { get; set; }

        GameObject CameraGameObject { get; set; }
    }
}
