/*
 * A scene transition screen. Start loads GlobalVars.CurLoadScene asynchronously with activation
 * held back. Each frame, Update moves the shown percent one step toward the real load progress.
 * For any scene but the map, it activates the scene at 100. For the map scene it stops at 90 and
 * adds a MapManager instead. When LoadingModel flags a download, a second indicator maps the same
 * progress onto its last tenth. Awake separately asks the server whether debug mode is on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using Newtonsoft.Json.Linq;

public class Loading : MonoBehaviour
{
    public AsyncOperation async = null; // 异步对象
    public Slider progress = null; // 进度条
    public Text progressInfo;
    public GameObject DownLoading;
    public Image ProcessIcon;
    public Text DownloadingProcess;
    public Image BookIcon;
    public RectTransform BGProRect;

    /// <summary>
    /// Percent shown on screen. It rises by at most 1 per frame, so the bar climbs smoothly even
    /// when the real progress jumps.
    /// </summary>
    private uint _nowprocess = 0;

    private float InitPosY = -1300f;
    private float EndPosY = -300f;

    private bool IsLoadMap;

    private bool isUpdate = true;

    void Awake()
    {
        SingletonMonoBehaviour<NetManager>.Instance.getAppDebugToServer(GetCallBack);
    }

    void GetCallBack(string str)
    {
        JObject jObj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (jObj != null)
        {
            // Status 0 clears the debug flag; any other value sets it.
            if ((int)jObj["info"]["status"] == 0)
            {
                GlobalVars.IsAppDebug = false;
            }
            else
            {
                GlobalVars.IsAppDebug = true;
            }
            Debug.Log("Loading.cs-GetCallBack: " +
                "GlobalVars.IsAppDebug=" + GlobalVars.IsAppDebug
                );
        }
    }

    void Start()
    {
        isUpdate = true;
        progressInfo.text = "0";
        progress.value = 0;
        if (Singleton<LoadingModel>.Instance.IsDownLoading)
        {
            DownLoading.SetActive(true);
            // Starts the download indicator at 90%, or at 100% when the file already exists.
            ProcessIcon.fillAmount = 0.9f;

            if (Singleton<LoadingModel>.Instance.FileIsExit)
            {
                DownloadingProcess.text = "100%";
            }
            else
            {
                DownloadingProcess.text = "90%";
            }
        }
        else
        {
            DownLoading.SetActive(false);
        }

        if (GlobalVars.CurLoadScene == GlobalVars.MAP_SCENE)
        {
            IsLoadMap = true;
        }
        else
        {
            IsLoadMap = false;
        }
        StartCoroutine(LoadScene());
    }

    void OnDisable()
    {
        BGProRect.localPosition = new Vector3(BGProRect.localPosition.x, InitPosY, BGProRect.localPosition.z);
    }

    void Update()
    {
        if (async == null || !isUpdate)
            return;

        uint process = 0;
        // With allowSceneActivation false, AsyncOperation.progress stops at 0.9, so 0.9 or more
        // counts as 100. Below that, 0.45 gives 45.
        if (async.progress < 0.9f)
        {
            process = (uint)(async.progress * 100);
        }
        else
        {
            process = 100;
        }

        if (_nowprocess < process)
        {
            _nowprocess+=1;
        }

        progress.value = _nowprocess / 100f;

        UpdateDownLoading(progress.value);

        // The map scene is never activated here. Once the counter reaches 90, updating stops and a
        // MapManager is added, at most one.
        if (!IsLoadMap)
        {
            if (_nowprocess == 100)
            {
                isUpdate = false;
                async.allowSceneActivation = true;
            }
        }
        else if (_nowprocess == 90)
        {
            isUpdate = false;
            if (GetComponent<MapManager>() == null)
            {
                gameObject.AddComponent<MapManager>();
            }
        }
        // Moves the background up by 1000 units over the whole load, from -1300 at 0 to -300 at 1.
        // For example, 0.5 gives -800.
        BGProRect.localPosition = new Vector3(BGProRect.localPosition.x, InitPosY + progress.value * 1000, BGProRect.localPosition.z);

        progressInfo.text = "资源正在为您加载，请稍后..." + _nowprocess + "%";
    }

    /// <summary>
    /// Sets the bar and label straight to a percent, skipping the one-step-per-frame climb. While
    /// Update is still running, it rewrites both from _nowprocess on the next frame.
    /// </summary>
    public void ShowProgressInfo(uint percent)
    {
        progress.value = percent / 100f;
        UpdateDownLoading(progress.value);   
        progressInfo.text = "资源正在为您加载，请稍后..."+percent+"%";
    }

    IEnumerator LoadScene()
    {
        async = SceneManager.LoadSceneAsync(GlobalVars.CurLoadScene);
        // Held back so that Update alone decides when the scene switches.
        async.allowSceneActivation = false; //资源加载没有完成
        yield return async; 
    }

    void UpdateDownLoading(float value)
    {
        if (Singleton<LoadingModel>.Instance.IsDownLoading)
        {
            if (Singleton<LoadingModel>.Instance.FileIsExit)
            {
                ProcessIcon.fillAmount = 1;
                DownloadingProcess.text = "100%";
            }
            else
            {
                // Maps progress 0–1 onto 0.9–1.0 fill. For example, 0.5 gives 0.95, shown as
                // "95%".
                ProcessIcon.fillAmount = 0.9f + value/10f;
                DownloadingProcess.text = ((int)(ProcessIcon.fillAmount * 100)).ToString() + "%";
            }
            
        }   
    }
}
