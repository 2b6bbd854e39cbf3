// Project class missing from the sources, rewritten from its caller (SetCamera_LandscapeSubController.SetFullScene).

/// <summary>
/// The joystick of the landscape layout's full-screen camera preview; it moves the target
/// camera as Joystick does.
/// </summary>
public class Joystick_Land : Joystick
{
}
