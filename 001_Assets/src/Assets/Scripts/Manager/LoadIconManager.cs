using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads cover images for an Image: a server cover is downloaded once and kept in the icon cache, later loads of
/// the same URL read the cached file; a file:// URL and a book's scanned cover are read from disk. The loaded WWW
/// goes to the callback, which makes the sprite. A load whose Image was destroyed or asked for another cover
/// meanwhile (a recycled list item) is dropped.
/// </summary>
public class LoadIconManager : SingletonMonoBehaviour<LoadIconManager> {

    // the URL each Image asked for last
    private Dictionary<Image, string> wanted = new Dictionary<Image, string>();

    // the cache file of a cover URL (under temporaryCachePath/Icon): the URL's MD5, with the URL's extension
    private static string GetCachePath(string url) {
        string name;
        using (MD5 md5 = MD5.Create()) {
            name = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "").ToLower();
        }
        string ext = Path.GetExtension(new Uri(url).AbsolutePath);
        return Path.Combine(Application.temporaryCachePath, "Icon", name + ext);
    }

    /// <summary>
    /// Loads the cover at url (http(s) or file://) for icon; onLoaded gets the finished WWW.
    /// </summary>
    public void GetServerCover(string url, Image icon, Image frame, Action<WWW> onLoaded) {
        if (string.IsNullOrEmpty(url)) {
            DebugLogManager.DebugInfo("GetServerCover: no url");
            return;
        }
        if (url.StartsWith(GlobalVars.LOCAL_FILE_STARTWITH)) {
            Load(url, null, icon, onLoaded);
            return;
        }
        string cache = GetCachePath(url);
        if (File.Exists(cache)) {
            Load(GlobalVars.LOCAL_FILE_STARTWITH + cache, null, icon, onLoaded);
        } else {
            Load(url, cache, icon, onLoaded);
        }
    }

    /// <summary>
    /// Loads the cover kept for book bookId (the cover saved when it was scanned) for icon.
    /// </summary>
    public void GetLoacalCover(string bookId, Image icon, Image frame, Action<WWW> onLoaded) {
        string path = Path.Combine(FileManager.CoverPath, bookId + ".jpg");
        if (!File.Exists(path)) {
            DebugLogManager.DebugInfo("GetLoacalCover: no cover at " + path);
            return;
        }
        Load(GlobalVars.LOCAL_FILE_STARTWITH + path, null, icon, onLoaded);
    }

    private void Load(string url, string saveTo, Image icon, Action<WWW> onLoaded) {
        if (icon != null) {
            wanted[icon] = url;
        }
        StartCoroutine(LoadCover(url, saveTo, icon, onLoaded));
    }

    private IEnumerator LoadCover(string url, string saveTo, Image icon, Action<WWW> onLoaded) {
        WWW www = new WWW(url);
        yield return www;
        bool current = true;
        if (!ReferenceEquals(icon, null)) {
            string last;
            bool latest = wanted.TryGetValue(icon, out last) && last == url;
            if (latest) {
                wanted.Remove(icon);
            }
            current = latest && icon != null;
        }
        if (!string.IsNullOrEmpty(www.error)) {
            DebugLogManager.DebugInfo("cover url=" + url + " error=" + www.error);
        } else {
            if (saveTo != null) {
                FileManager.SaveFile(saveTo, www.bytes);
            }
            if (current && onLoaded != null) {
                onLoaded(www);
            }
        }
        www.Dispose();
    }
}
