// Project class missing from the sources, rewritten from its caller (SetCameraSubController.CreateCam compares WebGLLoader.ProjectOption with Anchors.OptionType.DivisionA).
/// <summary>
/// Names of the project options by division. OptionType holds WebGLLoader.LoadOption values, so that the
/// caller's comparison with WebGLLoader.ProjectOption is between values of one type.
/// DivisionA is the standard project (LoadOption.None): its room cameras keep the localized room names,
/// as SetCamera_LandscapeSubController treats LoadOption.None; any other project names them by room type.
/// </summary>
public static class Anchors
{
    public static class OptionType
    {
        public const WebGLLoader.LoadOption DivisionA = WebGLLoader.LoadOption.None;
    }
}
