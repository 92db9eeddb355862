// Stand-in helper for AudioClip: reads the sample count, channels and rate of WAV, MP3 and OGG Vorbis data.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only header fields are read here and no audio is decoded, whereas Unity can decode a clip's
    /// data into samples through AudioClip.GetData.
    /// </summary>
    internal static class AudioData
    {
        private static bool Tag(byte[] d, int o, string tag) {
            if (d == null || o < 0 || o + tag.Length > d.Length) return false;
            for (int i = 0; i < tag.Length; i++) if (d[o + i] != (byte)tag[i]) return false;
            return true;
        }

        private static int LE16(byte[] d, int o) { return d[o] | (d[o + 1] << 8); }
        private static int LE32(byte[] d, int o) { return d[o] | (d[o + 1] << 8) | (d[o + 2] << 16) | (d[o + 3] << 24); }

        internal static bool TryReadWav(byte[] d, out int samples, out int channels, out int frequency) {
            samples = 0; channels = 0; frequency = 0;
            if (!Tag(d, 0, "RIFF") || !Tag(d, 8, "WAVE")) return false;
            int blockAlign = 0;
            int pos = 12;
            while (pos + 8 <= d.Length) {
                int size = LE32(d, pos + 4);
                if (Tag(d, pos, "fmt ") && pos + 24 <= d.Length) {
                    channels = LE16(d, pos + 10);
                    frequency = LE32(d, pos + 12);
                    blockAlign = LE16(d, pos + 20);
                } else if (Tag(d, pos, "data")) {
                    if (channels <= 0 || frequency <= 0 || blockAlign <= 0) return false;
                    long dataSize = Math.Min((long)(uint)size, d.Length - pos - 8);
                    samples = (int)(dataSize / blockAlign);
                    return true;
                }
                if (size < 0) return false;
                pos += 8 + size + (size & 1);
            }
            return false;
        }

        private static readonly int[,] Mp3Bitrates = {
            // MPEG1 layer 1, 2, 3; MPEG2/2.5 layer 1, 2/3 (kbit/s, index 1..14)
            { 0, 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 },
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384 },
            { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 },
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 },
            { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 },
        };

        private static readonly int[] Mp3Rates = { 44100, 48000, 32000 };

        // Walks the MPEG audio frames (after any ID3v2 tag) and counts their samples.
        internal static bool TryReadMp3(byte[] d, out int samples, out int channels, out int frequency) {
            samples = 0; channels = 0; frequency = 0;
            if (d == null || d.Length < 4) return false;
            int pos = 0;
            if (Tag(d, 0, "ID3") && d.Length >= 10) {
                int size = ((d[6] & 0x7F) << 21) | ((d[7] & 0x7F) << 14) | ((d[8] & 0x7F) << 7) | (d[9] & 0x7F);
                pos = 10 + size + ((d[5] & 0x10) != 0 ? 10 : 0);
            }
            // find the first frame
            while (pos + 4 <= d.Length && !(d[pos] == 0xFF && (d[pos + 1] & 0xE0) == 0xE0 && FrameLength(d, pos) > 0)) pos++;
            long total = 0;
            int frames = 0;
            while (pos + 4 <= d.Length) {
                if (d[pos] != 0xFF || (d[pos + 1] & 0xE0) != 0xE0) break;
                int len = FrameLength(d, pos);
                if (len <= 0) break;
                int version = (d[pos + 1] >> 3) & 3;      // 3 = MPEG1, 2 = MPEG2, 0 = MPEG2.5
                int layer = 4 - ((d[pos + 1] >> 1) & 3);  // 1, 2, 3
                int rate = Mp3Rates[(d[pos + 2] >> 2) & 3] >> (version == 3 ? 0 : version == 2 ? 1 : 2);
                int spf = layer == 1 ? 384 : (layer == 3 && version != 3) ? 576 : 1152;
                if (frames == 0) {
                    frequency = rate;
                    channels = ((d[pos + 3] >> 6) & 3) == 3 ? 1 : 2;
                    // a Xing/Info header carries the frame count of a VBR file
                    int sideInfo = version == 3 ? (channels == 1 ? 17 : 32) : (channels == 1 ? 9 : 17);
                    int x = pos + 4 + sideInfo;
                    if ((Tag(d, x, "Xing") || Tag(d, x, "Info")) && x + 12 <= d.Length && (d[x + 7] & 1) != 0) {
                        int count = (d[x + 8] << 24) | (d[x + 9] << 16) | (d[x + 10] << 8) | d[x + 11];
                        samples = count * spf;
                        return frequency > 0 && samples > 0;
                    }
                }
                total += spf;
                frames++;
                pos += len;
            }
            if (frames == 0 || frequency <= 0) return false;
            samples = (int)Math.Min(total, int.MaxValue);
            return true;
        }

        private static int FrameLength(byte[] d, int pos) {
            int version = (d[pos + 1] >> 3) & 3;
            int layerBits = (d[pos + 1] >> 1) & 3;
            int bitrateIdx = (d[pos + 2] >> 4) & 15;
            int rateIdx = (d[pos + 2] >> 2) & 3;
            if (version == 1 || layerBits == 0 || bitrateIdx == 0 || bitrateIdx == 15 || rateIdx == 3) return 0;
            int layer = 4 - layerBits;
            int table = version == 3 ? layer - 1 : (layer == 1 ? 3 : 4);
            int bitrate = Mp3Bitrates[table, bitrateIdx] * 1000;
            int rate = Mp3Rates[rateIdx] >> (version == 3 ? 0 : version == 2 ? 1 : 2);
            int padding = (d[pos + 2] >> 1) & 1;
            if (layer == 1) return (12 * bitrate / rate + padding) * 4;
            if (layer == 3 && version != 3) return 72 * bitrate / rate + padding;
            return 144 * bitrate / rate + padding;
        }

        // The Vorbis identification header gives the rate; the last page's granule position the sample count.
        internal static bool TryReadOgg(byte[] d, out int samples, out int channels, out int frequency) {
            samples = 0; channels = 0; frequency = 0;
            if (!Tag(d, 0, "OggS") || d.Length < 28) return false;
            int headerLen = 27 + d[26];
            int id = headerLen;
            if (!(id + 16 <= d.Length && d[id] == 1 && Tag(d, id + 1, "vorbis"))) return false;
            channels = d[id + 11];
            frequency = LE32(d, id + 12);
            for (int i = d.Length - 27; i >= 0; i--) {
                if (Tag(d, i, "OggS")) {
                    long granule = (long)(uint)LE32(d, i + 6) | ((long)LE32(d, i + 10) << 32);
                    samples = (int)Math.Max(0, Math.Min(granule, int.MaxValue));
                    break;
                }
            }
            return channels > 0 && frequency > 0;
        }
    }
}
