// Project class missing from the sources, rewritten from its callers (SetCameraSubController.SelectCamera, SetCamera_LandscapeSubController.SelectCamera / SetFullScene).
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>The control pad over a render camera's preview: a drag turns the camera (sideways its rig, up and down the camera).</summary>
public class CameraRemoteController : MonoBehaviour, IDragHandler
{
	private Camera targetCamera;

	public void SetTargetCamera(Camera camera)
	{
		targetCamera = camera;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (targetCamera == null) return;
		targetCamera.transform.parent.Rotate(0, eventData.delta.x * 0.2f, 0, Space.World);
		targetCamera.transform.Rotate(-eventData.delta.y * 0.2f, 0, 0, Space.Self);
	}
}
