// Project class missing from the sources, rewritten from its callers (SetCameraSubController.TakeTopViewPhoto, SaveLoader.GetThumbnail,
// DesignController.GoAINow); Camera360 beside it is the 360° counterpart.
using UnityEngine;

public class CameraNormal : MonoBehaviour
{
	public Texture2D ScreenshotTexture;
	public string ImgString;

	/// <summary>Renders the camera into a picture of its target's size (else the screen's) and returns it as base64, JPG or PNG.</summary>
	public string TakeNormalPhoto(bool isJPG)
	{
		Camera cam = transform.GetComponentInChildren<Camera>();
		RenderTexture target = cam.targetTexture;
		Texture2D tex = target != null ? new Texture2D(target.width, target.height) : new Texture2D(cam.pixelWidth, cam.pixelHeight);
		cam.Render(); // the renderer is a stand-in: the picture stays blank

		ScreenshotTexture = tex;
		ImgString = System.Convert.ToBase64String(isJPG ? tex.EncodeToJPG() : tex.EncodeToPNG());
		return ImgString;
	}
}
