// Project class missing from the sources, rewritten from its caller (SetCameraSubController.SetFullScene).

/// <summary>
/// The control pad of the full-screen camera preview: it turns the selected RoomCamera as the
/// small preview's CameraRemoteController does.
/// </summary>
public class CameraFullscreenRemoteController : CameraRemoteController
{
}
