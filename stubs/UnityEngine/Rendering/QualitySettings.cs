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
        public static BlendWeights blendWeights { get; set; } = BlendWeights.TwoBones;
        public static float lodBias { get; set; } = 1.0f;
        public static int masterTextureLimit { get; set; }
        public static int maximumLODLevel { get; set; }
        public static int vSyncCount { get; set; } = 1;

        /// <summary>
        /// Empty in this stub, so no quality level or its settings change; in Unity this call
        /// switches the active quality level.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
        }
    }
}
