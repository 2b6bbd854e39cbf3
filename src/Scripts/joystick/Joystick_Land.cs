// Project class missing from the sources, rewritten from its caller (SetCamera_LandscapeSubController.SetFullScene): the landscape
// layout's full-screen preview joystick, as Joystick.
public class Joystick_Land : Joystick_Port
{
}
