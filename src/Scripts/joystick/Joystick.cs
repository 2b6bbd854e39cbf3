// Project class missing from the sources, rewritten from its caller (SetCameraSubController.SetFullScene): the full-screen
// preview's joystick is the design page's joystick (Joystick_Port) moving the render camera that SetTargetCamera gives it.
public class Joystick : Joystick_Port
{
}
