// Stand-in of UnityEngine.Texture2D: size, format and pixel/encoded data kept in memory; images are read for their size, not drawn.
using System;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private TextureFormat m_Format;
        private bool m_MipChain;
        private Color32[] m_Pixels;      // set through SetPixels32 / LoadRawTextureData
        private byte[] m_Encoded;        // the PNG/JPEG file given to LoadImage

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must be positive");
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_MipChain = mipChain;
        }

        /// <summary>
        /// The linear flag is ignored here, while Unity uses it to pick linear rather than sRGB
        /// sampling.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
            : this(width, height, textureFormat, mipChain) { }

        public TextureFormat format { get { return m_Format; } }
        public int mipmapCount { get { return m_MipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(m_Width, m_Height)), 2)) : 1; } }

        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex) {
            Texture2D t = new Texture2D(width, height, format, mipChain);
            t.m_NativePtr = nativeTex;
            return t;
        }

        public void UpdateExternalTexture(IntPtr nativeTex) { m_NativePtr = nativeTex; }

        public void Apply() { Apply(true, false); }
        public void Apply(bool updateMipmaps) { Apply(updateMipmaps, false); }
        /// <summary>
        /// Does nothing in this stub, so the pixels stay readable even when makeNoLongerReadable is
        /// true; Unity uploads the pixels to the GPU and, with that flag, makes later pixel reads
        /// fail.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height) {
            m_Width = width;
            m_Height = height;
            m_Pixels = null;
            m_Encoded = null;
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) {
            m_Format = format;
            m_MipChain = hasMipMap;
            return Resize(width, height);
        }

        // Reads a PNG or JPEG: takes its size and keeps the file. Other data gives Unity's 8x8 "bad image" texture and false.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        /// <summary>
        /// markNonReadable is ignored here, while in Unity true leaves the texture unreadable after
        /// loading.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable) {
            int w, h;
            bool alpha;
            m_Pixels = null;
            if (ImageData.TryReadSize(data, out w, out h, out alpha)) {
                m_Width = w;
                m_Height = h;
                m_Format = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
                m_Encoded = (byte[])data.Clone();
                return true;
            }
            m_Width = 8;
            m_Height = 8;
            m_Encoded = null;
            return false;
        }

        private int BytesPerPixel {
            get {
                switch (m_Format) {
                    case TextureFormat.Alpha8: return 1;
                    case TextureFormat.RGB24: return 3;
                    case TextureFormat.ARGB4444: case TextureFormat.RGBA4444: case TextureFormat.RGB565: case TextureFormat.R16: return 2;
                    default: return 4;
                }
            }
        }

        public void LoadRawTextureData(byte[] data) {
            int bpp = BytesPerPixel;
            int needed = m_Width * m_Height * bpp;
            if (data == null || data.Length < needed)
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            Color32[] px = new Color32[m_Width * m_Height];
            for (int i = 0; i < px.Length; i++) {
                int o = i * bpp;
                switch (m_Format) {
                    case TextureFormat.Alpha8: px[i] = new Color32(255, 255, 255, data[o]); break;
                    case TextureFormat.RGB24: px[i] = new Color32(data[o], data[o + 1], data[o + 2], 255); break;
                    case TextureFormat.RGBA32: px[i] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]); break;
                    case TextureFormat.ARGB32: px[i] = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]); break;
                    case TextureFormat.BGRA32: px[i] = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]); break;
                    default: px[i] = new Color32(data[o], data[o], data[o], 255); break;
                }
            }
            m_Pixels = px;
            m_Encoded = null;
        }

        public byte[] GetRawTextureData() {
            Color32[] px = GetPixels32();
            int bpp = BytesPerPixel;
            byte[] data = new byte[px.Length * bpp];
            for (int i = 0; i < px.Length; i++) {
                int o = i * bpp;
                Color32 c = px[i];
                switch (m_Format) {
                    case TextureFormat.Alpha8: data[o] = c.a; break;
                    case TextureFormat.RGB24: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; break;
                    case TextureFormat.ARGB32: data[o] = c.a; data[o + 1] = c.r; data[o + 2] = c.g; data[o + 3] = c.b; break;
                    case TextureFormat.BGRA32: data[o] = c.b; data[o + 1] = c.g; data[o + 2] = c.r; data[o + 3] = c.a; break;
                    default:
                        if (bpp == 4) { data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a; }
                        else for (int k = 0; k < bpp; k++) data[o + k] = c.r;
                        break;
                }
            }
            return data;
        }

        public void SetPixels32(Color32[] colors) { SetPixels32(colors, 0); }

        /// <summary>
        /// The mip level is ignored, so the array always replaces the full-size pixels and must
        /// hold exactly width*height entries; Unity writes the given mip level.
        /// </summary>
        public void SetPixels32(Color32[] colors, int miplevel) {
            if (colors == null || colors.Length != m_Width * m_Height)
                throw new ArgumentException("Array size must be at least width*height");
            m_Pixels = (Color32[])colors.Clone();
            m_Encoded = null;
        }

        public Color32[] GetPixels32() {
            if (m_Pixels != null) return (Color32[])m_Pixels.Clone();
            return new Color32[m_Width * m_Height];
        }

        public void SetPixel(int x, int y, Color color) {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            if (m_Pixels == null) m_Pixels = new Color32[m_Width * m_Height];
            m_Pixels[y * m_Width + x] = color;
            m_Encoded = null;
        }

        /// <summary>
        /// Always clamps the coordinates and gives transparent black before any pixels were set;
        /// Unity clamps or repeats according to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) {
            if (m_Pixels == null || m_Width == 0 || m_Height == 0) return new Color(0f, 0f, 0f, 0f);
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        // The PNG file this texture was loaded from, else a PNG of its pixels.
        public byte[] EncodeToPNG() {
            if (ImageData.IsPng(m_Encoded)) return (byte[])m_Encoded.Clone();
            return ImageData.EncodePng(m_Width, m_Height, m_Pixels);
        }

        // The JPEG file this texture was loaded from; otherwise (no JPEG encoder here) a PNG of its pixels.
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }

        public byte[] EncodeToJPG(int quality) {
            if (ImageData.IsJpeg(m_Encoded)) return (byte[])m_Encoded.Clone();
            if (ImageData.IsPng(m_Encoded)) return (byte[])m_Encoded.Clone();
            return ImageData.EncodePng(m_Width, m_Height, m_Pixels);
        }
    }
}
