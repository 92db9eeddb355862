/*
 * Downloads, caches and plays reading-tree narration, either one intro file or a sequence of files
 * listed in CurInfo. Each file is stored under FileManager.ReadAchievementPath, and the download
 * is skipped when the file already exists there. AuditionMethod picks the route. Downloads report
 * progress through a waiting panel, then pass the saved path to the audio or video player. The
 * player's end callbacks step MultipleIndex through PlayURLList and finally invoke EndCallBack.
 * CurInfo must hold the file list before the multi-file overload runs; ReadPlanAllComplete
 * separately fetches a recommended plan and opens the cover UI with it.
 */
using AssemblyCSharp;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ReadTreeModel : Singleton<ReadTreeModel>
{
    /// <summary>
    /// Stored by AuditionMethod; invoked after the last video ends, or after audio ends only while
    /// IsInMap is true.
    /// </summary>
    private Action EndCallBack;
    /// <summary>
    /// Makes the waiting panel open only on the first progress callback of a download; the
    /// AuditionMethod overloads and DownLoadMultipleFile reset it.
    /// </summary>
    private bool IsInitPrompt;
    public Dictionary<int, JArray> ReadTreeDataDic = new Dictionary<int, JArray>();
    public List<JObject> GiftBoxList = new List<JObject>();
    public JArray CurInfo;
    private string fileformat;
    private FileType curfileType;
    /// <summary>
    /// Entries carry the GlobalVars.LOCAL_FILE_STARTWITH prefix, which PlayMultipleVideo strips
    /// again before playing.
    /// </summary>
    private List<string> PlayURLList = new List<string>();//文件路径
    /// <summary>
    /// Position in PlayURLList of the item now playing; the end callbacks advance it.
    /// </summary>
    public int MultipleIndex = 0;   //多少个文件索引
    public bool IsInMap = false;

    public ReadTreeMapItem MapItemView;
    /// <summary>
    /// While true, the audio end callbacks do nothing; both AuditionMethod overloads reset it to
    /// false.
    /// </summary>
    public bool IsPlayEnd = false;
    /// <summary>
    /// Set to 1 for a single audio file and to PlayURLList.Count for a sequence; reset to 0 after
    /// the last video of a sequence.
    /// </summary>
    public int PlayAudioNum = 0;
    public float ProcessStartTime;
    public ReadTreeModel() : base()
    {
        
    }

    /// <summary>
    /// The first data stored for an index wins; later calls with the same index are ignored.
    /// </summary>
    public void SetReadTreeData(int index,JArray info)
    {
        if (!ReadTreeDataDic.ContainsKey(index))
        {
            ReadTreeDataDic.Add(index, info);
        }
    }

    /// <summary>
    /// Returns null when nothing was stored for the index.
    /// </summary>
    public JArray GetReadTreeData(int index)
    {
        if (ReadTreeDataDic.ContainsKey(index))
        {
            return ReadTreeDataDic[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The response callback fires repeatedly: progress updates until done, then the file is saved
    /// and played, or an error dialog replaces the waiting panel.
    /// </summary>
    private void DownLoadFile(string url,string fileName)
    {
        SingletonMonoBehaviour<WWWManager>.Instance.DownloadFile (url, 
			delegate(WWWResponse response) {

                if (response.isDone)
                {
                    Debug.Log("下载完成");
                    Singleton<PanelManager>.Instance.DeletePanel((int)ModuleID.WaitLoadingUI);
                    byte[] bytes = response.getData<byte[]>();
                    string suffix = string.Empty;
                    if (curfileType == FileType.MP3)
                    {
                        suffix = "mp3";
                    }
                    else if (curfileType == FileType.MP4)
                    {
                        suffix = "mp4";
                    }
                    // For example, fileName "PlanIntro_7" with MP3 gives
                    // ReadAchievementPath/PlanIntro_7.mp3, the same path AuditionMethod checks for
                    // existence.
                    string filePath = Path.Combine(FileManager.ReadAchievementPath, string.Format("{0}." + suffix, fileName));
                    Debug.Log(filePath);
                    FileManager.SaveFile(filePath, bytes);
                    if (curfileType == FileType.MP3)
                    {
                        PlayAudio(filePath);
                    }
                    else if (curfileType == FileType.MP4)
                    {
                        PlayVideo(filePath);
                    }
                }
                else if (!string.IsNullOrEmpty(response.ErrorText))
                {
                    Debug.Log("下载错误  =" + response.ErrorText);
                    Singleton<PanelManager>.Instance.DeletePanel((int)ModuleID.WaitLoadingUI);
                    SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("资源下载出错，请重试");
                }
                else
                {
                    if (!IsInitPrompt)
                    {
                        SingletonMonoBehaviour<MethodManager>.Instance.OpenWaitLoadingUI("正在下载资源，请稍后..",true);
                        IsInitPrompt = true;
                    }
                    Debug.Log("下载中  =" + Mathf.Ceil(response.progress*100f)+"%");
                    SingletonMonoBehaviour<MethodManager>.Instance.SetProcess("正在下载资源，请稍后..." + Mathf.Ceil(response.progress * 100f)+"%", true, response.progress);
                }
                
            });
    }


    /// <summary>
    /// index is the CurInfo position being fetched; after saving, either all files are ready and
    /// playback starts, or MultipleAssetsDeal continues from the next position.
    /// </summary>
    private void DownLoadMultipleFile(string url, string fileName,int index)
    {
        IsInitPrompt = false;
        Debug.Log("当前下载路径=="+url+"===curfileType=="+curfileType);
        SingletonMonoBehaviour<WWWManager>.Instance.DownloadFile(url,
           delegate (WWWResponse response) {

               if (response.isDone)
               {
                      
                   // Incrementing first makes index the count of entries handled so far; with
                   // CurInfo.Count 3, finishing position 2 gives 3 and starts playback.
                   index++;
                   byte[] bytes = response.getData<byte[]>();
                   string suffix = string.Empty;
                   if (curfileType == FileType.MP3)
                   {
                       suffix = "mp3";
                   }
                   else if (curfileType == FileType.MP4)
                   {
                       suffix = "mp4";
                   }
                   // Unlike DownLoadFile, no suffix is appended; the name from CurInfo is used as
                   // is.
                   string filePath = Path.Combine(FileManager.ReadAchievementPath, string.Format("{0}", fileName));
                   Debug.Log(filePath);
                   // A name resolving outside the folder stops the chain here, and the file is
                   // neither saved nor played.
                   if (!IsInsideFolder(FileManager.ReadAchievementPath, filePath))
                   {
                       Debug.Log("文件名无效  =" + fileName);
                       return;
                   }
                   FileManager.SaveFile(filePath, bytes);
                   // Cached entries before this one were already added by MultipleAssetsDeal, so
                   // the list keeps CurInfo order.
                   PlayURLList.Add(GlobalVars.LOCAL_FILE_STARTWITH+filePath);
                   
                   if (index>=CurInfo.Count)
                   {
                       Debug.Log("下载完成");
                       Singleton<PanelManager>.Instance.DeletePanel((int)ModuleID.WaitLoadingUI);
                       if (curfileType == FileType.MP3)
                       {
                           PlayMultipleAudio();
                       }
                       else if (curfileType == FileType.MP4)
                       {
                           PlayMultipleVideo();
                       }
                   }
                   else
                   {
                       MultipleAssetsDeal(index);
                   }
               }
               else if (!string.IsNullOrEmpty(response.ErrorText))
               {
                   Debug.Log("下载错误  =" + response.ErrorText);
                   Singleton<PanelManager>.Instance.DeletePanel((int)ModuleID.WaitLoadingUI);
                   SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("资源下载出错，请重试");
               }
               else
               {
                   if (!IsInitPrompt)
                   {
                       SingletonMonoBehaviour<MethodManager>.Instance.OpenWaitLoadingUI("正在下载资源，请稍后..",true);
                       IsInitPrompt = true;
                   }
                   Debug.Log("下载中  =" + Mathf.Ceil(response.progress*100)+"%");
                   // Overall progress counts finished files plus the current fraction; with 3
                   // files, index 1 and progress 0.5 it shows (0.5+1)*100/3 = 50%.
                   SingletonMonoBehaviour<MethodManager>.Instance.SetProcess("正在下载资源，请稍后..." + Mathf.Ceil((response.progress + index) * 100f / CurInfo.Count) + "%", true, (response.progress + index) / CurInfo.Count);
               }

           });
    }



    /// <summary>
    /// Plays from position 0, with VideoEnd as the completion callback.
    /// </summary>
    private void PlayVideo(string url)
    {
        Singleton<PanelManager>.Instance.OpenPanel(PanelType.PlayVideo, true);
        PlayVideoView script = ResManager.GetInstance().GetCompentForID<PlayVideoView>(PanelType.PlayVideo);
        script.PlayVideo(url, 0, VideoEnd, true);
    }
    

    private void VideoEnd()
    {
        Debug.Log("视频播放完毕=VideoEnd");
        // Exits the AR helper's video player before closing the panel and reporting completion.
        VoidAR.GetInstance().helper.VideoPlayerExit();
        Singleton<PanelManager>.Instance.ClosePanel(PanelType.PlayVideo);
        if (EndCallBack!=null)
        {
            EndCallBack();
        }
    }

    private void PlayAudio(string url)
    {
        MapItemView.ShowPlaying();
        SingletonMonoBehaviour<AudioManager>.Instance.ServerAudio(url, AudioEnd,true);
        // ProcessStartTime records when playback began, in real time since startup.
        ProcessStartTime = Time.realtimeSinceStartup;
        PlayAudioNum = 1;
    }

    private void AudioEnd()
    {
        // EndCallBack fires only when IsInMap is set; otherwise the playing indicator is only
        // hidden.
        if (!IsPlayEnd)
        {
            MapItemView.HidePlaying();
            Debug.Log("音频播放结束");
            if (IsInMap)
            {
                if (EndCallBack != null)
                {
                    EndCallBack();
                }
            }
        }
    }

    private void PlayMultipleVideo()
    {
        Debug.Log("播放视频====");
        Singleton<PanelManager>.Instance.OpenPanel(PanelType.PlayVideo, true);
        PlayVideoView script = ResManager.GetInstance().GetCompentForID<PlayVideoView>(PanelType.PlayVideo);
        if (MultipleIndex<PlayURLList.Count)
        {
            //PlayVideo 自己加 file://
            script.PlayVideo(PlayURLList[MultipleIndex].Substring(GlobalVars.LOCAL_FILE_STARTWITH.Length), 0, MultipleVideoEnd,true);
        }
    }


    //媒体结束
    private void MultipleVideoEnd()
    {
        Debug.Log("视频播放完毕=VideoEnd");
        // Advance to the next video; each call to PlayMultipleVideo opens the panel again and
        // plays the next entry.
        MultipleIndex++;
        if (MultipleIndex<PlayURLList.Count)
        {
            PlayMultipleVideo();
        }
        else
        {
            PlayAudioNum = 0;
            Singleton<PanelManager>.Instance.ClosePanel(PanelType.PlayVideo);
            if (EndCallBack != null)
            {
                EndCallBack();
            }
        }
    }

    private void PlayMultipleAudio()
    {
        Debug.Log("播放音频====");
        if (MultipleIndex < PlayURLList.Count)
        {
            MapItemView.ShowPlaying();
            SingletonMonoBehaviour<AudioManager>.Instance.ServerAudio(PlayURLList[MultipleIndex], MultipleAudioEnd, true);
            ProcessStartTime = Time.realtimeSinceStartup;
            // PlayAudioNum holds the total number of queued files, not the current position.
            PlayAudioNum = PlayURLList.Count;
        }
    }

    //媒体结束
    private void MultipleAudioEnd()
    {
        // The audio chain advances only while IsInMap is true; outside the map it stops after the
        // current file.
        if (!IsPlayEnd)
        {
            Debug.Log("音频播放结束");
            if (IsInMap)
            {
                MultipleIndex++;
                if (MultipleIndex < PlayURLList.Count)
                {
                    PlayMultipleAudio();
                }
                else
                {
                    MapItemView.HidePlaying();
                    if (EndCallBack != null)
                    {
                        EndCallBack();
                    }
                }
            }
        }
    }

    #region 方法

    /// <summary>
    /// Single-file playback caches as PlanIntro_{id}.{suffix}; for example id "42" with MP4 uses
    /// ReadAchievementPath/PlanIntro_42.mp4, downloading it from url when absent.
    /// </summary>
    public void AuditionMethod(FileType fileType,string id,string url,Action  endCallBack=null)
    {
        this.EndCallBack = endCallBack;
        string suffix = string.Empty;
        curfileType = fileType;
        IsInitPrompt = false;
        IsPlayEnd = false;
        if (fileType == FileType.MP3)
        {
            suffix = "mp3";
        }
        else if (fileType == FileType.MP4)
        {
            suffix = "mp4";
        }
        Debug.Log(FileManager.ReadAchievementPath);
        string filePath = FileManager.ReadAchievementPath + "/PlanIntro_" + id + "." + suffix;
        Debug.Log("当前试听的文件路径 filePath=" + filePath);
        if (!FileManager.FileExists(filePath))
        {
            Debug.Log("不存在 url=" + url);
            DownLoadFile(url, "PlanIntro_" + id);
        }
        else
        {
            Debug.Log("存在");
            if (fileType == FileType.MP3)
            {
                PlayAudio(filePath);
            }
            else if (fileType == FileType.MP4)
            {
                PlayVideo(filePath);
            }
        }
    }
    #endregion


    //多文件播放
    public void AuditionMethod(FileType fileType, Action endCallBack = null)
    {
        // Multi-file playback reads file_name and file_url from each CurInfo entry, so CurInfo
        // must be set first.
        FileManager.Init();
        this.EndCallBack = endCallBack;
        fileformat = string.Empty;
        curfileType = fileType;
        IsInitPrompt = false;

        PlayURLList.Clear();//清除列表

        // Restart the sequence from its first item.
        MultipleIndex = 0;

        IsPlayEnd = false;
        if (fileType == FileType.MP3)
        {
            fileformat = "mp3";
        }
        else if (fileType == FileType.MP4)
        {
            fileformat = "mp4";
        }
        Debug.Log(FileManager.ReadAchievementPath);
        MultipleAssetsDeal();
    }


    /// <summary>
    /// From index, a missing file is downloaded; otherwise the method scans forward, adding cached
    /// files to PlayURLList, and recurses at the first missing one. For example, with entries 0 and
    /// 1 cached and 2 missing, it adds 0 and 1, downloads 2, and the download callback starts
    /// playback.
    /// </summary>
    private void MultipleAssetsDeal(int index = 0)
    {
        if (index< CurInfo.Count)
        {
            JObject currentData = CurInfo[index].Value<JObject>();
            string filename= currentData["file_name"].Value<string>();
            string url = currentData["file_url"].Value<string>();
            string filePath = FileManager.ReadAchievementPath + "/" + filename;
            Debug.Log("当前试听的文件路径 filePath=" + filePath);
            if (!IsInsideFolder(FileManager.ReadAchievementPath, filePath))
            {
                Debug.Log("文件名无效  =" + filename);
                return;
            }
            if (!FileManager.FileExists(filePath))
            {
                Debug.Log("不存在");
                DownLoadMultipleFile(url, filename, index);
            }
            else
            {
                // Within this scan, invalid names are skipped, whereas an invalid name at the
                // starting index stops processing.
                for (int i = index; i < CurInfo.Count; i++)
                {
                    string currentfilename = CurInfo[i].Value<JObject>()["file_name"].Value<string>();
                    if (!IsInsideFolder(FileManager.ReadAchievementPath, FileManager.ReadAchievementPath + "/" + currentfilename))
                    {
                        Debug.Log("文件名无效  =" + currentfilename);
                        continue;
                    }
                    if (!FileManager.FileExists(FileManager.ReadAchievementPath + "/" + currentfilename))
                    {
                        MultipleAssetsDeal(i);
                        return;
                    }
                    string currentFilePath = GlobalVars.LOCAL_FILE_STARTWITH + FileManager.ReadAchievementPath + "/" + currentfilename;
                    PlayURLList.Add(currentFilePath);
                }

                Debug.Log("存在");
                if (curfileType == FileType.MP3)
                {
                    PlayMultipleAudio();
                }
                else if (curfileType == FileType.MP4)
                {
                    PlayMultipleVideo();
                }
            }
        }
    }

    /// <summary>
    /// The folder is normalised to a full path ending in exactly one separator, so "/data/a" does
    /// not match "/data/ab/x". The comparison is ordinal, and an empty folder means the current
    /// directory.
    /// </summary>
    private static bool IsInsideFolder(string folder, string filePath)
    {
        string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(filePath).StartsWith(root, StringComparison.Ordinal);
    }

    #region 读完全书

    //读完全书
    public void ReadPlanAllComplete()
    {
        // The plan id comes from the current plan book held by BuyBookZIPModel.
        SingletonMonoBehaviour<NetManager>.Instance.GetRecommedPlanOnMapToServer(Singleton<BuyBookZIPModel>.Instance.CurPlanBookInfo["plan_info"]["plan_id"].Value<string>(), RecommedPlanOnMapCall);
    }

    /// <summary>
    /// Copies the plan fields into CoverModel. A "video" intro type opens the cover with
    /// CloseCallType.HomePage and both flags true; other types use CloseCallType.None with the
    /// first flag false.
    /// </summary>
    private void RecommedPlanOnMapCall(string str)
    {
        Debug.Log("数据=="+str);
        JObject jb = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (jb!=null)
        {
            Singleton<CoverModel>.Instance.PlanId = jb["info"]["plan_id"].Value<string>();
            Singleton<CoverModel>.Instance.IconURL = jb["info"]["plan_cover"].Value<string>();
            Singleton<CoverModel>.Instance.VideoURL = jb["info"]["plan_intro"].Value<string>();
            Singleton<CoverModel>.Instance.PlanName = jb["info"]["plan_name"].Value<string>();
            Singleton<CoverModel>.Instance.BookName = jb["info"]["book_name"].Value<string>();
            Singleton<CoverModel>.Instance.MoreURL = jb["info"]["book_url"].Value<string>();

            if (jb["info"]["book_intro_type"].Value<string>()== "video")
            {
                Singleton<CoverModel>.Instance.OpenCoverUI(CoverType.READALL, Singleton<CoverModel>.Instance.IconURL,CloseCallType.HomePage,true,true);
            }
            else
            {
                Singleton<CoverModel>.Instance.OpenCoverUI(CoverType.READALL, Singleton<CoverModel>.Instance.IconURL,CloseCallType.None, false, true); 
            }
        }
    }


    #endregion
}
