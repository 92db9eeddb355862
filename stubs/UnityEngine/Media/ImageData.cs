// Stand-in helper for Texture2D: reads PNG/JPEG sizes from file headers and writes plain PNG files.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class ImageData
    {
        internal static bool IsPng(byte[] d) {
            return d != null && d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47
                && d[12] == (byte)'I' && d[13] == (byte)'H' && d[14] == (byte)'D' && d[15] == (byte)'R';
        }

        internal static bool IsJpeg(byte[] d) {
            return d != null && d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8;
        }

        // Width and height from a PNG IHDR or a JPEG SOFn segment; false when the data is neither.
        internal static bool TryReadSize(byte[] d, out int width, out int height, out bool hasAlpha) {
            width = height = 0;
            hasAlpha = false;
            if (IsPng(d)) {
                width = BigEndian32(d, 16);
                height = BigEndian32(d, 20);
                int colorType = d.Length > 25 ? d[25] : 6;
                hasAlpha = colorType == 4 || colorType == 6;
                return width > 0 && height > 0;
            }
            if (IsJpeg(d)) {
                int i = 2;
                while (i + 9 < d.Length) {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (sof) {
                        height = (d[i + 5] << 8) | d[i + 6];
                        width = (d[i + 7] << 8) | d[i + 8];
                        return width > 0 && height > 0;
                    }
                    if (marker == 0xD9 || marker == 0xDA) break;
                    i += 2 + len;
                }
            }
            return false;
        }

        private static int BigEndian32(byte[] d, int o) {
            return (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];
        }

        // A plain 8-bit RGBA PNG of the given pixels (rows bottom-up, as Unity stores them).
        internal static byte[] EncodePng(int width, int height, Color32[] pixels) {
            byte[] raw = new byte[(width * 4 + 1) * height];
            int p = 0;
            for (int y = height - 1; y >= 0; y--) {
                raw[p++] = 0;
                for (int x = 0; x < width; x++) {
                    int idx = y * width + x;
                    Color32 c = pixels != null && idx < pixels.Length ? pixels[idx] : new Color32(0, 0, 0, 0);
                    raw[p++] = c.r; raw[p++] = c.g; raw[p++] = c.b; raw[p++] = c.a;
                }
            }
            byte[] compressed;
            using (MemoryStream ms = new MemoryStream()) {
                using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                compressed = ms.ToArray();
            }
            using (MemoryStream png = new MemoryStream()) {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                byte[] ihdr = new byte[13];
                WriteBigEndian32(ihdr, 0, width);
                WriteBigEndian32(ihdr, 4, height);
                ihdr[8] = 8;  // bit depth
                // Color type 6 is always written, so the PNG carries an alpha channel even for
                // pixels from a texture without alpha, whereas Unity's EncodeToPNG leaves the
                // alpha channel out for RGB24 textures.
                ihdr[9] = 6;  // RGBA
                WriteChunk(png, "IHDR", ihdr);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static void WriteBigEndian32(byte[] d, int o, int v) {
            d[o] = (byte)(v >> 24); d[o + 1] = (byte)(v >> 16); d[o + 2] = (byte)(v >> 8); d[o + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data) {
            byte[] len = new byte[4];
            WriteBigEndian32(len, 0, data.Length);
            s.Write(len, 0, 4);
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = Crc32(typeBytes, 0xFFFFFFFFu);
            crc = Crc32(data, crc) ^ 0xFFFFFFFFu;
            byte[] c = new byte[4];
            WriteBigEndian32(c, 0, (int)crc);
            s.Write(c, 0, 4);
        }

        private static uint[] crcTable;

        private static uint Crc32(byte[] data, uint crc) {
            if (crcTable == null) {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++) {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            foreach (byte b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }
}
