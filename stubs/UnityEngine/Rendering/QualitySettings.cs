// Stand-in for UnityEngine.QualitySettings (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public enum BlendWeights
    {
        OneBone = 1,
        TwoBones = 2,
        FourBones = 4
    }

    public static class QualitySettings
    {
        static readonly string[] s_names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int s_level = 3;

        public static BlendWeights blendWeights { get; set; } = BlendWeights.TwoBones;
        public static float lodBias { get; set; } = 1.0f;
        public static int masterTextureLimit { get; set; }
        public static int maximumLODLevel { get; set; }
        public static int vSyncCount { get; set; } = 1;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_level = Mathf.Clamp(index, 0, s_names.Length - 1);
        }
    }
}
