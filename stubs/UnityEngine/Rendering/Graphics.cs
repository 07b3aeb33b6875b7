// Stand-in for UnityEngine.Graphics and GL: drawing calls that draw nothing (Unity engine replacement for running the game outside Unity).
namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>
        /// Copies nothing, unlike Unity, which renders source into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
        }
    }

    public static class GL
    {
        public const int QUADS = 7;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Color(Color c) { }
    }
}
