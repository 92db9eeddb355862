using System;
using UnityEngine;

/// <summary>
/// 阅读器工具
/// </summary>
public static class ReaderUtils {
    /// <summary>
    /// 录音转MP3
    /// </summary>
    public static byte[] ConvertAudioClipToMp3(AudioClip clip) {
        throw new NotImplementedException("see issue 11");
    }
}
