using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// zip打包
/// </summary>
public static class ZipHelper {
    /// <summary>
    /// 把目录里的文件 (不含子目录) 打成一个zip (已有的zip被替换), 完成后回调
    /// </summary>
    public static void ZipCreateMuilFiles(string sourcePath, string zipPath, Action callback) {
        Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
        new FastZip().CreateZip(zipPath, sourcePath, false, null);
        if (callback != null) {
            callback();
        }
    }
}
