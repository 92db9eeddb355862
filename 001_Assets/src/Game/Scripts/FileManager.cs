using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 本地文件管理: the app's folders under Application.persistentDataPath and the file helpers.
/// </summary>
public static class FileManager {
    /// <summary>
    /// 绘本包解压目录: PackagePath/bookID/...
    /// </summary>
    public static string PackagePath {
        get { return Path.Combine(Application.persistentDataPath, "Package"); }
    }

    /// <summary>
    /// 下载临时目录 (zip, apk)
    /// </summary>
    public static string TempPath {
        get { return Path.Combine(Application.persistentDataPath, "Temp"); }
    }

    /// <summary>
    /// 扫描到的封面图
    /// </summary>
    public static string CoverPath {
        get { return Path.Combine(Application.persistentDataPath, "Cover"); }
    }

    /// <summary>
    /// 跟读录音: RecordPath/bookID/page.mp3
    /// </summary>
    public static string RecordPath {
        get { return Path.Combine(Application.persistentDataPath, "Record"); }
    }

    /// <summary>
    /// 缓存JSON文件
    /// </summary>
    public static string JSONStorePath {
        get { return Path.Combine(Application.persistentDataPath, "JSONStore"); }
    }

    /// <summary>
    /// 阅读计划成果 (音频/视频)
    /// </summary>
    public static string ReadAchievementPath {
        get { return Path.Combine(Application.persistentDataPath, "ReadAchievement"); }
    }

    /// <summary>
    /// 使用帮助视频
    /// </summary>
    public static string UserHelpPath {
        get { return Path.Combine(Application.persistentDataPath, "UserHelp"); }
    }

    /// <summary>
    /// 配音录音
    /// </summary>
    public static string DubbingMp3Path {
        get { return Path.Combine(Application.persistentDataPath, "DubbingMp3"); }
    }

    /// <summary>
    /// 配音打包的zip
    /// </summary>
    public static string DubbingAudioZIPPath {
        get { return Path.Combine(Application.persistentDataPath, "DubbingZIP"); }
    }

    public static void Init() {
        throw new NotImplementedException("see issue 3");
    }

    public static void SaveFile(string path, byte[] bytes) {
        throw new NotImplementedException("see issue 3");
    }

    public static void DeleteFile(string path) {
        throw new NotImplementedException("see issue 3");
    }

    public static bool FileExists(string path) {
        throw new NotImplementedException("see issue 3");
    }

    public static bool DirectoryExists(string path) {
        throw new NotImplementedException("see issue 3");
    }

    public static void DelectDirectory(string path) {
        throw new NotImplementedException("see issue 3");
    }

    public static List<string> GetFileNamesFromDirectory(string path) {
        throw new NotImplementedException("see issue 3");
    }

    public static long GetFileSizeSumFromDirectory(string path) {
        throw new NotImplementedException("see issue 3");
    }

    public static string GetMD5HashFromFile(string path) {
        throw new NotImplementedException("see issue 3");
    }

    /// <summary>
    /// 解压zip到目录, progress: 已解压的字节数
    /// </summary>
    public static void ExtractZip(string zipPath, string targetPath, bool overwrite, Action<long> progress) {
        throw new NotImplementedException("see issue 3");
    }

    /// <summary>
    /// 绘本页图片转识别标记, progress: (index, count)
    /// </summary>
    public static void ConvertMarkers(List<string> pageImages, string packagePath, Action<int, int> progress) {
        throw new NotImplementedException("see issue 7");
    }
}
