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

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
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
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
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

        public Color GetPixel(int x, int y)
        {
            x = WrapCoordinate(x, m_width);
            y = WrapCoordinate(y, m_height);
            return Pixels[y * m_width + x];
        }

        int WrapCoordinate(int value, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                return Mathf.Clamp(value, 0, size - 1);
            }
            int m = value % size;
            return m < 0 ? m + size : m;
        }

        public Color[] GetPixels()
        {
            return (Color[])Pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    block[j * blockWidth + i] = GetPixel(x + i, y + j);
                }
            }
            return block;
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

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        public bool Resize(int width, int height)
        {
            m_width = Mathf.Max(1, width);
            m_height = Mathf.Max(1, height);
            m_pixels = Blank(m_width * m_height);
            m_pixelsOwner = this;
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            return Resize(width, height);
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            ReadPixels(source, destX, destY, true);
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            Color clear = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            int w = (int)source.width;
            int h = (int)source.height;
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    SetPixel(destX + i, destY + j, clear);
                }
            }
        }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            int w;
            int h;
            if (!ReadImageSize(data, out w, out h))
            {
                w = 8;
                h = 8;
            }
            Resize(w, h);
            return true;
        }

        static bool ReadImageSize(byte[] data, out int w, out int h)
        {
            w = 0;
            h = 0;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return w > 0 && h > 0;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length)
                {
                    if (data[i] != 0xFF)
                    {
                        i++;
                        continue;
                    }
                    byte marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (data[i + 5] << 8) | data[i + 6];
                        w = (data[i + 7] << 8) | data[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        public byte[] EncodeToPNG()
        {
            Color[] pixels = Pixels;
            byte[] raw = new byte[m_height * (m_width * 4 + 1)];
            int k = 0;
            for (int y = m_height - 1; y >= 0; y--)
            {
                raw[k++] = 0;
                for (int x = 0; x < m_width; x++)
                {
                    Color32 c = pixels[y * m_width + x];
                    raw[k++] = c.r;
                    raw[k++] = c.g;
                    raw[k++] = c.b;
                    raw[k++] = c.a;
                }
            }
            byte[] compressed;
            using (MemoryStream zipped = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(zipped, CompressionLevel.Optimal, true))
                {
                    z.Write(raw, 0, raw.Length);
                }
                compressed = zipped.ToArray();
            }
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                byte[] header = new byte[13];
                WriteBigEndian(header, 0, (uint)m_width);
                WriteBigEndian(header, 4, (uint)m_height);
                header[8] = 8;
                header[9] = 6;
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteBigEndian(chunk, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, chunk, 8, data.Length);
            WriteBigEndian(chunk, 8 + data.Length, Crc32.Compute(chunk, 4, data.Length + 4));
            stream.Write(chunk, 0, chunk.Length);
        }
    }
}
