/*
 * Drives the cover-scanning scene: a native plugin performs cloud image matching, and Update polls
 * its result every frame until a match arrives. A match (result code 0) stops matching, notifies
 * other components, saves a cover image for later offline matching, and starts GetBookInfo. That
 * sets isBusy, plays a success sound, and continues through ResultTask and the TaskModel callback
 * into BookInfo. BookInfo asks the server for the book, or checks the local cache when offline,
 * and ends by loading the package or reader scene. Failure paths show an error and restart
 * matching, and isBusy blocks polling and re-entry until the request resolves.
 */
using LitJson;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// 封面扫描控制器
/// </summary>
public class CoverScanController : MonoBehaviour
{

    /// <summary>
    /// Name of the native plugin library that both DllImport entry points below bind to.
    /// </summary>
    private const string dllName = "VoidAR-Plugin";

    //摄像头平面
    public GameObject CameraPlane;

    [DllImport(dllName, EntryPoint = "_startCloudMatching")]
    private static extern void _startCloudMatching();

    [DllImport(dllName, EntryPoint = "_stopCloudMatching")]
    private static extern void _stopCloudMatching();

    //上一次的云识别代码
    protected int lastCloudCode = -1;

    /// <summary>
    /// 扫描成功回调事件
    /// </summary>
    public event Action OnFind;

    /// <summary>
    ///扫描超时回调事件
    /// </summary>
    public event Action OnTimeout;

    /// <summary>
    ///具体资源信息获取成功回调 
    /// </summary>
    public event Action OnSuccess;

    /// <summary>
    ///出错回调
    /// </summary>
    public event Action<string> OnError;

 
    //是否在忙
    private bool isBusy;

    /// <summary>
    /// Toggled by PlaneScale; true while the camera plane is hidden and the main camera's quad has
    /// its mesh back.
    /// </summary>
    public bool isFullScreen;

    private int loadLocalIndex;
    /// <summary>
    /// Plane scale captured in Start before any change, so TransformARPlane always works from the
    /// original rather than compounding flips.
    /// </summary>
    private Vector3 oriPlaneScale;
    private MainView mainView;
    private VoidARBehaviour voidARBehaviour;
    /// <summary>
    /// Mesh taken from the main camera's first child in Start; PlaneScale puts it back in
    /// full-screen mode and removes it otherwise.
    /// </summary>
    private Mesh quadMesh;
    //读取主摄像头的镜像设置
    public bool isCameraMirror
    {
        get
        {
            // Looked up on every read, from the main camera's component rather than this object's.
            return Camera.main.GetComponent<VoidARBehaviour>().isMirror;
        }
    }

