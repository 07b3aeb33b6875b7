// Stand-in for UnityEngine.Texture and Texture2D (Unity engine replacement for running the game outside Unity).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        PVRTC_RGB2 = 30,
        PVRTC_RGBA2 = 31,
        PVRTC_RGB4 = 32,
        PVRTC_RGBA4 = 33,
        ETC_RGB4 = 34,
        ATC_RGB4 = 35,
        ATC_RGBA8 = 36
    }

    public class Texture : Object
    {
        internal int m_width = 1;
        internal int m_height = 1;

        public Texture()
        {
        }

        public virtual int width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        public virtual int height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;
        Texture2D m_pixelsOwner;

        public TextureFormat format { get; private set; } = TextureFormat.ARGB32;

        public Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
        {
        }

        /// <summary>
        /// The mipmap argument is ignored in this stub, so no mip chain exists, whereas Unity would
        /// allocate one when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_width = Mathf.Max(1, width);
            m_height = Mathf.Max(1, height);
            this.format = format;
            m_pixels = Blank(m_width * m_height);
            m_pixelsOwner = this;
        }

        static Color[] Blank(int count)
        {
            Color[] pixels = new Color[count];
            for (int i = 0; i < count; i++)
            {
                pixels[i] = Color.white;
            }
            return pixels;
        }

        Color[] Pixels
        {
            get
            {
                if (!ReferenceEquals(m_pixelsOwner, this))
                {
                    m_pixels = (Color[])m_pixels.Clone();
                    m_pixelsOwner = this;
                }
                return m_pixels;
            }
        }

        public override int width
        {
            get { return m_width; }
            set { }
        }

        public override int height
        {
            get { return m_height; }
            set { }
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_width && y < m_height)
            {
                Pixels[y * m_width + x] = color;
            }
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, m_width, m_height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null)
            {
                throw new ArgumentNullException("colors");
            }
            if (colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available in the source array.");
            }
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
                }
            }
        }

        /// <summary>
        /// Empty in this stub: pixel data stays only in the managed array, while Unity's Apply
        /// uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }
}
