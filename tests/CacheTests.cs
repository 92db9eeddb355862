using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>CacheManager's stores and the file rules under them (FileManager, ZipHelper, JsonStore).</summary>
public class CacheTests {
    /// <summary>
    /// Every test starts from an empty app root, so no cache file from an earlier test is read back
    /// by CacheManager.Init.
    /// </summary>
    public CacheTests() {
        TestApp.Fresh();
        FileManager.Init();
        CacheManager.Init();
    }

    // Job 3: a downloaded book's record (as PackageController caches it) and a page recording (the mp3 AudioRecord
    // saves, its RecordSet) are still there after a restart: objects gone, CacheManager re-read from disk.
    [Fact]
    public void PackageAndRecordingSurviveARestart() {
        CacheManager.CacheBookPackage("b1", "Frog", "cover.jpg", "ar", "3", 2048);
        string mp3 = Path.Combine(FileManager.RecordPath, "b1/2.mp3");
        FileManager.SaveFile(mp3, new byte[] { 1, 2, 3 });
        CacheManager.SaveRecordSet(new RecordSet { BookId = "b1", PageNo = 2, File = mp3, Length = 1f });
        // A second save for the same book and page replaces the first: after the restart there is
        // exactly one record, and it has the later length of 4.5.
        CacheManager.SaveRecordSet(new RecordSet { BookId = "b1", PageNo = 2, File = mp3, Length = 4.5f });

        // Drops every live object, so the Init that follows can only learn the package and the
        // record from what was written to disk.
        EngineHost.Reset();
        CacheManager.Init();

        Assert.False(CacheManager.isNewBookPackage("b1", "3"));
        // Version "3" is the cached one, so only a different version counts as a new package.
        Assert.True(CacheManager.isNewBookPackage("b1", "4"));
        Assert.Equal("cover.jpg", CacheManager.GetBookPackageCacheSet("b1").Cover);
        RecordSet record = Assert.Single(CacheManager.GetRecordList());
        Assert.Equal(4.5f, record.Length);
        // The directory still holds just the one mp3, so saving the record twice wrote no second
        // copy.
        Assert.Equal(new List<string> { "2.mp3" }, FileManager.GetFileNamesFromDirectory(Path.GetDirectoryName(record.File)));
    }

    // Unzip of a book package: nested entries land under the target, a stale file of the same name is replaced,
    // progress reports the bytes unzipped so far once per file; an entry escaping the target is refused.
    [Fact]
    public void ExtractZipUnpacksAndRefusesEscapes() {
        // Entry sizes are 11 bytes for book.txt, 10 for pages/10.jpg and 2 for pages/2.jpg, 23
        // bytes in all.
        string zip = MakeZip("b1.zip", ("book.txt", "{\"pages\":2}"), ("pages/10.jpg", "0123456789"), ("pages/2.jpg", "01"));
        string target = Path.Combine(FileManager.PackagePath, "b1");
        FileManager.SaveFile(Path.Combine(target, "book.txt"), Encoding.UTF8.GetBytes("old version of the book"));
        List<long> progress = new List<long>();

        FileManager.ExtractZip(zip, target, false, progress.Add);

        Assert.Equal("{\"pages\":2}", File.ReadAllText(Path.Combine(target, "book.txt")));
        // The expected order puts 2 before 10, a numeric order rather than an ordinal one.
        Assert.Equal(new List<string> { "2.jpg", "10.jpg" }, FileManager.GetFileNamesFromDirectory(Path.Combine(target, "pages")));
        // One report per file and each is a running total, so the third and last report is 11 + 10
        // + 2 = 23.
        Assert.Equal(3, progress.Count);
        Assert.Equal(23L, progress[2]);
        // 23 bytes on disk means the stale book.txt is gone and only the unzipped files remain.
        Assert.Equal(23L, FileManager.GetFileSizeSumFromDirectory(target));

        // Against a target of PackagePath/b1, "../escaped.txt" resolves to
        // PackagePath/escaped.txt, which the next assert checks was never written.
        string evil = MakeZip("evil.zip", ("../escaped.txt", "x"));
        Assert.ThrowsAny<Exception>(() => FileManager.ExtractZip(evil, target, false, null));
        Assert.False(File.Exists(Path.Combine(FileManager.PackagePath, "escaped.txt")));
    }

    // The zip's MD5 is compared with the server's lowercase hex hash; the dubbing folder is zipped for upload.
    [Fact]
    public void Md5AndZipOfAFolder() {
        string file = Path.Combine(FileManager.TempPath, "b1.zip");
        FileManager.SaveFile(file, Encoding.ASCII.GetBytes("abc"));
        // This is the standard MD5 of "abc", written in lowercase hex as the server's hash is.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", FileManager.GetMD5HashFromFile(file));

        string folder = Path.Combine(FileManager.DubbingMp3Path, "take1");
        FileManager.SaveFile(Path.Combine(folder, "1.mp3"), new byte[] { 1 });
        FileManager.SaveFile(Path.Combine(folder, "2.mp3"), new byte[] { 2, 2 });
        string zipPath = Path.Combine(FileManager.DubbingAudioZIPPath, "b1.zip");
        // Clears any zip left by an earlier run, so only the archive made here is opened.
        FileManager.DelectDirectory(FileManager.DubbingAudioZIPPath);
        bool done = false;
        ZipHelper.ZipCreateMuilFiles(folder, zipPath, () => done = true);
        // The completion callback has run by the time ZipCreateMuilFiles returns.
        Assert.True(done);
        using (ZipArchive archive = ZipFile.OpenRead(zipPath)) {
            // Entries are named without the folder, and they are sorted here because their order
            // in the archive is not part of the rule.
            List<string> names = archive.Entries.Select(e => e.FullName).OrderBy(n => n).ToList();
            Assert.Equal(new List<string> { "1.mp3", "2.mp3" }, names);
        }
    }

    private static string MakeZip(string name, params (string entry, string text)[] files) {
        string path = Path.Combine(TestApp.Root, name);
        // ZipArchiveMode.Create fails on an existing file, so a zip left from an earlier call is
        // deleted first; File.Delete does nothing when the file is missing.
        File.Delete(path);
        using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Create)) {
            foreach (var (entry, text) in files) {
                // StreamWriter writes UTF-8 without a byte-order mark, so each entry's size equals
                // its ASCII text length.
                using (StreamWriter w = new StreamWriter(archive.CreateEntry(entry).Open())) w.Write(text);
            }
        }
        return path;
    }
}
