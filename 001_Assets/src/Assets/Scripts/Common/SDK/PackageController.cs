/*
 * Prepares a picture-book package and opens the reader. On start it offers a list, buys and checks
 * a single book, or hands off to the AI download path. A new package is downloaded as a zip with
 * WebClient, checked by MD5 against the server hash, extracted, marker-converted and cached; a
 * cached package goes straight to the reader. The WebClient callbacks only write progress and
 * result fields, and Update reads them each frame to drive the progress view, show failure prompts
 * and leave the scene. Retries reuse the arguments saved by SelectBook.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using VoidAR_Unity;

/// <summary>
/// 绘本包控制器
/// </summary>
public class PackageController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awoken instance.
    /// </summary>
    public static PackageController Instance;

    private const int DownLoadBookPanelId = (int)ModuleID.BookZIPUI;
    private const int DownLoadViewPanelId = (int)ModuleID.DownLoadUI;

    /// <summary>
    /// 绘本包信息
    /// </summary>
    struct PackageObj
    {
        //包信息
        public string bookID;
        public string bookName;
        public string version;

        //进度数据
        public float downloadProgress;
        public float unzipProgress;
        public float convertProgress;

        /// <summary>
        /// 0：初始情况  1：下载  2：解压缩  3：图片转换
        /// </summary>
        public int step;

        //扩展
        public long zipFileSize;
    }

    /// <summary>
    /// Handoff from the download callback to Update: a non-empty packageBookID means installation
    /// ended, and a non-empty packageResult means it failed.
    /// </summary>
    private string packageResult = "", packageBookID = "";
    private BookListView bookListView;
    private BookClassifiyView bookClassifiyView;
    private DownLoadView downLoadView;
    private bool isAIDownLoad = false;

    /// <summary>
    /// Counts failure prompts shown since the last quit offer; see DownloadFailPrompt.
    /// </summary>
    private int PromptNum = 0;

    /// <summary>
    /// 弹窗下载失败原因
    /// </summary>
    string DownloadFailMessage = string.Empty;

    /// <summary>
    /// 重试下载数据
    /// </summary>
    string CurURL;
    string CurBookId;
    string CurZipVersion;
    string CurBookName;

    /// <summary>
    /// md5验证是否一致
    /// </summary>
    bool MD5IsSuccess = true;

    private PackageObj downloadPackage;
    private JObject bookObj;

    /// <summary>
    /// MD5比较返回数据
    /// </summary>
    public string CurMd5;

    /// <summary>
    /// StartLoop asks Update to start the prompt coroutine once. IsLoop keeps the chain going until
    /// OnDisable clears it. index lets only the first AudioEnd after a download start arm the loop.
    /// </summary>
    bool StartLoop = false;
    int index = 0;
    bool IsLoop = false;

    float time = 10;    //循环语音间隔时间

    #region 获取资源
    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        if (GlobalVars.IsShowBookList)
        {
            // Any count other than one, including zero, opens the package selection panel. Exactly
            // one book is bought and downloaded through DownLoadBook.
            if (GlobalVars.bookList.Count != 1)
            {
                Singleton<UserDataManageModel>.Instance.Book_UserData13();
                Singleton<PanelManager>.Instance.OpenPanel(DownLoadBookPanelId, false, false, false);

            }
            else
            {
                Singleton<UserDataManageModel>.Instance.Book_UserData14();
                DebugLogManager.DebugInfo("当前绘本只有一个ZIP包");
                bookObj = (JObject)GlobalVars.bookList[0];

                Singleton<BuyBookZIPModel>.Instance.BuyBookZIP(bookObj, DownLoadBook, false);
            }
        }
        else
        {
            SingletonMonoBehaviour<AIBookDataManager>.Instance.AIDownLoadZIP();
        }


        // Applies process-wide to ServicePointManager connections: a server certificate is
        // accepted only when SslPolicyErrors reports no error.
        ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => errors == SslPolicyErrors.None;

        if (GlobalVars.IsOpenMagic)
        {
            VoidARBehaviour arBehaviour = GameObject.Find("ARCamera").gameObject.AddComponent<VoidARBehaviour>();
            arBehaviour.EnableAR(false,0);
        }

        SingletonMonoBehaviour<MethodManager>.Instance.SetMagicState();
        SingletonMonoBehaviour<MagicStrickController>.Instance.SearchNodeEnable = false;

    }

    /// <summary>
    /// 检查网络状态后下载绘本
    /// </summary>
    private void DownLoadBook()
    {
        string bookId = bookObj.Value<string>("book_id");
        string zipVersion = bookObj.Value<string>("book_version");
        // The server check runs directly when NetworkCheckState is true or the package is already
        // cached. Otherwise the user is prompted first, and NetPromptDownload runs the same check
        // on confirmation.
        if (Singleton<BuyBookZIPModel>.Instance.NetworkCheckState() || !CacheManager.isNewBookPackage(bookId, zipVersion))
        {
            Singleton<BuyBookZIPModel>.Instance.SetCheckBookCallBack(DownLoad);
            SingletonMonoBehaviour<NetManager>.Instance.GetCheckDownLoadBookToServer(Singleton<BuyBookZIPModel>.Instance.CheckBookCall);
        }
        else
        {
            Singleton<BuyBookZIPModel>.Instance.OpenDownloadPrompt(NetPromptDownload);
        }
    }

    /// <summary>
    /// 网络提示确认后下载
    /// </summary>
    private void NetPromptDownload()
    {
        Singleton<BuyBookZIPModel>.Instance.SetCheckBookCallBack(DownLoad);
        SingletonMonoBehaviour<NetManager>.Instance.GetCheckDownLoadBookToServer(Singleton<BuyBookZIPModel>.Instance.CheckBookCall);
    }

    /// <summary>
    /// 下载绘本到本地
    /// </summary>
    private void DownLoad()
    {
        string zipURL = bookObj.Value<string>("book_zip");
        string bookId = bookObj.Value<string>("book_id");
        string zipVersion = bookObj.Value<string>("book_version");
        string bookName = bookObj.Value<string>("book_name");
        // The thumbnail URL and zip hash go into DownloadModel; client_DownloadFileCompleted later
        // compares the file's MD5 with that hash.
        Singleton<DownloadModel>.Instance.CurDownloadURL = bookObj.Value<string>("book_thumb");
        Singleton<DownloadModel>.Instance.CurMd5 = bookObj.Value<string>("book_zip_hash");
        Debug.Log("当前单本书下载地址==" + Singleton<DownloadModel>.Instance.CurDownloadURL);
        SingletonMonoBehaviour<NetManager>.Instance.getSaveAppDebugToServer("当前单本书下载地址==" + Singleton<DownloadModel>.Instance.CurDownloadURL, null);

        DownLoadView downLoadView = ResManager.GetInstance().GetCompentForID<DownLoadView>(DownLoadViewPanelId);
        downLoadView.LoadIcon(Singleton<DownloadModel>.Instance.CurDownloadURL);

        // A new package loads its remote icon, and a cached one loads the local icon.
        if (CacheManager.isNewBookPackage(bookId, zipVersion))
        {
            Debug.Log("新书===========" + Singleton<DownloadModel>.Instance.CurDownloadURL);
            SingletonMonoBehaviour<NetManager>.Instance.getSaveAppDebugToServer("新书===========" + Singleton<DownloadModel>.Instance.CurDownloadURL, null);
            downLoadView.LoadIcon(Singleton<DownloadModel>.Instance.CurDownloadURL);
        }
        else
        {
            Debug.Log("旧书===========" + bookId);
            SingletonMonoBehaviour<NetManager>.Instance.getSaveAppDebugToServer("旧书===========" + bookId, null);
            downLoadView.LoadLocalIcon();
        }

        SelectBook(zipURL, bookId, bookName, zipVersion, false);
    }

    /// <summary>
    /// 选择和下载绘本数据包
    /// </summary>
    /// <param name="zipURL"></param>
    /// <param name="bookId"></param>
    /// <param name="bookName"></param>
    public void SelectBook(string zipURL, string bookId, string bookName, string zipVersion, bool isAILoad = false)
    {
        Singleton<UserDataManageModel>.Instance.Book_UserData9(zipURL, bookName, zipVersion);
        //记录下载的相关参数
        CurURL = zipURL;
        CurBookId = bookId;
        CurBookName = bookName;
        CurZipVersion = zipVersion;

        isAIDownLoad = isAILoad;
        downLoadView = ResManager.GetInstance().GetCompentForID<DownLoadView>(DownLoadViewPanelId);
        DebugLogManager.DebugInfo(bookId + "@" + zipVersion);
        // isNewBookPackage decides between downloading and reusing. Before a download, unused
        // assets are unloaded and a GC is forced; a cached package goes straight to OnSuccess with
        // no progress steps.
        if (CacheManager.isNewBookPackage(bookId, zipVersion))
        {
            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.READTREE + "11", null);
            Resources.UnloadUnusedAssets();
            GC.Collect();

            DownloadPackage(zipURL, bookId, bookName, zipVersion);
        }
        else
        {
            DebugLogManager.DebugInfo("资源包已经下载缓存了");
            Singleton<LoadingModel>.Instance.FileIsExit = true;
            Singleton<UserDataManageModel>.Instance.Book_UserData3();
            OnSuccess(bookId);
        }

    }

    /// <summary>
    /// 下载资源包
    /// </summary>
    /// <param name="url"></param>
    /// <param name="bookID"></param>
    /// <param name="bookName"></param>
    /// <param name="zipVersion"></param>
    private void DownloadPackage(string url, string bookID, string bookName, string zipVersion)
    {
        // Resetting index lets the next AudioEnd arm the looping voice prompt again.
        index = 0;
        DebugLogManager.DebugInfo("DownloadPackage");
        //包信息设置
        downloadPackage.bookID = bookID;
        downloadPackage.bookName = bookName;
        downloadPackage.version = zipVersion;
        downloadPackage.zipFileSize = 0;

        //进度重设
        downloadPackage.downloadProgress = 0;
        downloadPackage.convertProgress = 0;
        downloadPackage.unzipProgress = 0;

        // Step 1 makes Update show download progress in the 0–70% band.
        downloadPackage.step = 1;

        // The zip is written to TempPath as bookID.zip, and the completion handler rebuilds the
        // same path from downloadPackage.bookID.
        string tempFilePath = Path.Combine(FileManager.TempPath, string.Format("{0}.zip", bookID));

        using (WebClient client = new WebClient())
        {
            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadFileCompleted += client_DownloadFileCompleted;
            // DownloadFileAsync returns at once; the rest of the work happens in the two event
            // handlers.
            client.DownloadFileAsync(new Uri(url), tempFilePath);
            DebugLogManager.DebugInfo("文件下载启动" + url);
            Singleton<LoadingModel>.Instance.FileIsExit = false;
            Singleton<UserDataManageModel>.Instance.Book_UserData4();
            SingletonMonoBehaviour<MethodManager>.Instance.AudioLanguage("Audio/NewFunction/downstartcn", "Audio/NewFunction/downstarten", AudioEnd);
        }
    }

    private void AudioEnd()
    {
        if (index == 0)
        {
            index++;
            IsLoop = true;
            StartLoop = true;
        }
    }

    private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        // The total size is captured from the first event and later divides extracted bytes for
        // the unzip ratio.
        if (downloadPackage.zipFileSize == 0)
            downloadPackage.zipFileSize = e.TotalBytesToReceive;
        // For example, 3,000,000 of 6,000,000 bytes gives 0.5.
        downloadPackage.downloadProgress = (float)e.BytesReceived / e.TotalBytesToReceive;
    }

    private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
        // Errors only store a message here; Update shows the prompt on its next frame.
        if (e.Error != null || e.Cancelled)
        {
            DebugLogManager.DebugInfo("download error = " + e.Error);
            DownloadFailMessage = e.Error.ToString();
            return;
        }
        string targetPath = Path.Combine(FileManager.PackagePath, downloadPackage.bookID);
        DebugLogManager.DebugInfo("解压路径为:" + targetPath);
        string fileDest = Path.Combine(FileManager.TempPath, string.Format("{0}.zip", downloadPackage.bookID));
        Debug.Log("本地MD5=" + FileManager.GetMD5HashFromFile(fileDest));
        Debug.Log("服务器MD5=" + Singleton<DownloadModel>.Instance.CurMd5);
        SingletonMonoBehaviour<NetManager>.Instance.getSaveAppDebugToServer("本地MD5=" + FileManager.GetMD5HashFromFile(fileDest), null);
        SingletonMonoBehaviour<NetManager>.Instance.getSaveAppDebugToServer("服务器MD5=" + Singleton<DownloadModel>.Instance.CurMd5, null);
        // The comparison is an exact, case-sensitive string match against the server hash. A
        // mismatch sets MD5IsSuccess false, and Update then prompts for a retry.
        if (FileManager.GetMD5HashFromFile(fileDest).Equals(Singleton<DownloadModel>.Instance.CurMd5))
        {
            MD5IsSuccess = true;
            downloadPackage.step = 2;
            long packageSize = 0;
            try
            {
                FileManager.ExtractZip(fileDest, targetPath, false, (fileSize) =>
                {
                    // Extracted bytes can exceed the zip size, so the ratio is capped at 1: 9 MB
                    // extracted from a 6 MB zip gives 1.5, shown as 1.
                    downloadPackage.unzipProgress = (float)fileSize / downloadPackage.zipFileSize;
                    if (downloadPackage.unzipProgress > 1) downloadPackage.unzipProgress = 1;
                    packageSize = fileSize;
                });
                // The zip is deleted only after extraction returns. Marker conversion then reads
                // the page image list of the newly extracted book.
                FileManager.DeleteFile(fileDest);
                downloadPackage.step = 3;
                BookObject book = new BookObject(downloadPackage.bookID);
                FileManager.ConvertMarkers(book.pageImagesList, targetPath, (markerIndex, markerSize) =>
                {
                    downloadPackage.convertProgress = (float)markerIndex / markerSize;
                });
                // packageSize holds the last byte count reported during extraction.
                CacheManager.CacheBookPackage(downloadPackage.bookID, downloadPackage.bookName, book.cover, book.feature, downloadPackage.version, packageSize);
                packageBookID = downloadPackage.bookID;
            }
            catch (Exception)
            {
                // Any exception in extraction, conversion or caching sets a failure text and the
                // book id, so Update takes the error branch.
                packageResult = "安装失败";
                packageBookID = downloadPackage.bookID;
            }
        }
        else
        {
            MD5IsSuccess = false;
        }

    }

    private void OnDisable()
    {
        // Clearing IsLoop stops the voice prompt chain after its current wait.
        IsLoop = false;
        Singleton<BuyBookZIPModel>.Instance.bookListView = null;
    }


    // Update is called once per frame
    void Update()
    {
        if (!string.IsNullOrEmpty(packageBookID))
        {
            // Success and failure both end here. Success shows the finished text and opens the
            // reader; failure shows the reason and a retry prompt.
            if (string.IsNullOrEmpty(packageResult))
            {
                downLoadView.ShowDescInfo("安装完成");
                Singleton<UserDataManageModel>.Instance.Book_UserData5();
                OnSuccess(packageBookID);
            }
            else
            {
                Singleton<UserDataManageModel>.Instance.Book_UserData6(packageResult);
                OnError("资源安装失败 原因：" + packageResult);
                SingletonMonoBehaviour<NetManager>.Instance.getSaveAppDebugToServer("资源安装失败 原因：" + packageResult, null);
                DownloadFailPrompt();
            }

            packageBookID = string.Empty;
            packageResult = string.Empty;
            downloadPackage.step = 0; //no step runs now: what was shown (100% or the failure) stays
        }

        if (!string.IsNullOrEmpty(DownloadFailMessage))
        {
            DownloadFailPrompt();
            DownloadFailMessage = string.Empty;
        }

        // Reset before prompting, so one failed check produces one prompt.
        if (!MD5IsSuccess)
        {
            MD5IsSuccess = true;
            DownloadFailPrompt();
        }

        // Nothing below runs until SelectBook has fetched the view.
        if (downLoadView == null) return;

        if (StartLoop)
        {
            StartLoop = false;
            StartCoroutine(LoopPromptMethod());
        }

        //根据当前进度更新提示
        if (downloadPackage.step == 1)
        {
            double stepPercent = Math.Ceiling(downloadPackage.downloadProgress * 100);
            OnDebug(Math.Ceiling(0.7f * stepPercent) + "%");
            downLoadView.ShowProgress(downloadPackage.downloadProgress * 0.7f);
            downLoadView.ShowDescInfo("正在为您下载绘本包");
        }
        else if (downloadPackage.step == 2)
        {
            double stepPercent = Math.Ceiling(downloadPackage.unzipProgress * 100);
            OnDebug(Math.Ceiling(0.1f * stepPercent) + 70 + "%");
            downLoadView.ShowProgress(downloadPackage.unzipProgress * 0.1f + 0.7f);
            downLoadView.ShowDescInfo("正在为您解压绘本包");
        }
        else if (downloadPackage.step == 3)
        {
            double stepPercent = Math.Ceiling(downloadPackage.convertProgress * 100);
            OnDebug(Math.Ceiling(0.1f * stepPercent) + 80 + "%");
            downLoadView.ShowProgress(downloadPackage.convertProgress * 0.1f + 0.8f);
            downLoadView.ShowDescInfo("正在为您安装绘本包");
        }
    }
    #endregion

    #region 逻辑
    private void OnSuccess(string bookID)
    {
        // Creates the book object for the id and stores it globally before switching scenes.
        GlobalVars.currReadBook = new BookObject(bookID);
        ToReader();
    }
    private void OnError(string errMsg)
    {
        OnDebug(errMsg);
    }

    private void OnDebug(string infoStr)
    {
        downLoadView.ShowProgressMsg(infoStr);
    }

    /// <summary>
    /// 跳转
    /// </summary>
    private void ToReader()
    {
        OnDebug("100%");
        downLoadView.ShowDescInfo("资源包准备完毕");
        Singleton<UserDataManageModel>.Instance.Book_UserData7();
        downLoadView.ShowProgress(1f);
        // Normal downloads open the text reading scene for TEXTREAD books and the BookReader scene
        // for all others. AI downloads return to the scanner scene.
        if(!isAIDownLoad)
        {
            if (GlobalVars.currReadBook.feature == GlobalVars.TEXTREAD)
            {
                SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.TextRead_SCENE, true, false);
            }
            else
            {
                SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager("BookReader", true, true);
                
            }
           
        }
        else
        {
            SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true, false);
         
        }      
    }
    #endregion

    #region 更多方法

    private void DownloadFailPrompt()
    {
        // Two retry prompts are shown; the third failure offers only quitting and resets the
        // count. Failures 1 and 2 set PromptNum to 1 and 2, and failure 3 sets it back to 0.
        if (PromptNum < 2)
        {
            PromptNum += 1;
            Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.OneBtnType, "下载失败", "下载异常，请重试", "确定", ConfirmCall);
        }
        else
        {
            PromptNum = 0;
            Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.OneBtnType, "下载失败", "多次下载异常，请重启APP再次尝试", "立即重启",ReStartCall);
        }

    }

    /// <summary>
    /// 确定回调
    /// </summary>
    private void ConfirmCall()
    {

        Singleton<UserDataManageModel>.Instance.Book_UserData30();
        // SelectBook re-checks the cache, so a package that did install is not downloaded again.
        SelectBook(CurURL, CurBookId, CurBookName, CurZipVersion, isAIDownLoad);
    }

    /// <summary>
    /// 重启应用
    /// </summary>
    private void ReStartCall()
    {
        // Application.Quit only closes the app; nothing here starts it again.
        Application.Quit();
    }

    private IEnumerator LoopPromptMethod()
    {
        // Random.Range with int bounds gives 1 to 7, and the clip path adds "cn" or "en" for the
        // language.
        int promptNumber = UnityEngine.Random.Range(1, 8);
        string audioName = "Audio/NewFunction/" + promptNumber;
        // The prompt plays only if IsLoop is still set after waiting time seconds, which is 10 by
        // default.
        yield return new WaitForSeconds(time);
        if (IsLoop)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.AudioLanguage(audioName+"cn", audioName + "en", AudioEndCall);
        }
    }

    private void AudioEndCall()
    {
        // Each finished prompt schedules the next, so prompts repeat every wait plus clip length.
        StartCoroutine(LoopPromptMethod());
    }
    #endregion
}
