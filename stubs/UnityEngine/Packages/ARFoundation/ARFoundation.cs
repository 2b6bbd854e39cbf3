// Stand-in for Unity AR Foundation's ARCameraManager, AROcclusionManager and camera-frame light estimates (no AR device here).
using System;

namespace UnityEngine.XR.ARFoundation
{
    /// <summary>The AR camera. No device sends frames: the host or a test feeds one with RaiseFrame.</summary>
    public sealed class ARCameraManager : MonoBehaviour
    {
        public event Action<ARCameraFrameEventArgs> frameReceived;

        /// <summary>Host hook standing for the device's camera: delivers a frame (with its light estimate) while the manager is enabled.</summary>
        public void RaiseFrame(ARCameraFrameEventArgs args)
        {
            if (isActiveAndEnabled) frameReceived?.Invoke(args);
        }
    }

    public struct ARCameraFrameEventArgs
    {
        public ARLightEstimationData lightEstimation { get; set; }
    }

    /// <summary>Light estimate of a camera frame; a value the device did not estimate is null.</summary>
    public struct ARLightEstimationData
    {
        public float? averageBrightness { get; set; }
        public float? averageColorTemperature { get; set; }
        public Color? colorCorrection { get; set; }
    }

    /// <summary>Environment occlusion; only its enabled state matters without a device.</summary>
    public sealed class AROcclusionManager : MonoBehaviour
    {
    }
}
