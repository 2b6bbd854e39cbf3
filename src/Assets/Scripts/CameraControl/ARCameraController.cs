// Project class: the AR camera's touch handler, which the sources lack (InputManager hands Camera.main's ITouchable a touch on nothing of its own).
using UnityEngine;

namespace Assets.Scripts.CameraControl
{
    /// <summary>
    /// The AR camera follows the device, so drags and pinches move nothing. A tap goes to ARSceneController.Cam3Dtouch
    /// with the hit of the tap's ray (a detected plane), as the design cameras' taps go to DesignController.Cam3Dtouch.
    /// </summary>
    public class ARCameraController : CameraControllerBase
    {
        protected override void Drag(Vector2 from, Vector2 to)
        {
        }

        protected override void Pinch(float fromDistance, float toDistance)
        {
        }

        protected override void Tapped(TouchObject touchObject)
        {
            GameObject.Find("ControllerContainer").GetComponent<ARSceneController>().Cam3Dtouch(touchObject.RaycastHit, touchObject);
        }
    }
}
