// Stand-in for UnityEngine.Light and RenderSettings (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public LightShadows shadows { get; set; } = LightShadows.None;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1.0f);
    }
}
