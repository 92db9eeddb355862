/*
 * Keeps two JSON-backed lists under FileManager.JSONStorePath: cached picture-book packages keyed
 * by Id, and reading records keyed by BookId plus PageNo. Init must run before any other member,
 * because every method works through the two stores it creates; CoverScanController.Awake calls it
 * once. Each query loads the list from its store, and each change edits that loaded list and then
 * calls Save on the same store.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 绘本及绘本界面缓存信息
/// </summary>
public static class CacheManager
{
    /// <summary>
    /// 缓存所有有效绘本包
    /// </summary>
    private static JsonStore<List<PackageSet>> packageCacheStore;

    /// <summary>
    /// 阅读记录JSON文件对象
    /// </summary>
    private static JsonStore<List<RecordSet>> recordStore;

    /// <summary>
    /// 初始化绘本缓存数据
    /// </summary>
    public static void Init()
    {
        //初始化绘本包缓存数据
        string path = Path.Combine(FileManager.JSONStorePath, "json.txt");
        packageCacheStore = new JsonStore<List<PackageSet>>(path);

        //初始化阅读记录
        path = Path.Combine(FileManager.JSONStorePath, "recordStore.txt");
        recordStore = new JsonStore<List<RecordSet>>(path);
    }

    /// <summary>
    /// 缓存当前所需的绘本包
    /// </summary>
    /// <param name="bookID">ID.</param>
    /// <param name="bookName">Name.</param>
    /// <param name="zipVersion">ZipVersion.</param>
    /// <param name="packageSize">PackageSize.</param>
    public static void CacheBookPackage(string bookID, string bookName, string cover, string feature, string zipVersion, long packageSize)
    {
        // Upsert by Id: Name is set only when a new entry is created, while Version, FileSize,
        // Feature and Cover are overwritten on every call.
        List<PackageSet> packageList = packageCacheStore.Load();

        PackageSet packageSet = null;
        foreach (PackageSet item in packageList)
        {
            if (item.Id == bookID)
            {
                packageSet = item;
                break;
            }
        }
        if (packageSet == null)
        {
            packageSet = new PackageSet();
            packageSet.Id = bookID;
            packageSet.Name = bookName;
            packageList.Add(packageSet);
        }
        packageSet.Version = zipVersion;
        packageSet.FileSize = packageSize;
        packageSet.Feature = feature;
        packageSet.Cover = cover;
        packageCacheStore.Save();
    }

    /// <summary>
    /// 获取指定绘本包
    /// </summary>
    /// <returns>The book package cache set.</returns>
    /// <param name="packageName">PackageName.</param>
    public static PackageSet GetBookPackageCacheSet(string packageName)
    {
        // Linear scan comparing Id with packageName; the first match wins, and null means nothing
        // is cached under that id.
        List<PackageSet> packageList = packageCacheStore.Load();

        foreach (PackageSet item in packageList)
        {
            if (item.Id == packageName)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// 判断绘本是否需要下载更新
    /// </summary>
    /// <returns><c>true</c>, 绘本需要重新下载更新 , <c>false</c>绘本已是最新版.</returns>
    /// <param name="packageName">Package name.</param>
    /// <param name="version">Version.</param>
    public static bool isNewBookPackage(string packageName, string version)
    {
        // Example: a cached Version "3" with FileSize 1024, asked for "3", returns false; asking
        // for "4", or a FileSize of 0, returns true.
        PackageSet packageSet = GetBookPackageCacheSet(packageName);
        //缓存数据为空,版本号不匹配,文件大小为0(文件下载未完成)
        if (packageSet == null || packageSet.Version != version || packageSet.FileSize == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取绘本包列表
    /// </summary>
    /// <returns>The book package cache list.</returns>
    public static List<PackageSet> GetBookPackageCacheList()
    {
        return packageCacheStore.Load();
    }

    /// <summary>
    /// 保存阅读记录
    /// </summary>
    /// <param name="data">Data.</param>
    public static void SaveRecordSet(RecordSet data)
    {
        // Upsert keyed by BookId and PageNo: a match has its File, Length and CreateTime replaced,
        // otherwise data itself is appended. Either way the store is saved once.
        List<RecordSet> recordList = recordStore.Load();
        foreach (RecordSet item in recordList)
        {
            if (item.BookId == data.BookId && item.PageNo == data.PageNo)
            {
                item.File = data.File;
                item.Length = data.Length;
                item.CreateTime = data.CreateTime;
                recordStore.Save();
                return;
            }
        }
        recordList.Add(data);
        recordStore.Save();
    }

    /// <summary>
    /// 获取阅读记录列表
    /// </summary>
    /// <returns></returns>
    public static List<RecordSet> GetRecordList()
    {
        return recordStore.Load();
    }

    public static void DeleteRecordSet(RecordSet data)
    {
        List<RecordSet> recordList = recordStore.Load();
        foreach (RecordSet item in recordList)
        {
            if (item.BookId == data.BookId && item.PageNo == data.PageNo)
            {
                // Returning right after Remove keeps the foreach from advancing over a list that
                // was just changed, which would throw InvalidOperationException; only the first
                // match is removed, and no match means no save.
                recordList.Remove(item);
                recordStore.Save();
                return;
            }
        }
    }

    public static bool DeletePackageSet(string id)
    {
        List<PackageSet> packageList = packageCacheStore.Load();

        foreach (PackageSet item in packageList)
        {
            if (item.Id == id)
            {
                // Same remove-then-return pattern as DeleteRecordSet; true only when an entry with
                // this Id was removed and saved.
                packageList.Remove(item);
                packageCacheStore.Save();
                return true;
            }
        }
        return false;
    }
}
