/*
 * Holds the cover sprite, URL, md5 and texture size of the current download.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// loading对应结构体或结构体列表
/// </summary>
public class DownloadModel : Singleton<DownloadModel>
{
    public Sprite CurDownloadIcon;//当前下载Icon
    public string CurDownloadURL;//当前下载URL
    public string CurMd5;//当前文件的md5码

    public Vector2 TextureSize;
}
