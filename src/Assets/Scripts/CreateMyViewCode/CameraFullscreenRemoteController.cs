// Project class missing from the sources, rewritten from its caller (SetCameraSubController.SetFullScene): the full-screen preview's
// control pad, as the small preview's CameraRemoteController.
public class CameraFullscreenRemoteController : CameraRemoteController
{
}
