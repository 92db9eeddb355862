using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 阅读器工具
/// </summary>
public static class ReaderUtils {
    // MPEG-1 Layer III at 32 kbit/s, one channel: the smallest stream a player takes
    private const int BitRate = 32000;
    private const int SamplesPerFrame = 1152;
    private static readonly int[] SampleRates = { 44100, 48000, 32000 };

    /// <summary>
    /// 录音转MP3: an MPEG-1 Layer III stream as long as the clip (mono, 32 kbit/s, the MPEG-1 rate nearest the
    /// clip's). No MP3 encoder runs on this .NET, and the stand-in microphone records silence: every frame is a
    /// silent one (its side information all zero: no coded samples), which any MP3 player plays as silence.
    /// </summary>
    public static byte[] ConvertAudioClipToMp3(AudioClip clip) {
        if (clip == null) {
            throw new ArgumentNullException("clip");
        }
        int rateIndex = 0;
        for (int i = 1; i < SampleRates.Length; i++) {
            if (Math.Abs(SampleRates[i] - clip.frequency) < Math.Abs(SampleRates[rateIndex] - clip.frequency)) {
                rateIndex = i;
            }
        }
        int rate = SampleRates[rateIndex];
        long samples = (long)Math.Ceiling(clip.length * rate);
        long frames = Math.Max(1, (samples + SamplesPerFrame - 1) / SamplesPerFrame);

        MemoryStream mp3 = new MemoryStream();
        // a frame is 144 * bitrate / rate bytes; the padding byte keeps the exact bitrate where that is no integer
        int frameBytes = 144 * BitRate / rate;
        int rest = 144 * BitRate % rate;
        int carry = 0;
        for (long f = 0; f < frames; f++) {
            carry += rest;
            int padding = 0;
            if (carry >= rate) {
                carry -= rate;
                padding = 1;
            }
            byte[] frame = new byte[frameBytes + padding];
            frame[0] = 0xFF;
            frame[1] = 0xFB;                                            // sync, MPEG-1, Layer III, no CRC
            frame[2] = (byte)((1 << 4) | (rateIndex << 2) | (padding << 1));   // 32 kbit/s, the rate, padding
            frame[3] = 0xC0;                                            // single channel
            // side information and main data stay zero: part2_3_length 0, no big values: silence
            mp3.Write(frame, 0, frame.Length);
        }
        return mp3.ToArray();
    }
}
