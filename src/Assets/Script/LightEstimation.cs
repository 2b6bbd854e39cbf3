/*
 * Drives a Light from AR Foundation's per-frame light estimate while enabled: brightness, colour
 * temperature and colour correction are each applied only when the frame provides them.
 */
using UnityEngine;
using UnityEngine.XR.ARFoundation;

public class LightEstimation : MonoBehaviour
{
    public ARCameraManager mCam;

    public Light mLight;

    private void Awake()
    {
        mLight = GetComponent<Light>();
    }

    /// <summary>
    /// Subscribes only when mCam is set, and OnDisable removes the same handler so disabled objects
    /// get no frames.
    /// </summary>
    private void OnEnable()
    {
        if (mCam != null)
        {
            mCam.frameReceived += FrameChanged;
        }
    }

    private void OnDisable()
    {
        if (mCam != null)
        {
            mCam.frameReceived -= FrameChanged;
        }
    }

    void FrameChanged(ARCameraFrameEventArgs args)
    {
        if (args.lightEstimation.averageBrightness.HasValue)
        {
            // Estimated brightness is scaled by 5; e.g. 0.2 gives intensity 1.
            mLight.intensity = args.lightEstimation.averageBrightness.Value * 5f;
        }

        if (args.lightEstimation.averageColorTemperature.HasValue)
        {
            mLight.colorTemperature = args.lightEstimation.averageColorTemperature.Value;
        }

        if (args.lightEstimation.colorCorrection.HasValue)
        {
            mLight.color = args.lightEstimation.colorCorrection.Value * 5f;
        }
    }

}
