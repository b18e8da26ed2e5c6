// Stand-in for UnityEngine.Texture and Texture2D: size, sampling settings and a CPU pixel buffer (blank until written).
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
        Clamp = 1,
        Mirror = 2
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored and only one pixel level is kept, while Unity creates a full mip
        /// chain when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; }

        // Coordinates outside the texture follow wrapMode, as Unity does for SetPixel/GetPixel.
        public void SetPixel(int x, int y, Color color)
        {
            Color32 c = color;
            if (format == TextureFormat.RGB24)
            {
                c.a = 255;
            }
            Pixels()[Index(x, y)] = c;
        }

        public Color GetPixel(int x, int y) => Pixels()[Index(x, y)];

        // Nothing to upload: the pixels are only kept here.
        public void Apply()
        {
        }

        private Color32[] Pixels()
        {
            if (m_Pixels == null)
            {
                m_Pixels = new Color32[width * height];
                if (format == TextureFormat.RGB24)
                {
                    System.Array.Fill(m_Pixels, new Color32(0, 0, 0, 255));
                }
            }
            return m_Pixels;
        }

        private int Index(int x, int y) => Wrap(y, height) * width + Wrap(x, width);

        private int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                return Mathf.Clamp(v, 0, size - 1);
            }
            int m = ((v % size) + size) % size;
            bool oddTile = (System.Math.Floor((double)v / size) % 2) != 0;
            return wrapMode == TextureWrapMode.Mirror && oddTile ? size - 1 - m : m;
        }
    }
}
