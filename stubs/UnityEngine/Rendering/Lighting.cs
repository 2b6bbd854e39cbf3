// Stand-in for Unity's Light and RenderSettings: settings kept for the code to read back (no lighting is computed).
using System;

namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }

    public sealed class Light : Behaviour
    {
        internal Light() { }
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float bounceIntensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public float innerSpotAngle { get; set; } = 21.8f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public float shadowNormalBias { get; set; } = 0.4f;
        public int cullingMask { get; set; } = -1;
        public LightRenderMode renderMode { get; set; }
        public bool useColorTemperature { get; set; }
        /// <summary>Colour temperature in kelvin (used by the renderer when useColorTemperature is on).</summary>
        public float colorTemperature { get; set; } = 6570f;
    }

    /// <summary>Scene-wide render settings (a static store; back to defaults on Engine.Reset). The scene's skybox is a placeholder material.</summary>
    public static class RenderSettings
    {
        static RenderSettings() { Engine.ResetHooks += Clear; Clear(); }
        static void Clear()
        {
            skybox = (Material)Placeholders.Asset(typeof(Material), "Default-Skybox"); sun = null; fog = false; fogColor = new Color(0.5f, 0.5f, 0.5f, 1f); fogDensity = 0.01f;
            ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f); ambientIntensity = 1f; reflectionIntensity = 1f;
        }
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static Color ambientLight { get; set; }
        public static float ambientIntensity { get; set; }
        public static float reflectionIntensity { get; set; }
    }
}
