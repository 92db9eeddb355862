/*
 * Keeps the app's local storage under Application.persistentDataPath. Each folder property joins
 * that root with a fixed name on every read, so nothing is cached, and Init creates all nine
 * folders. The helpers wrap System.IO so that absent paths are not errors: delete calls then do
 * nothing, and listing or sizing a missing folder gives an empty list or zero. The other helpers
 * sort file names by number, give a file's MD5 digest, unpack a zip with running progress, and
 * copy checked page images into a Markers folder under the package. All members are static and
 * keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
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

    /// <summary>
    /// 创建所有本地目录
    /// </summary>
    public static void Init() {
        foreach (string path in new string[] { PackagePath, TempPath, CoverPath, RecordPath, JSONStorePath,
                ReadAchievementPath, UserHelpPath, DubbingMp3Path, DubbingAudioZIPPath }) {
            // CreateDirectory does nothing for a folder that already exists, so Init can run on
            // every start.
            Directory.CreateDirectory(path);
        }
    }

    /// <summary>
    /// 写文件 (覆盖), 缺少的目录会被创建
    /// </summary>
    public static void SaveFile(string path, byte[] bytes) {
        // The path must include a folder: for a bare file name GetDirectoryName gives an empty
        // string, and CreateDirectory throws on that.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    /// <summary>
    /// 删除文件, 文件不存在时什么也不做
    /// </summary>
    public static void DeleteFile(string path) {
        // The check makes a missing file a no-op; File.Delete would still throw if the file's
        // folder were missing.
        if (File.Exists(path)) {
            File.Delete(path);
        }
    }

    public static bool FileExists(string path) {
        return File.Exists(path);
    }

    public static bool DirectoryExists(string path) {
        return Directory.Exists(path);
    }

    /// <summary>
    /// 删除目录及其中所有内容
    /// </summary>
    public static void DelectDirectory(string path) {
        if (Directory.Exists(path)) {
            // recursive is true, so files and subfolders go too; without it a folder that is not
            // empty would throw IOException.
            Directory.Delete(path, true);
        }
    }

    /// <summary>
    /// 目录里的文件名 (不含路径), 按名字排序 (数字按大小: 2.mp3 在 10.mp3 前); 目录不存在时为空
    /// </summary>
    public static List<string> GetFileNamesFromDirectory(string path) {
        List<string> names = new List<string>();
        if (!Directory.Exists(path)) {
            return names;
        }
        foreach (string file in Directory.GetFiles(path)) {
            names.Add(Path.GetFileName(file));
        }
        // Ordinal comparison of the padded keys orders digit runs by value. For example, "2.mp3"
        // gets the key with 2 padded to 20 digits, and that key sorts before the key for "10.mp3".
        names.Sort((a, b) => string.CompareOrdinal(NaturalKey(a), NaturalKey(b)));
        return names;
    }

    private static string NaturalKey(string name) {
        // Each run of digits is left-padded with zeros to 20 characters; a run longer than 20
        // digits is left as it is.
        return Regex.Replace(name, @"\d+", m => m.Value.PadLeft(20, '0'));
    }

    /// <summary>
    /// 目录 (含子目录) 里所有文件的字节数之和; 目录不存在时为0
    /// </summary>
    public static long GetFileSizeSumFromDirectory(string path) {
        long sum = 0;
        if (!Directory.Exists(path)) {
            return sum;
        }
        foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories)) {
            // The sizes are summed as long, so totals over 2 GB do not overflow; subfolders are
            // included through SearchOption.AllDirectories.
            sum += new FileInfo(file).Length;
        }
        return sum;
    }

    /// <summary>
    /// 文件的MD5, 小写十六进制 (与服务器的 book_zip_hash 比较)
    /// </summary>
    public static string GetMD5HashFromFile(string path) {
        using (FileStream stream = File.OpenRead(path))
        using (MD5 md5 = MD5.Create()) {
            // ComputeHash reads the stream to its end. Its 16 bytes become 32 lowercase hex
            // characters through the "x2" format.
            byte[] hash = md5.ComputeHash(stream);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash) {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// 解压zip到目录 (同名文件被替换; clearTarget: 先清空目标目录).
    /// progress: 每解压完一个文件回调一次, 参数为已解压的字节数 (累计).
    /// 条目路径跳出目标目录时抛出异常.
    /// </summary>
    public static void ExtractZip(string zipPath, string targetPath, bool clearTarget, Action<long> progress) {
        if (clearTarget) {
            // Clearing comes before CreateDirectory, so the target exists again, empty, when
            // extraction starts.
            DelectDirectory(targetPath);
        }
        Directory.CreateDirectory(targetPath);
        // The transform turns each entry's name into a path under targetPath.
        WindowsNameTransform names = new WindowsNameTransform(targetPath);
        // One 80 KB buffer is reused for every entry's copy.
        byte[] buffer = new byte[81920];
        long done = 0;
        using (ZipFile zip = new ZipFile(zipPath)) {
            foreach (ZipEntry entry in zip) {
                if (entry.IsDirectory) {
                    Directory.CreateDirectory(names.TransformDirectory(entry.Name));
                    continue;
                }
                if (!entry.IsFile) {
                    continue;
                }
                string file = names.TransformFile(entry.Name);
                // The parent folders are created for each file, since a zip need not hold
                // directory entries for them.
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (Stream input = zip.GetInputStream(entry))
                using (FileStream output = File.Create(file)) {
                    StreamUtils.Copy(input, output, buffer);
                    // done counts extracted (uncompressed) bytes. For example, files of 1000 and
                    // 500 bytes report 1000 and then 1500.
                    done += output.Length;
                }
                if (progress != null) {
                    // This is called after the output file is closed, once per file entry;
                    // directory entries report nothing.
                    progress(done);
                }
            }
        }
    }

    /// <summary>
    /// 绘本页图片转识别标记: 每页图片 (JPEG/PNG) 复制为 packagePath/Markers/图片名, 供 VoidAR 作图片识别目标.
    /// 只做文件操作 (可在下载线程中调用). progress: 每转完一张回调 (已转张数, 总张数).
    /// 图片缺失或不是 JPEG/PNG 时抛出异常 (安装失败).
    /// </summary>
    public static void ConvertMarkers(List<string> pageImages, string packagePath, Action<int, int> progress) {
        string markerPath = Path.Combine(packagePath, "Markers");
        Directory.CreateDirectory(markerPath);
        for (int i = 0; i < pageImages.Count; i++) {
            // Image paths are relative to packagePath. A missing file throws here and ends the
            // loop, and markers written before it stay on disk.
            byte[] data = File.ReadAllBytes(Path.Combine(packagePath, pageImages[i]));
            // These are the files' signatures: JPEG starts with FF D8 FF and PNG with 0x89
            // followed by "PNG". The length checks keep short files from being indexed past their
            // end.
            bool isJpeg = data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;
            bool isPng = data.Length > 8 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            if (!isJpeg && !isPng) {
                throw new InvalidDataException("page image is not a JPEG or PNG: " + pageImages[i]);
            }
            // Only the file name is kept, so images of the same name in different folders write to
            // one marker file, the later one overwriting it.
            File.WriteAllBytes(Path.Combine(markerPath, Path.GetFileName(pageImages[i])), data);
            if (progress != null) {
                // The counts start at 1. With three images, progress sees (1,3), then (2,3), then
                // (3,3).
                progress(i + 1, pageImages.Count);
            }
        }
    }
}
