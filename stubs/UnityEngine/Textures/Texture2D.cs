// Stand-in for UnityEngine.Texture2D, RenderTexture and Graphics.Blit (Unity's textures): real pixels kept in
// memory (row 0 at the bottom, as in Unity), PNG and JPEG decoded by StbImageSharp; nothing is rendered.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture2D : Texture
    {
        [SerializeField] TextureFormat m_Format;
        [SerializeField] Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored: only one level of pixels is kept, where Unity would also allocate
        /// mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Format = textureFormat;
            Allocate(width, height);
        }

        public TextureFormat format
        {
            get { return m_Format; }
        }

        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;

        internal Color32[] pixels
        {
            get { return m_Pixels; }
        }

        void Allocate(int w, int h)
        {
            width = w;
            height = h;
            m_Pixels = new Color32[w * h];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                m_Pixels[i] = Store(m_Pixels[i]);
            }
        }

        // Replaces the size and pixels with a decoded PNG (ARGB32) or JPEG (RGB24); false when the bytes are neither.
        public bool LoadImage(byte[] data)
        {
            bool png = data != null && data.Length > 8 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            bool jpeg = data != null && data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8;
            if (!png && !jpeg)
            {
                return false;
            }
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            m_Format = png ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            Allocate(image.Width, image.Height);
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width * 4;     // decoded rows run top down
                for (int x = 0; x < width; x++, src += 4)
                {
                    m_Pixels[y * width + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
                }
            }
            return true;
        }

        public Color[] GetPixels()
        {
            return GetPixels(0, 0, width, height);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var colors = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    colors[j * blockWidth + i] = m_Pixels[(y + j) * width + x + i];
                }
            }
            return colors;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, width, height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Texture2D.SetPixels: array size is too small");
            }
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    m_Pixels[(y + j) * width + x + i] = Store(colors[j * blockWidth + i]);
                }
            }
        }

        Color32 Store(Color32 c)
        {
            if (m_Format == TextureFormat.RGB24)
            {
                c.a = 255;
            }
            return c;
        }

        void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
            {
                throw new ArgumentException("Texture2D: block (" + x + ", " + y + ", " + w + ", " + h + ") is outside the " + width + "x" + height + " texture");
            }
        }

        // Uploads to the GPU in Unity; here the pixels are already where they are read from.
        public void Apply()
        {
        }

        // Copies the source rectangle of RenderTexture.active (origin bottom left) to (destX, destY) of this texture.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture active = RenderTexture.active;
            // With no active RenderTexture, Unity reads from the screen; this stub has no screen,
            // so it throws.
            if (active == null)
            {
                throw new InvalidOperationException("Texture2D.ReadPixels: no RenderTexture is active");
            }
            int sx = (int)source.x, sy = (int)source.y;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int x = destX + i, y = destY + j, ax = sx + i, ay = sy + j;
                    if (x < width && y < height && ax >= 0 && ay >= 0 && ax < active.width && ay < active.height)
                    {
                        m_Pixels[y * width + x] = Store(active.pixels[ay * active.width + ax]);
                    }
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();

        [SerializeField] int m_Depth;
        [SerializeField] RenderTextureFormat m_Format;
        [SerializeField] Color32[] m_Pixels;
        [NonSerialized] bool m_Temporary;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            m_Depth = depth;
            m_Format = format;
            m_Pixels = new Color32[width * height];
        }

        public static RenderTexture active { get; set; }

        internal Color32[] pixels
        {
            get { return m_Pixels; }
        }

        // A render texture from the pool of released temporaries of that size and format, else a new one.
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
        {
            // readWrite is ignored here, and released textures stay in the pool for good; Unity
            // destroys pooled temporaries that go unused for a few frames.
            RenderTexture texture = pool.Find(t => t.width == width && t.height == height && t.m_Depth == depthBuffer && t.m_Format == format);
            if (texture != null)
            {
                pool.Remove(texture);
            }
            else
            {
                texture = new RenderTexture(width, height, depthBuffer, format);
            }
            texture.m_Temporary = true;
            return texture;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && temp.m_Temporary)
            {
                temp.m_Temporary = false;
                pool.Add(temp);
            }
        }
    }

    public static class Graphics
    {
        // Copies the source's pixels into dest, scaled to its size (nearest pixel).
        public static void Blit(Texture source, RenderTexture dest)
        {
            Color32[] from = source is Texture2D t2 ? t2.pixels : source is RenderTexture rt ? rt.pixels : null;
            // Unity blits to the screen when dest is null and makes dest the active render target;
            // this stub returns and leaves RenderTexture.active unchanged.
            if (from == null || dest == null)
            {
                return;
            }
            for (int y = 0; y < dest.height; y++)
            {
                for (int x = 0; x < dest.width; x++)
                {
                    int sx = x * source.width / dest.width, sy = y * source.height / dest.height;
                    dest.pixels[y * dest.width + x] = from[sy * source.width + sx];
                }
            }
        }
    }
}
