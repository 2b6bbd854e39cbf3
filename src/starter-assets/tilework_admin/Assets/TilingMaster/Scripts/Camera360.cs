/*
 * Renders a 360 capture from the child camera, keeps it both as a texture and as a base64 string,
 * and returns the string.
 */
using UnityEngine;

public class Camera360 : MonoBehaviour
{
	public Texture2D ScreenshotTexture;
	public string ImgString;
	public string Take360()
	{
		// The child camera is enabled only for the capture and disabled again afterwards.
		transform.GetComponentInChildren<Camera>().enabled = true;

		byte[] bytes = I360Render.Capture(2048, false, transform.GetComponentInChildren<Camera>(), true);
		// LoadImage replaces the 10x10 placeholder size with the size of the decoded image.
		Texture2D tex = new Texture2D(10, 10);

		var t_img = System.Convert.ToBase64String(bytes);
		tex.LoadImage(bytes);

		ScreenshotTexture = tex;
		ImgString = t_img;

		transform.GetComponentInChildren<Camera>().enabled = false;
		return t_img;
	}

}
