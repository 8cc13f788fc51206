// Stand-in for Unity's renderers, materials and textures: plain state, nothing drawn; EncodeToPNG writes a real PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
        // Reading gives this renderer its own copy of each material it does not own yet.
        public Material material
        {
            get { return m_Materials.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
            set { sharedMaterials = value; }
        }
        Material Own(int i)
        {
            Material m = m_Materials[i];
            if (m != null && m.owner != this) m_Materials[i] = m = new Material(m) { name = m.name + " (Instance)", owner = this };
            return m;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] List<float> m_BlendShapeWeights = new List<float>();
        public void SetBlendShapeWeight(int index, float value)
        {
            while (m_BlendShapeWeights.Count <= index) m_BlendShapeWeights.Add(0f);
            m_BlendShapeWeights[index] = value;
        }
        public float GetBlendShapeWeight(int index) { return index < m_BlendShapeWeights.Count ? m_BlendShapeWeights[index] : 0f; }
    }

    public class Material : Object
    {
        internal Renderer owner;
        public Texture mainTexture { get; set; }
        public Material(string name) { this.name = name; } // host-side
        public Material(Material source) { name = source.name; mainTexture = source.mainTexture; }
    }

    public class Sprite : Object { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture() { EngineHost.Resetting += () => active = null; }
        public static RenderTexture active { get; set; }
        /// <summary>
        /// The depth argument is ignored here; in Unity it sets the bit depth of the depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        readonly byte[] pixels; // RGBA, row 0 at the bottom
        readonly TextureFormat format;

        /// <summary>
        /// mipChain is ignored and only one level of pixels is kept, while Unity allocates a full
        /// mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
            pixels = new byte[width * height * 4];
        }

        // Nothing is rendered, so the source (the active RenderTexture or the screen) is plain opaque black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            int w = Math.Min((int)source.width, width - destX), h = Math.Min((int)source.height, height - destY);
            for (int y = Math.Max(0, destY); y < destY + h; y++)
                for (int x = Math.Max(0, destX); x < destX + w; x++)
                {
                    int p = (y * width + x) * 4;
                    pixels[p] = pixels[p + 1] = pixels[p + 2] = 0; pixels[p + 3] = 255;
                }
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int bpp = alpha ? 4 : 3, stride = width * bpp + 1;
            byte[] raw = new byte[stride * height];
            for (int y = 0; y < height; y++)
            {
                int row = (height - 1 - y) * stride; // PNG rows go top-down
                for (int x = 0; x < width; x++)
                    Buffer.BlockCopy(pixels, (y * width + x) * 4, raw, row + 1 + x * bpp, bpp);
            }
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width); BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            uint crc = Crc(Crc(0xFFFFFFFF, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFF;
            byte[] tail = new byte[4];
            BigEndian(tail, 0, crc);
            s.Write(head, 0, 8); s.Write(data, 0, data.Length); s.Write(tail, 0, 4);
        }

        static uint[] crcTable;
        static uint Crc(uint c, byte[] b, int start, int count)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint k = n; for (int i = 0; i < 8; i++) k = (k & 1) != 0 ? 0xEDB88320 ^ (k >> 1) : k >> 1; t[n] = k; }
                crcTable = t;
            }
            for (int i = start; i < start + count; i++) c = crcTable[(c ^ b[i]) & 0xFF] ^ (c >> 8);
            return c;
        }
    }
}