    #region 生命周期
    void Awake(){
        // FileManager.Init runs first because CacheManager.Init builds its store paths from
        // FileManager.JSONStorePath; the global flag keeps later instances from repeating both.
        if (!GlobalVars.FileInit) {
            FileManager.Init();
            CacheManager.Init();
            GlobalVars.FileInit = true;
        }
    }
    // Use this for initialization
    void Start()
    {
        //获取主摄像头的Quad平面网格和材质
        GameObject maniQuad = Camera.main.transform.GetChild(0).gameObject;
        quadMesh = maniQuad.GetComponent<MeshFilter>().mesh;
        // The plane gets the same material as the camera quad, so it renders whatever that
        // material shows.
        CameraPlane.GetComponent<Renderer>().material = maniQuad.GetComponent<Renderer>().material;
        SingletonMonoBehaviour<MagicStrickController>.Instance.SearchNodeEnable = false;
        oriPlaneScale = CameraPlane.transform.localScale;
        TransformARPlane();
        //判断当前是否在线
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            // Local cover markers are registered only when the device is offline at start.
            AddLocalMarkers();
        }
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.LoadMainUI, false, false, false);
        // mainView is used later in Update, which calls CancleDistinguishListen on it after a
        // match.
        mainView = ResManager.GetInstance().GetCompentForID<MainView>((int)ModuleID.LoadMainUI);
        SingletonMonoBehaviour<MethodManager>.Instance.ServerHeart(); //开启服务器心跳监听
        voidARBehaviour = transform.GetComponent<VoidARBehaviour>();
        StartMatch();
    }

    /// <summary>
    /// 转换摄像头
    /// </summary>
    public void SwapCamera(){
        // Toggles between index 0 and 1, and any other current value becomes 0: 1 gives 0, and 2
        // gives 0.
        int newcameraID;
        if (GlobalVars.CameraDevice_Idx == 0){
            newcameraID = 1;
        }
        else{
            newcameraID = 0;
        }
        GlobalVars.CameraDevice_Idx = newcameraID;
        GetComponent<VoidARBehaviour>().CameraIndex = GlobalVars.CameraDevice_Idx;
        DebugLogManager.DebugInfo("New Camera idx = " + GlobalVars.CameraDevice_Idx);
        // The camera is reopened only while tracking; otherwise the new index is just stored on
        // the behaviour. Mirroring is turned on for index 1.
        if (VoidAR.GetInstance().state == VoidAR.EState.E_Tracking)
        {
            VoidAR.GetInstance().StopCapture();
            VoidAR.GetInstance().CloseCamera();
            int cameraResultCode = 0;
            VoidAR.GetInstance().OpenCamera(GlobalVars.CameraDevice_Idx, ref cameraResultCode);
            VoidAR.GetInstance().StartCapture();
            VoidAR.GetInstance().SetCameraMirror(GlobalVars.CameraDevice_Idx == 1);
        }
        TransformARPlane();
    }

    private void TransformARPlane() {
        // Only on Android and iOS: index 0 keeps the original scale and rotates 90 degrees, while
        // any other index flips Y and rotates -90 degrees.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (GlobalVars.CameraDevice_Idx == 0) {
                CameraPlane.transform.localScale = new Vector3(oriPlaneScale.x, oriPlaneScale.y, oriPlaneScale.z);
                CameraPlane.transform.localEulerAngles = new Vector3(0, 0, 90f);
            }
            else
            {
                CameraPlane.transform.localScale = new Vector3(oriPlaneScale.x, -oriPlaneScale.y, oriPlaneScale.z);
                CameraPlane.transform.localEulerAngles = new Vector3(0, 0, -90f);
            }
        }
    }

    private void Update()
    {
        // No polling while a book request is in flight, so a second match cannot start a parallel
        // request.
        if (isBusy)
        {
            return;
        }
        // Defaults for the ref arguments; getCloudInfo fills them and returns the bytes that are
        // later loaded as raw RGB24 texture data.
        string markerKey = string.Empty;
        string codeName = string.Empty;
        string metaData = string.Empty;
        int resultCode = -1;
        int newWidth = 0;
        int newHeight = 0;
        //接收云识别回传数据
        byte[] rawData = VoidAR.GetInstance().getCloudInfo(ref codeName, ref markerKey, ref metaData, ref resultCode, ref newWidth, ref newHeight);
        //重复发送会引起反复请求问题
        if (lastCloudCode != resultCode)
        {
            // Acting only when the code changes keeps the same result from being handled on every
            // frame; ResetScan sets it back to -1 so that a later code 0 counts again.
            lastCloudCode = resultCode;
            Debug.Log("CloudDebug 云识别代码==" + resultCode);

            // Only result code 0 is acted on; the metadata string is passed on as the book id for
            // the rest of the flow.
            if (resultCode == 0)
            {
                Singleton<UserDataManageModel>.Instance.Book_UserData1(metaData);
                SingletonMonoBehaviour<MethodManager>.Instance.CloseAI();
                mainView.CancleDistinguishListen();
                Debug.Log("CloudDebug cloud match metadata = " + metaData + " bytes = " + rawData.Length);
                // Matching is stopped here; StartMatch on the error paths or ResetScan restarts
                // it.
                StopMatch();
                SingletonMonoBehaviour<Dayanlu>.Instance.Play(GlobalVars.DAYANLU_SUCCESS);
                if (OnFind != null)
                {
                    Debug.Log("OnFind");
                    OnFind();
                }
                //检测metadata存不存在可读取文件
                string coverImagePath = Path.Combine(FileManager.CoverPath, string.Format("{0}.jpg", metaData));
                // The last '_'-separated segment of the metadata decides whether the cover is
                // saved: "abc_0" gives false, "abc_1" or "abc" gives true, and any other integer
                // leaves it true. int.Parse throws if that segment is not an integer.
                bool hasCompress = true; //是否压缩过，进行书籍校验
                if (metaData.Contains("_")) {
                    string[] metaArr = metaData.Split('_');
                    int isCompress = int.Parse(metaArr[metaArr.Length - 1]); //为1表示压缩，为0表示没有压缩
                    if (isCompress == 0) {
                        hasCompress = false;
                    } else if (isCompress == 1) {
                        hasCompress = true;
                    }
                }
                // The cover is written only if it is absent and hasCompress holds: rawData is
                // loaded as an RGB24 texture of newWidth by newHeight and saved as a JPG at
                // quality 80, named after the metadata, which AddLocalMarkers later registers as
                // an offline marker key.
                if (!FileManager.FileExists(coverImagePath) && hasCompress) {
                    Texture2D coverTexture = new Texture2D(newWidth, newHeight, TextureFormat.RGB24, false);
                    coverTexture.LoadRawTextureData(rawData);
                    coverTexture.Apply();

                    FileManager.SaveFile(coverImagePath, coverTexture.EncodeToJPG(80));
                    DebugLogManager.DebugInfo("save cover image path = " + coverImagePath);
                }

                // true makes BookInfo send the "voidar" recognition value.
                GetBookInfo(metaData, true);
            }
        }
    }

    /// <summary>
    /// 暂停识别
    /// </summary>
    public void StopMatch()
    {
        _stopCloudMatching();
    }

    /// <summary>
    /// 开启识别
    /// </summary>
    public void StartMatch()
    {
        DebugLogManager.DebugInfo("开启云识别");
        _startCloudMatching();
    }

    /// <summary>
    /// 开启扫描脚本
    /// </summary>
    public void OpenVoidARBehaviour(){
        DebugLogManager.DebugInfo("开启云识别脚本");
        voidARBehaviour.enabled = true;
    }

    /// <summary>
    /// 关闭扫描脚本
    /// </summary>
    public void CloseVoidARBehaviour(){
        DebugLogManager.DebugInfo("关闭云识别脚本");
        voidARBehaviour.enabled = false;
    }

    /// <summary>
    /// Returns without effect while busy. The book id goes into both GlobalVars.BookId and
    /// GroupBookId, and the flow continues only when the success sound's callback runs ResultTask.
    /// </summary>
    public void GetBookInfo(string bookId, bool isShowBookList = true)
    {
        if (isBusy)
        {
            return;
        }
        isBusy = true;
        GlobalVars.IsShowBookList = isShowBookList;
        GlobalVars.BookId = bookId;
        GlobalVars.GroupBookId = bookId;
        //播放识别成功音效
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack("Audio/NewFunction/success", ResultTask);
    }

    private void ResultTask() {
        Debug.Log("TaskModel.Instance.IsNewTask = " + Singleton<TaskModel>.Instance.IsNewTask());
        // BookInfo is registered as the callback before GetTaskResult is called, with 2 for a new
        // task and 1 otherwise.
        Singleton<TaskModel>.Instance.CallBack = BookInfo;
        if (Singleton<TaskModel>.Instance.IsNewTask()) {
            //第一次任务
            Singleton<TaskModel>.Instance.GetTaskResult(2);
        } else {
            //非第一次任务
            Singleton<TaskModel>.Instance.GetTaskResult(1);
        }
    }

    private void BookInfo() {
        var isNetwork = SingletonMonoBehaviour<MethodManager>.Instance.GetNetworkState();
        if (isNetwork) {
            // recognition is "voidar" when IsShowBookList is true and "voice" otherwise; the
            // camera index is also sent.
            string network_model = "voidar";
            if (GlobalVars.IsShowBookList == true) {
                network_model = "voidar";
            } else {
                network_model = "voice";
            }
            DebugLogManager.DebugInfo("下载绘本接口===" + GlobalVars.GETBOOK_URL);
            //发送参数
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("book_id", GlobalVars.BookId);
            nvc.Add("recognition", network_model);
            //用于双摄像头标志
            nvc.Add("camera", GlobalVars.CameraDevice_Idx.ToString());
            nvc.Add("app_assetbundle", "android");
            // The response handler clears isBusy first, so both the error branch and the parse
            // path re-enable polling; on a transport error, matching is restarted directly.
            SingletonMonoBehaviour<WWWManager>.Instance.Post(GlobalVars.GETBOOK_URL, nvc, (wwwResponse) => {
                //去掉处理时需播放的进度圆圈
                isBusy = false;

                if (!string.IsNullOrEmpty(wwwResponse.ErrorText)) {
                    Debug.Log("下载绘本 Error: " + wwwResponse.ErrorText);
                    SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("绘本下载出错，请重试");
                    StartMatch();
                    return;
                }
                string responseText = wwwResponse.getData<string>();
                DebugLogManager.DebugInfo("绘本Result =" + responseText);

                OnBookInfoResponse(responseText, GlobalVars.BookId);
            }, true);
        } else {
            // Offline: without a cached package folder the scan resets. With one, only a package
            // whose cached Feature equals AUDIOREAD opens the BookReader scene, and isBusy stays
            // set on that path.
            var bookPath = Path.Combine(FileManager.PackagePath, string.Format("{0}", GlobalVars.BookId));
            DebugLogManager.DebugInfo(bookPath);
            if (!FileManager.DirectoryExists(bookPath)) {
                //无本地缓存且无网络时
                SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("您已处于断网状态，没有缓存过这本书！");
                ResetScan();
            } else {
                //无网络且有本地缓存,判断是否音频式阅读
                var packageSet = CacheManager.GetBookPackageCacheSet(GlobalVars.BookId);
                if (packageSet != null && packageSet.Feature == GlobalVars.AUDIOREAD) {
                    SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager("BookReader", true);
                } else {
                    SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("您已处于断网状态，这本书不能离线阅读！");
                    ResetScan();
                }
            }
        }
    }

    private void OnBookInfoResponse(string jsonStr, string bookId){
        // Non-JSON replies and an empty or missing info array both show an error and restart
        // matching; only the empty case raises OnError and shows the server's resultmsg.
        JObject obj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(jsonStr);
        if (obj == null) {
            //返回的信息不是json类型
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo("没有查询到这本书阅读资源，换本书试试吧！"); 
            StartMatch();
            return;
        }
        JArray bookList = obj["info"] as JArray;
        if (bookList == null || bookList.Count == 0)
        {
            if (OnError != null)
            {
                OnError("no data");
            }
            SingletonMonoBehaviour<MethodManager>.Instance.OpenErrorInfo(obj["resultmsg"].Value<string>());
            StartMatch();
            return;
        } else {
            // layer defaults to 1 when absent; the list is kept in GlobalVars.bookList before
            // PackageDeal runs.
            if (obj["layer"] != null) {
                GlobalVars.BookLayer = obj["layer"].Value<int>();
            }else{
                GlobalVars.BookLayer = 1;
            }
            GlobalVars.bookList = bookList;
            StartCoroutine(PackageDeal());
        }
    }

    /// <summary>
    /// 处理资源并切换到绘本包场景
    /// </summary>
    /// <returns>The deal.</returns>
    IEnumerator PackageDeal()
    {
        // Returns the Dayanlu animation to its default clip, raises OnSuccess, then loads the
        // package scene; the zero-second wait only yields a frame.
        SingletonMonoBehaviour<Dayanlu>.Instance.Play(GlobalVars.DAYANLU_DEFAULT);

        if (OnSuccess != null)
        {
            OnSuccess();
        }
        //准备切换到Package,开启加载进度界面
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.PACKAGE_SCENE, false);
        //等待调用一次Update再处理其他动作-帧的调度
        yield return new WaitForSeconds(0);
    }

    /// <summary>
    /// 添加本地扫描对象
    /// </summary>
    private void AddLocalMarkers()
    {
        // Each cover file becomes a marker keyed by its name without extension, so "abc_1.jpg"
        // gives "abc_1", the metadata it was saved under. FinishAddImageTarget is called once
        // after all markers are added, even when the folder is empty.
        List<string> filenames = FileManager.GetFileNamesFromDirectory(FileManager.CoverPath);
        foreach (string name in filenames)
        {
            string markerKey = Path.GetFileNameWithoutExtension(name);
            string filePath = Path.Combine(FileManager.CoverPath, name);
            BookMarker bookMarker = new BookMarker(markerKey, OnLocalFind);
            bookMarker.storageType = VoidAR.StorageType.Absolute;
            bookMarker.SetPath(filePath);
            VoidAR.GetInstance().addTargetNew(bookMarker);
        }

        VoidAR.GetInstance().FinishAddImageTarget();
    }

    /// <summary>
    /// 本地扫描回调
    /// </summary>
    /// <param name="marker"></param>
    /// <param name="isFind"></param>
    public void OnLocalFind(BookMarker marker, bool isFind)
    {
        // Only a positive find starts a request; the marker key is used as the book id, and
        // GetBookInfo ignores it while busy.
        if (isFind)
        {
            DebugLogManager.DebugInfo("LocalFind = " + marker.markerKey);
            StopMatch();
            SingletonMonoBehaviour<Dayanlu>.Instance.Play(GlobalVars.DAYANLU_SUCCESS);
            GlobalVars.BookId = marker.markerKey;
            GetBookInfo(marker.markerKey);
        }
    }

    /// <summary>
    /// 隐藏/显示相机平面
    /// </summary>
    public void PlaneScale() {
        // Full screen hides the main UI's first child and the camera plane, and gives the main
        // camera's quad its mesh back; leaving full screen reverses all three.
        isFullScreen = !isFullScreen;
        GameObject main = ResManager.GetInstance().GetGameObject((int)ModuleID.LoadMainUI);
        if (isFullScreen) {
            main.transform.GetChild(0).gameObject.SetActive(false);
            CameraPlane.GetComponent<MeshRenderer>().enabled = false;
            Camera.main.transform.GetChild(0).GetComponent<MeshFilter>().mesh = quadMesh;
        } else {
            main.transform.GetChild(0).gameObject.SetActive(true);
            CameraPlane.GetComponent<MeshRenderer>().enabled = true;
            Camera.main.transform.GetChild(0).GetComponent<MeshFilter>().mesh = null;
        }
    }

    public void GetBookAudioCallBack(string text){
        DebugLogManager.DebugInfo("绘本封面音频：" + text);
        // An "error" reply re-requests the audio info with this same method as the callback. A
        // reply whose info is "@" goes straight to BookInfo, and any other info text is spoken
        // after current audio stops, with SpeakCallBack continuing to BookInfo. A reply that is
        // not JSON is dropped.
        if (text != "error") {
            JObject obj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(text);
            if (obj != null) {
                if (obj["info"].Value<string>() != "@")
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
                    RecognizeVoice.Instance.SpeakBook(obj["info"].Value<string>());
                } else {
                    BookInfo();
                }
            }
        } else {
            SingletonMonoBehaviour<NetManager>.Instance.GetBookAudioInfo((result) => GetBookAudioCallBack(result));
        }

    }

    private void WaitBookAudioEnd(){
        StartCoroutine(WaitEnd());
    }

    IEnumerator WaitEnd(){
        // Waits for the length of the current audio, then continues to BookInfo.
        yield return new WaitForSeconds(SingletonMonoBehaviour<AudioManager>.Instance.AudioLengh());
        BookInfo();
    }

    //安卓返回的方法
    public void SpeakCallBack(){
        DebugLogManager.DebugInfo("接收安卓speakBook回调");
        BookInfo();
    }

    /// <summary>
    /// 重置扫描状态
    /// </summary>
    private void ResetScan() {
        DebugLogManager.DebugInfo("ResetScan >>>");
        // Clearing isBusy and lastCloudCode lets Update accept a new match, including a repeat of
        // result code 0.
        isBusy = false;
        lastCloudCode = -1;
        StartMatch();
    }
    #endregion
}
