// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Texture2D: a pixel buffer. EncodeToPNG writes a real PNG; LoadImage reads a PNG's size (pixels stay blank).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color32[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Resize(width, height);
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        void Resize(int w, int h)
        {
            width = Math.Max(0, w); height = Math.Max(0, h);
            m_pixels = new Color32[width * height];
        }

        public Color32[] GetPixels32() { return (Color32[])m_pixels.Clone(); }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != m_pixels.Length) throw new ArgumentException("Array size must be width * height");
            Array.Copy(colors, m_pixels, colors.Length);
        }

        public void Apply() { }

        /// <summary>Copies a rectangle of the active render target; nothing is drawn headless, so the region is cleared.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int px = destX + x, py = destY + y;
                    if (px >= 0 && py >= 0 && px < width && py < height) m_pixels[py * width + px] = new Color32(0, 0, 0, 0);
                }
        }

        /// <summary>Takes the size of a PNG image; the pixels themselves stay blank. False when the data isn't a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G') return false;
            Resize(BigEndian(data, 16), BigEndian(data, 20));
            return true;
        }

        static int BigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }

        /// <summary>The pixels as an RGBA PNG (rows bottom-up in memory, top-down in the file).</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_pixels[y * width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            PutBigEndian(ihdr, 0, width); PutBigEndian(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutBigEndian(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutBigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            byte[] c = new byte[4];
            PutBigEndian(c, 0, (int)~crc);
            s.Write(c, 0, 4);
        }
    }
}
