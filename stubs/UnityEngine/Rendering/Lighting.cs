// Stand-in for UnityEngine.Light, LightShadows, RenderSettings, FogMode, Rendering.AmbientMode, GL (Unity engine): values kept, nothing drawn.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public LightShadows shadows { get; set; }
    }

    public enum LightShadows { None, Hard, Soft }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    // Render settings belong to the loaded scene: a world reset puts them back to Unity's defaults.
    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
        public static Rendering.AmbientMode ambientMode { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }

        static RenderSettings() { Defaults(); Player.WorldReset += Defaults; }

        static void Defaults()
        {
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f); ambientMode = Rendering.AmbientMode.Skybox;
            fog = false; fogColor = new Color(0.5f, 0.5f, 0.5f, 1f); fogMode = FogMode.ExponentialSquared;
            fogStartDistance = 0f; fogEndDistance = 300f;
        }
    }

    public static class GL
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which clears the depth and/or color of the
        /// active render target and fills the color with backgroundColor.
        /// </summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}
