/*
 * A fixed palette of shared colors for the floor planner, each given as 0–255 channel values and
 * turned into Unity's 0–1 range by the Change255 extension. The fields are static but not
 * readonly, so any code may reassign them.
 */
using UnityEngine;

public static class FloorplanerColors
{
    /// <summary>
    /// Color is a struct, so this edits a copy and only the returned value holds the change. Each
    /// channel is divided by 255: 255 gives 1, 51 gives 0.2, and inputs are not clamped.
    /// </summary>
    public static Color Change255(this Color color, float r, float g, float b, float a)
    {
        color.r = r / 255f;
        color.g = g / 255f;
        color.b = b / 255f;
        color.a = a / 255f;
        return color; // We return the new Color
    }

    public static Color OutsideWallColor         = new Color().Change255(0,                0,              255,              255);
    /// <summary>
    /// Alpha 200 is about 0.78, so this color is partly see-through.
    /// </summary>
    public static Color HighlightedTurquoise     = new Color().Change255(25,               219,            205,              200);
    public static Color HighlightedWall          = new Color().Change255(248,              180,            185,              200);
    public static Color HighlightedWallOutline   = new Color().Change255(210,              85,             146,              200);
    public static Color MainWall                 = new Color().Change255(0,                0,              0,                255);
    public static Color SubWall                  = new Color().Change255(162,              161,            162,              255);
    public static Color SubWallOutline           = new Color().Change255(0,                0,              0,                255);
    public static Color DeleteableWall           = new Color().Change255(255,              133,            133,              255);
    public static Color SelectedDeleteableWall   = new Color().Change255(255,              41,             41,               255);
    public static Color NormalWall               = new Color().Change255(0,                0,              0,                255);
    public static Color NormalNode               = new Color().Change255(255,              255,            255,              200);
    public static Color Red                      = new Color().Change255(254,              89,             89,               200);
}
