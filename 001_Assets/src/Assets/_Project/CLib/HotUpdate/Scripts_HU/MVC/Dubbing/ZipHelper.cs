using System;

/// <summary>
/// zip打包
/// </summary>
public static class ZipHelper {
    /// <summary>
    /// 把目录里的文件打成一个zip, 完成后回调
    /// </summary>
    public static void ZipCreateMuilFiles(string sourcePath, string zipPath, Action callback) {
        throw new NotImplementedException("see issue 3");
    }
}
