// Stand-in of UnityEngine.Texture: the base of textures (size, filter and wrap modes); no pixels are drawn.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;
        internal IntPtr m_NativePtr;

        protected Texture() { }

        public virtual int width { get { return m_Width; } set { throw new NotSupportedException("Texture.width can not be set on this texture"); } }
        public virtual int height { get { return m_Height; } set { throw new NotSupportedException("Texture.height can not be set on this texture"); } }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;

        /// <summary>
        /// Zero unless an external pointer was given, while Unity returns the texture's GPU handle.
        /// </summary>
        public IntPtr GetNativeTexturePtr() { return m_NativePtr; }
    }
}
