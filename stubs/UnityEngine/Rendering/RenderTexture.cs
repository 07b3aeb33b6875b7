// Stand-in for UnityEngine.RenderTexture (Unity engine replacement for running the game outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        RGB565 = 4,
        ARGB4444 = 5,
        ARGB1555 = 6,
        Default = 7,
        DefaultHDR = 9,
        ARGBFloat = 11,
        RFloat = 14,
        RHalf = 15,
        R8 = 16
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_temporaryPool = new List<RenderTexture>();

        bool m_created;

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; } = RenderTextureFormat.Default;
        public int antiAliasing { get; set; } = 1;

        public RenderTexture() : this(256, 256, 24)
        {
        }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            m_width = width;
            m_height = height;
            this.depth = depth;
            this.format = format;
        }

        public bool Create()
        {
            m_created = true;
            return true;
        }

        public void Release()
        {
            m_created = false;
        }

        public bool IsCreated()
        {
            return m_created;
        }

        public void DiscardContents()
        {
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return GetTemporary(width, height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return GetTemporary(width, height, depthBuffer, format, RenderTextureReadWrite.Default, 1);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            return GetTemporary(width, height, depthBuffer, format, readWrite, 1);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
        {
            for (int i = 0; i < s_temporaryPool.Count; i++)
            {
                RenderTexture rt = s_temporaryPool[i];
                if (rt != null && rt.width == width && rt.height == height && rt.depth == depthBuffer && rt.format == format && rt.antiAliasing == antiAliasing)
                {
                    s_temporaryPool.RemoveAt(i);
                    return rt;
                }
            }
            RenderTexture created = new RenderTexture(width, height, depthBuffer, format, readWrite);
            created.antiAliasing = antiAliasing;
            created.name = "TempBuffer";
            created.Create();
            return created;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_temporaryPool.Contains(temp))
            {
                s_temporaryPool.Add(temp);
            }
        }
    }
}
