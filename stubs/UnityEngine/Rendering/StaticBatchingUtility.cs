// Stand-in for UnityEngine.StaticBatchingUtility: batching changes nothing here (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Combines nothing, unlike Unity, which batches static meshes.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }
}
