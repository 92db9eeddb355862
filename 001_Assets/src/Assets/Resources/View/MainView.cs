/*
 * Runs the app's main screen. Awake looks up child UI elements by path, wires the button handlers,
 * registers a web-view message handler and sends task-result requests based on TaskModel state.
 * Each OnEnable refreshes the camera, user info, language flag and which buttons show, then opens
 * the stored notice with InitReadPlanPrompt as its callback. That starts a chain of server
 * requests (register prompt, task info, user help, activity, today's plan), where each panel's
 * close callback, or an empty response, moves on to the next step. The IsCancleListen flag gates
 * the repeating guide audio, and CloseCloudAI and OpenCloudAI stop and restart the cover scanner
 * around full panels.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine.UI;
using DG.Tweening;

public class MainView : MonoBehaviour {

    private GameObject CameraBG;
    private Image CameraBGImg;
    private Button SwitchCameraBtn;
    private Button FamilyBtn;
    private Sprite BoyIcon;
    private Sprite GrilIcon;
    private Image UserIcon;
    private CircleImage CUserIcon;
    private Button ScaleBtn;
    /// <summary>
    /// Image on the small-screen button, shown only while the camera plane is full screen; see
    /// ScaleCallBack.
    /// </summary>
    private Image SmalleBtn;
    private Button VideoBtn;
    private Button BookBtn;
    private Button ReadTreeBtn;//成长树
    private Button AIChatBtn;
    /// <summary>
    /// Found on the ARCamera object in Awake; every camera, scaling and matching action in this
    /// view goes through it.
    /// </summary>
    private CoverScanController coverScanController;
    private Camera UICamera;
    private GameObject GuideCanvas;
    /// <summary>
    /// Guide object under GuideCanvas; it is hidden when the guide audio ends or the user opens
    /// another feature.
    /// </summary>
    public GameObject GuideObj;

    private GameObject UserInfo;
    private GameObject VipIcon;
    private Text UserLevel;
    private Slider UserReadProcess;
    private Text Process;
    private GameObject GoldObj;
    private Button GoldBtn;
    private Text Gold;
    private GameObject RedPoint;
    private GameObject Camera3D;

    /// <summary>
    /// Reset to false on each OnEnable and set to true by CancleDistinguishListen;
    /// WaitDistinguishListen and PlayGuideAudio check it to stop the repeating guide prompt.
    /// </summary>
    private bool IsCancleListen;
    private Button ContactInfo;
    private Button NewTask;
    private Button EveryTask;

    public GameObject CNAndENObj;
    private GameObject ENBtn;
    private GameObject CNBtn;
    private Button LanguageBtn;

    private Image BGEffect;
    private GameObject EveryTaskObj;
    private Image EveryTaskNew;
    private Button EveryTaskNewBtn;
    private Text EveryTaskNewDesc;
    private Image EveryTaskEnd;
    private Text EveryTaskEndDesc;
    private Button EveryTaskEndBtn;

    /// <summary>
    /// The EveryTaskNew banner's width, read once in Awake and used as the local X both task
    /// banners slide back to after being shown.
    /// </summary>
    private float InitTaskPosX;

    void Awake()
    {
        // Transform.Find returns null for a missing child, so the chained GetComponent or
        // gameObject throws if any path below no longer matches the hierarchy.
        CameraBG = transform.Find("CameraBG").gameObject;
        CameraBGImg = CameraBG.GetComponent<Image>();
        BGEffect = CameraBG.transform.FindChild("BG").GetComponent<Image>();
        SwitchCameraBtn = CameraBG.transform.Find("SwitchCameraBtn").GetComponent<Button>();
        // GameObject.Find only finds active objects, so ARCamera, UICamera and GuildCanvas must be
        // active when this Awake runs.
        coverScanController = GameObject.Find("ARCamera").GetComponent<CoverScanController>();

        FamilyBtn = transform.Find("FamilyBtn").GetComponent<Button>();
        UserIcon = FamilyBtn.transform.Find("UserIcon").GetComponent<Image>();
        CUserIcon = FamilyBtn.transform.Find("CUserIcon").GetComponent<CircleImage>();
        RedPoint = FamilyBtn.transform.Find("RedPoint").gameObject;
        VipIcon = FamilyBtn.transform.Find("VipIcon").gameObject;

        ScaleBtn = CameraBG.transform.Find("ScaleBtn").GetComponent<Button>();
        SmalleBtn = CameraBG.transform.Find("SmallBtn").GetComponent<Image>();

        VideoBtn = transform.Find("VideoBtn").GetComponent<Button>();
        UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
        GuideCanvas = GameObject.Find("GuildCanvas").gameObject;
        GuideObj = GuideCanvas.transform.Find("yindao704OBJ").gameObject;

        UserInfo = transform.Find("UserLevelInfo").gameObject;
        UserLevel = UserInfo.transform.Find("levelIcon/Text").GetComponent<Text>();
        UserReadProcess = UserInfo.transform.Find("Slider").GetComponent<Slider>();
        Process = UserReadProcess.transform.Find("num").GetComponent<Text>();

        GoldObj = transform.Find("Diamonds").gameObject;
        GoldBtn = GoldObj.GetComponent<Button>();
        Gold = transform.Find("Diamonds/Num").GetComponent<Text>();

        BookBtn = transform.Find("BookBtn").GetComponent<Button>();
        ReadTreeBtn = transform.Find("ReadTreeBtn").GetComponent<Button>();
        AIChatBtn = transform.Find("AIChatBtn").GetComponent<Button>();

        Camera3D = GameObject.FindGameObjectWithTag("3D");

        ContactInfo = transform.FindChild("ContactInfo").GetComponent<Button>();

        NewTask = transform.FindChild("NewTask").GetComponent<Button>();
        EveryTask = transform.FindChild("EveryTask").GetComponent<Button>();

        EveryTaskObj = transform.FindChild("EveryTaskObj").gameObject;
        EveryTaskNew = EveryTaskObj.transform.FindChild("EveryTaskNew").GetComponent<Image>();
        EveryTaskNewBtn = EveryTaskNew.GetComponent<Button>();
        EveryTaskNewDesc = EveryTaskNew.transform.FindChild("Info").GetComponent<Text>();
        EveryTaskEnd = EveryTaskObj.transform.FindChild("EveryTaskEnd").GetComponent<Image>();
        EveryTaskEndBtn = EveryTaskEnd.GetComponent<Button>();
        EveryTaskEndDesc = EveryTaskEnd.transform.FindChild("Info").GetComponent<Text>();
        // For example, a width of 400 makes 400 the rest position that WaitTaskTime tweens back
        // to.
        InitTaskPosX = EveryTaskNew.rectTransform.sizeDelta.x;

        CNAndENObj = transform.FindChild("CNAndEn").gameObject;
        ENBtn = CNAndENObj.transform.FindChild("BG/EN").gameObject;
        CNBtn = CNAndENObj.transform.FindChild("BG/CN").gameObject;
        LanguageBtn = CNAndENObj.transform.FindChild("BG").GetComponent<Button>();

        // Both language flags start hidden; OnEnable and OnClickCNEN then show exactly one of them
        // according to GlobalVars.IsCN.
        ENBtn.SetActive(false);
        CNBtn.SetActive(false);

        LanguageBtn.onClick.AddListener(OnClickCNEN);

        SwitchCameraBtn.onClick.AddListener(OnClickSwitchCameraBtn);
        FamilyBtn.onClick.AddListener(OnClickFamilyBtn);
        ScaleBtn.onClick.AddListener(OnClickScale);
        VideoBtn.onClick.AddListener(OnClickVideo);
        BookBtn.onClick.AddListener(OnClickBookBtn);
        ReadTreeBtn.onClick.AddListener(OnClickReadTree);
        AIChatBtn.onClick.AddListener(OnClickAIChat);
        GoldBtn.onClick.AddListener(OnClickGoldBtn);

        ContactInfo.onClick.AddListener(OnClickContact);

        NewTask.onClick.AddListener(OnClickNewTask);
        EveryTask.onClick.AddListener(OnClickEveryTask);

        // Both banners inside EveryTaskObj route to the same handler as the EveryTask button, so
        // clicking any of them opens the task start.
        EveryTaskNewBtn.onClick.AddListener(OnClickEveryTask);
        EveryTaskEndBtn.onClick.AddListener(OnClickEveryTask);

        // These five controls also have their handler registered through
        // MethodManager.UIClickCall, in addition to their onClick listener.
        SingletonMonoBehaviour<MethodManager>.Instance.UIClickCall(SwitchCameraBtn.gameObject, () =>
        {
            OnClickSwitchCameraBtn();
        });

        SingletonMonoBehaviour<MethodManager>.Instance.UIClickCall(FamilyBtn.gameObject, () =>
        {
            OnClickFamilyBtn();
        });

        SingletonMonoBehaviour<MethodManager>.Instance.UIClickCall(ScaleBtn.gameObject, () =>
        {
            OnClickScale();
        });

        SingletonMonoBehaviour<MethodManager>.Instance.UIClickCall(VideoBtn.gameObject, () =>
        {
            OnClickVideo();
        });

        SingletonMonoBehaviour<MethodManager>.Instance.UIClickCall(BookBtn.gameObject, () =>
        {
            OnClickBookBtn();
        });

        // Resources.Load returns null if the sprite path is missing, and UpdateHead would then
        // assign a null sprite.
        BoyIcon = (Sprite)Resources.Load("UIImage/HeadIcon/mainboy", typeof(Sprite));
        GrilIcon = (Sprite)Resources.Load("UIImage/HeadIcon/maingril", typeof(Sprite));

        SingletonMonoBehaviour<MethodManager>.Instance.IosHide(VideoBtn.gameObject);

        // Requests the task data and registers this view on TaskModel before the task checks below
        // read IsNewTask and SuccessPageList.
        Singleton<TaskModel>.Instance.GetTask();
        Singleton<TaskModel>.Instance.mMainView = this;

        // Plain assignment replaces any handler set earlier. Only the paths exit, deleteBookById
        // and openSystemBrowser are handled; other paths are only logged.
        WebPageController.Instance.OnMessageReceived = (UniWebViewMessage message) =>
        {
            Debug.Log("Main mWebView OnMessageReceived = " + message.RawMessage);
            Debug.Log("Path = " + message.Path);
            if (message.Path.Equals("exit"))
            {
                WebPageController.Instance.CloseWebView(true);
                H5CallBack();
            }
            else if (message.Path.Equals("deleteBookById"))
            {
                string bookId = message.Args["data"];
                Debug.Log("deleteBookById === " + bookId);
                SingletonMonoBehaviour<MethodManager>.Instance.DeleteLocalBook(bookId);
            }
            else if (message.Path.Equals("openSystemBrowser"))
            {
                string[] msg = message.RawMessage.Split(':');
                Debug.Log("openSystemBrowser === " + msg[2]);
                Application.OpenURL("https://" + msg[2]);
            }
        };

        Singleton<UserDataManageModel>.Instance.Main_UserData16();
        // For a new-task user, one or more success pages sends result 4. Otherwise one page sends
        // 3, and three or more send both 3 and 5; for example, a count of 3 sends 3 and then 5.
        if (Singleton<TaskModel>.Instance.IsNewTask())
        {
            if(Singleton<TaskModel>.Instance.SuccessPageList.Count >= 1)
            {
                //发送注册奖励任务完成任务请求
                Singleton<TaskModel>.Instance.GetTaskResult(4);
            }
        }
        else
        {
            if (Singleton<TaskModel>.Instance.SuccessPageList.Count >= 1)
            {
                //发送扫码奖励
                Singleton<TaskModel>.Instance.GetTaskResult(3);
            }

            if (Singleton<TaskModel>.Instance.SuccessPageList.Count >= 3)
            {
                //发送注册奖励任务完成任务请求
                Singleton<TaskModel>.Instance.GetTaskResult(5);
            }
        }

        // Starts the endless background pulse; see TweenShow and TweenHide.
        TweenShow();
    }
    /// <summary>
    /// Fades the effect to full alpha over 1 second, and TweenHide fades it to 0.5. Each calls the
    /// other on completion, so the alpha cycles between 0.5 and 1 every 2 seconds for as long as
    /// the tween runs.
    /// </summary>
    private void TweenShow()
    {
        BGEffect.DOFade(1f, 1f).OnComplete(TweenHide);
    }

    private void TweenHide()
    {
        BGEffect.DOFade(0.5f, 1f).OnComplete(TweenShow);
    }

    /// <summary>
    /// Runs at most once per session, since ReadPlanPromptInit is set when the request is sent
    /// rather than when it answers. It is skipped entirely while H5 content is hidden.
    /// </summary>
    private void InitReadPlanPrompt()
    {
        Debug.Log(GlobalVars.IsHideH5 + "===========" + GlobalVars.ReadPlanPromptInit);
        if (!GlobalVars.IsHideH5 && !GlobalVars.ReadPlanPromptInit)
        {
            Debug.Log("请求弹窗面板===========");
            SingletonMonoBehaviour<NetManager>.Instance.getRegisterPromptToServer(RegisterPrompt);
            GlobalVars.ReadPlanPromptInit = true;
        }
    }

    /// <summary>
    /// A null parse result skips the prompt panel and goes straight to OpenUserHelp. Otherwise the
    /// panel shows the server's msg text, and InitTask is handed over as its continuation.
    /// </summary>
    private void RegisterPrompt(string str)
    {
        Debug.Log("注册合作码数据=" + str);
        JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str, null);

        if (json != null)
        {
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.RegisterPromptUI, true, false, false);
            RegisterPromptView RPV = ResManager.GetInstance().GetCompentForID<RegisterPromptView>((int)ModuleID.RegisterPromptUI);
            RPV.SetInfo(json["msg"].Value<string>(), InitTask);
        }
        else
        {
            OpenUserHelp();
        }
    }

    /// <summary>
    /// 获取任务冒险信息
    /// </summary>
    private void InitTask()
    {
        // The callback is assigned before InitTaskInfoData is called, so the chain continues to
        // OpenUserHelp from TaskModel.
        Singleton<TaskModel>.Instance.InitTaskCallBack = OpenUserHelp;
        Singleton<TaskModel>.Instance.InitTaskInfoData();
    }

    /// <summary>
    /// 用户帮助
    /// </summary>
    private void OpenUserHelp()
    {
        SingletonMonoBehaviour<NetManager>.Instance.getUserHelpToServer(UserHelpCall);
    }
    /// <summary>
    /// When data is returned, the guide prompts and current audio are stopped before the task start
    /// opens with the info array, and OpenActive is passed as its continuation. With no data the
    /// chain jumps straight to OpenActive.
    /// </summary>
    private void UserHelpCall(string str)
    {
        Debug.Log("用户帮助数据=" + str);
        JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str, null);

        if (json != null)
        {
            CancleDistinguishListen();
            SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
            Debug.Log("新注册用户");

            Singleton<TaskModel>.Instance.OpenTaskStart(json["info"].Value<JArray>(), OpenActive);
        }
        else
        {
            OpenActive();
        }
    }

    /// <summary>
    /// 打开活动弹窗
    /// </summary>
    private void OpenActive()
    {
        SingletonMonoBehaviour<NetManager>.Instance.getActivityToServer(ActivityCall);
    }
    /// <summary>
    /// Reads the image URL, skip URL and button text from info.img for the activity panel, with
    /// OpenReadPlan as its continuation. A null parse result skips straight to OpenReadPlan.
    /// </summary>
    private void ActivityCall(string str)
    {
        Debug.Log("活动数据=" + str);
        JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str, null);

        if (json != null)
        {
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.ActivityUI, true, false, false);
            ActivityView AV = ResManager.GetInstance().GetCompentForID<ActivityView>((int)ModuleID.ActivityUI);
            AV.SetInfo(json["info"]["img"]["img_url"].Value<string>(),
                json["info"]["img"]["skip_url"].Value<string>(),
                json["info"]["img"]["btn"].Value<string>(),
                OpenReadPlan);
        }
        else
        {
            OpenReadPlan();
        }
    }

    /// <summary>
    /// 打开阅读计划弹窗
    /// </summary>
    private void OpenReadPlan()
    {
        SingletonMonoBehaviour<NetManager>.Instance.getTodayTaskOnIndexToServer(ReadPlanPromptCall);
    }
    /// <summary>
    /// Parses with JsonConvert directly rather than ToJObject, and a non-zero errorcode ends the
    /// chain with nothing opened. A maintaincode of "0" shows no notice, and "1" or "2" open it;
    /// any other value is read but not shown.
    /// </summary>
    private void ReadPlanPromptCall(string str)
    {
        Debug.Log("阅读计划提示数据=" + str);
        JObject json = JsonConvert.DeserializeObject<JObject>(str);

        if (json["errorcode"].Value<int>() == 0)
        {
            string maintaincode = json["maintaincode"].Value<string>();
            if (maintaincode != "0")
            {
                string maintainContent = json["maintain_notice"].Value<string>();
                string maintainTeam = json["maintain_publisher"].Value<string>();
                string maintainPublishTime = json["maintain_publish_time"].Value<string>();

                if (maintaincode == "1" || maintaincode == "2")
                {
                    Singleton<NoticeModel>.Instance.OpenNotice(maintaincode, maintainContent, maintainTeam, maintainPublishTime, false, null);
                }
            }

            // Scanning is stopped before the today panel opens, and TodayRecommendEnd restarts it
            // when that panel finishes.
            CloseCloudAI();
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.TodayCompleteStateUI, true, false, false);
            TodayCompleteView TCV = ResManager.GetInstance().GetCompentForID<TodayCompleteView>((int)ModuleID.TodayCompleteStateUI);

            // The plan cover, plan name and book name are stored on CoverModel before SetInfo, so
            // the panel can read them from there.
            Singleton<CoverModel>.Instance.IconURL = json["info"]["plan_cover"].Value<string>();
            Singleton<CoverModel>.Instance.PlanName = json["info"]["plan_name"].Value<string>();
            Singleton<CoverModel>.Instance.BookName = json["info"]["book_name"].Value<string>();

            TCV.SetInfo(true, false, false, TodayRecommendEnd);
        }
    }
    private void TodayRecommendEnd()
    {
        OpenCloudAI();
    }

    /// <summary>
    /// Stores the plan id, intro video and cover on CoverModel. is_joined 0 plays READTREE clip
    /// "10" and any other value plays clip "9"; both branches then open the same READALL cover UI.
    /// </summary>
    private void RecommendPlanCall(string str)
    {
        Debug.Log("阅读计划提示2数据=" + str);
        JObject json = JsonConvert.DeserializeObject<JObject>(str);

        if (json["errorcode"].Value<int>() == 0)
        {
            Singleton<CoverModel>.Instance.PlanId = json["info"]["plan_id"].Value<string>();
            Singleton<CoverModel>.Instance.VideoURL = json["info"]["plan_intro_video"].Value<string>();
            Singleton<CoverModel>.Instance.IconURL = json["info"]["plan_cover"].Value<string>();

            if (json["info"]["is_joined"].Value<int>() == 0)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.READTREE + "10", null);
                Singleton<CoverModel>.Instance.OpenCoverUI(CoverType.READALL, json["info"]["plan_cover"].Value<string>(), CloseCallType.None, true, false);
            }
            else
            {
                SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.READTREE + "9", null);
                Singleton<CoverModel>.Instance.OpenCoverUI(CoverType.READALL, json["info"]["plan_cover"].Value<string>(), CloseCallType.None, true, false);
            }
        }
        
    }


    /// <summary>
    /// Runs on every activation, so visibility, user info and the prompt chain are re-evaluated
    /// each time the main view returns. Resetting IsCancleListen lets the guide prompts start
    /// again.
    /// </summary>
    void OnEnable()
    {
        IsCancleListen = false;
        SmalleBtn.enabled = false;
        Singleton<PanelManager>.Instance.PanelLayer = 1;
        InitCameraState();
        UpdateUserInfo();
        // GuideAudioEnd runs when this entry clip finishes and may start the repeating guide
        // prompts.
        SingletonMonoBehaviour<MethodManager>.Instance.AudioLanguage("Audio/NewFunction/entermaincn",
            "Audio/NewFunction/entermainen", GuideAudioEnd);
        UpdatePointState();

        if (!GlobalVars.IsCN)
        {
            ENBtn.SetActive(true);
            CNBtn.SetActive(false);
        }
        else
        {
            ENBtn.SetActive(false);
            CNBtn.SetActive(true);
        }

        // Hiding H5 content removes every button that leads to web or account features, along with
        // the user level block and the gold display.
        if (GlobalVars.IsHideH5)
        {
            FamilyBtn.gameObject.SetActive(false);
            GoldObj.SetActive(false);
            VideoBtn.gameObject.SetActive(false);
            BookBtn.gameObject.SetActive(false);
            ReadTreeBtn.gameObject.SetActive(false);
            AIChatBtn.gameObject.SetActive(false);
            ContactInfo.gameObject.SetActive(false);

            UserInfo.gameObject.SetActive(false);
            GoldObj.SetActive(false);
        }
        else
        {
            FamilyBtn.gameObject.SetActive(true);
            GoldObj.SetActive(true);
            VideoBtn.gameObject.SetActive(true);
            BookBtn.gameObject.SetActive(true);
            ReadTreeBtn.gameObject.SetActive(true);
            AIChatBtn.gameObject.SetActive(true);
            ContactInfo.gameObject.SetActive(true);


            UserInfo.gameObject.SetActive(true);
            GoldObj.SetActive(true);
        }

        // Re-shows the stored notice, passing InitReadPlanPrompt as the callback that starts the
        // prompt chain.
        Singleton<NoticeModel>.Instance.OpenNotice(Singleton<NoticeModel>.Instance.Code, Singleton<NoticeModel>.Instance.Content,
            Singleton<NoticeModel>.Instance.Team, Singleton<NoticeModel>.Instance.Time, true, InitReadPlanPrompt);

        ShowTaskState();
    }

    /// <summary>
    /// Shows nothing when H5 content is hidden or TodayIsTask is not 1. Otherwise task type "new"
    /// shows only NewTask, and any other type shows EveryTask and slides in the new-task banner.
    /// </summary>
    public void ShowTaskState()
    {
        //新的任务冒险入口，如果当天有任务就显示
        if (GlobalVars.IsHideH5)
        {
            HideTaskState();
        }
        else
        {
            if (Singleton<TaskModel>.Instance.TodayIsTask == 1)
            {
                //新用户
                if (Singleton<TaskModel>.Instance.CurTaskType == "new")
                {
                    NewTask.gameObject.SetActive(true);
                    EveryTask.gameObject.SetActive(false);
                }
                else //每日
                {
                    NewTask.gameObject.SetActive(false);
                    EveryTask.gameObject.SetActive(true);

                    // For example, CurTaskID 12 with description "Read" gives the banner text
                    // "NO.12 Read".
                    ShowEveryTask(true, "NO." + Singleton<TaskModel>.Instance.CurTaskID + " " + Singleton<TaskModel>.Instance.CurTaskDesc);
                }
            }
            else
            {
                HideTaskState();
            }
        }
    }

    public void HideTaskState()
    {
        NewTask.gameObject.SetActive(false);
        EveryTask.gameObject.SetActive(false);
    }

    /// <summary>
    /// IsMain is set before ShowHeadIcon is called. Only when ShowHeadIcon returns null does the
    /// view fall back to a built-in head: Sex "1" picks the boy sprite and any other value picks
    /// the girl sprite. The plain image is hidden, the circular one is shown at 135 by 135, and the
    /// same sprite is handed to DubbingModel.
    /// </summary>
    private void UpdateHead()
    {
        Singleton<FamilySetModel>.Instance.IsMain = true;

        if (Singleton<FamilySetModel>.Instance.ShowHeadIcon(UserIcon, CUserIcon) == null)
        {
            if (GlobalVars.UserDatas.Sex == "1")
            {
                UserIcon.sprite = BoyIcon;
            }
            else
            {
                UserIcon.sprite = GrilIcon;
            }

            UserIcon.rectTransform.sizeDelta = new Vector2(135f, 135f);
            UserIcon.gameObject.SetActive(false);

            CUserIcon.sprite = UserIcon.sprite;
            CUserIcon.rectTransform.sizeDelta = new Vector2(135f, 135f);
            CUserIcon.gameObject.SetActive(true);

            Singleton<DubbingModel>.Instance.UserIcon = CUserIcon.sprite;
        }
    }

    public void UpdateUserInfo()
    {
        UpdateHead();

        // Refreshes the gold count and VIP badge from the global user data each time this is
        // called.
        Gold.text = GlobalVars.UserDatas.UserGold.ToString();

        if (GlobalVars.UserDatas.IsVip)
        {
            VipIcon.SetActive(true);
        }
        else
        {
            VipIcon.SetActive(false);
        }

        UserLevel.text = GlobalVars.UserDatas.UserLevel.ToString();
        Process.text = GlobalVars.UserDatas.UserCurProcess + "/" + GlobalVars.UserDatas.UserTotalProcess;
        // The cast makes the division floating point; for example, 3 of 4 shows "3/4" and sets the
        // slider to 0.75 rather than the 0 that integer division gives.
        UserReadProcess.value = (float)GlobalVars.UserDatas.UserCurProcess / GlobalVars.UserDatas.UserTotalProcess;
    }
    //引导音频监听结束回调
    private void GuideAudioEnd()
    {
        if (GuideObj.activeInHierarchy)
        {
            DebugLogManager.DebugInfo("GuideAudioEnd");

            GlobalVars.GuideInit = true;

            GuideObj.SetActive(false);
            DistinguishListen();
        }
    }

    /// <summary>
    /// 开启引导音频监听
    /// </summary>
    public void DistinguishListen()
    {
        // Does nothing until GuideInit is set, which happens in GuideAudioEnd.
        if (GlobalVars.GuideInit)
        {
            DebugLogManager.DebugInfo("开启音频监听");
            StartCoroutine(WaitDistinguishListen());
        }
    }

    /// <summary>
    /// Waits 5 seconds, then, unless cancelled meanwhile, plays a guide prompt at once and repeats
    /// it every 20 seconds.
    /// </summary>
    IEnumerator WaitDistinguishListen()
    {
        yield return new WaitForSeconds(5);
        Debug.Log(IsCancleListen);
        if (!IsCancleListen)
        {             
            InvokeRepeating("PlayGuideAudio", 0, 20);
        }
        else
        {
            yield break;
        }
    }


    /// <summary>
    /// The cancel flag is checked on every tick, and CancelInvoke with no arguments stops every
    /// pending Invoke on this component. The prompt can therefore sound up to 20 seconds after a
    /// cancel is requested.
    /// </summary>
    private void PlayGuideAudio()
    {
        Debug.Log("=================引导音频=================");
        if (IsCancleListen)
        {
            CancelInvoke();
            return;
        }
        // The integer Range excludes its upper bound, so ind is 1 or 2 and each clip pair has an
        // even chance.
        int ind = UnityEngine.Random.Range(1, 3);
        if (ind == 1)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.AudioLanguage("Audio/NewFunction/no1cn", "Audio/NewFunction/no1en", null);
        }
        else if (ind == 2)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.AudioLanguage("Audio/NewFunction/no2cn", "Audio/NewFunction/no2en", null);
        }
    }

    /// <summary>
    /// 取消音频监听
    /// </summary>
    public void CancleDistinguishListen()
    {
        DebugLogManager.DebugInfo("取消音频监听");
        // Only sets the flag; the repeating prompt stops at its next tick, and a pending wait ends
        // without starting it.
        IsCancleListen = true;
    }

    private void PlayBookGuide()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.GUILDAUDIO + "base2", null);
    }

    private void PlayBookFail()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.GUILDAUDIO + "base4", null);
    }

    private void PlayDaYanLuChat()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.GUILDAUDIO + "base5", null);
    }

    public void UpdatePointState()
    {
        // A MsgState of 1 shows the red dot, and any other value hides it.
        if (GlobalVars.UserDatas.MsgState == 1)
        {
            RedPoint.SetActive(true);
        }
        else
        {
            RedPoint.SetActive(false);
        }
    }

    /// <summary>
    /// 初始化摄像头状态
    /// </summary>
    private void InitCameraState()
    {
        // CameraIsShow drives the camera plane and both camera buttons together.
        if (GlobalVars.CameraIsShow)
        {
            coverScanController.CameraPlane.SetActive(true);
            SwitchCameraBtn.gameObject.SetActive(true);
            ScaleBtn.gameObject.SetActive(true);
        }
        else
        {
            coverScanController.CameraPlane.SetActive(false);
            SwitchCameraBtn.gameObject.SetActive(false);
            ScaleBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 切换摄像头
    /// </summary>
    private void OnClickSwitchCameraBtn()
    {
        // The index is read after SwapCamera, so the clip pair and user-data call match the camera
        // now in use. Index 0 and index 1 each have their own pair; other values play nothing.
        coverScanController.SwapCamera();

        if (GlobalVars.CameraDevice_Idx == 0)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.AudioLanguage("Audio/NewFunction/camerahoucn", "Audio/NewFunction/camerahouen", null);
            Singleton<UserDataManageModel>.Instance.Main_UserData1();
        }
        else if (GlobalVars.CameraDevice_Idx == 1)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.AudioLanguage("Audio/NewFunction/cameraqiancn", "Audio/NewFunction/cameraqianen", null);
            Singleton<UserDataManageModel>.Instance.Main_UserData2();
        }
    }

    public void ChangeCamera()
    {
        // Sets the index to 0 before calling SwapCamera.
        GlobalVars.CameraDevice_Idx = 0;
        coverScanController.SwapCamera();
    }

    /// <summary>
    /// Stops the guide and any audio, then opens the family center with a null callback and true.
    /// Scanning is stopped afterwards; unlike the gold path, this method sets no callback that
    /// restarts it.
    /// </summary>
    private void OnClickFamilyBtn()
    {
        Singleton<UserDataManageModel>.Instance.Main_UserData13();
        CancleDistinguishListen();
        GuideObj.SetActive(false);
        SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
        Singleton<FamilySetModel>.Instance.IsMainEnter = true;
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.FamilyCenterUI, true, false, false);
        FamilyCenterView FCV = ResManager.GetInstance().GetCompentForID<FamilyCenterView>((int)ModuleID.FamilyCenterUI);

        FCV.SetCallBack(null, true);

        CloseCloudAI();
    }

    private void OnClickScale()
    {
        // PlaneScale runs first so that isFullScreen already holds the new state when the UI is
        // synced.
        coverScanController.PlaneScale();
        ScaleCallBack(coverScanController.isFullScreen);
    }

    /// <summary>
    /// When not full screen, the framed background and pulse effect show and the small-button image
    /// hides; full screen reverses all three. Each case records its own user-data event.
    /// </summary>
    private void ScaleCallBack(bool isFullScreen)
    {
        if (!isFullScreen)
        {
            CameraBGImg.enabled = true;
            SmalleBtn.enabled = false;
            BGEffect.gameObject.SetActive(true);

            Singleton<UserDataManageModel>.Instance.Main_UserData8();
        }
        else
        {
            CameraBGImg.enabled = false;
            SmalleBtn.enabled = true;
            BGEffect.gameObject.SetActive(false);

            Singleton<UserDataManageModel>.Instance.Main_UserData9();
        }
    }

    private void OnClickVideo()
    {
        // Stops the guide and audio before the video page opens in the web view.
        CancleDistinguishListen();
        GuideObj.SetActive(false);
        SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();

        DebugLogManager.DebugInfo("点击视频");

        Singleton<UserDataManageModel>.Instance.Main_UserData10();

        WebPageController.Instance.OpenURL(GlobalVars.VIDEOURL, null);
    }

    private void OnClickBookBtn()
    {
        Singleton<UserDataManageModel>.Instance.Main_UserData7();
        CancleDistinguishListen();
        GuideObj.SetActive(false);
        SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
        // The page is opened before the local book list is set on the web controller.
        WebPageController.Instance.OpenURL(GlobalVars.FAMILYURL, null);
        WebPageController.Instance.SetLocalBooks();
    }

    private void OnClickContact()
    {
        // Opens the contact panel with different PanelManager flags from the other panels here,
        // and without stopping audio or scanning.
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.ContactInfoUI, false, true, false);
    }

    private void OnClickNewTask()
    {
        // Both task entry points set IsClickMainEnter and open the task start with no data and no
        // continuation.
        Singleton<TaskModel>.Instance.IsClickMainEnter = true;
        Singleton<TaskModel>.Instance.OpenTaskStart(null, null);
    }
    private void OnClickEveryTask()
    {
        Singleton<TaskModel>.Instance.IsClickMainEnter = true;
        Singleton<TaskModel>.Instance.OpenTaskStart(null, null);
    }

    /// <summary>
    /// 打开成长树
    /// </summary>
    private void OnClickReadTree()
    {
        // Hides the 3D camera object while the read tree is open; ShowCamera3D turns it back on.
        Singleton<UserDataManageModel>.Instance.Main_UserData14();

        CancleDistinguishListen();
        GuideObj.SetActive(false);
        SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
        CloseCloudAI();
        Camera3D.SetActive(false);

        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.ReadTreeUI, false, false, false);
    }

    public void ShowCamera3D()
    {
        Camera3D.SetActive(true);
    }

    /// <summary>
    /// 打开AI聊天
    /// </summary>
    private void OnClickAIChat()
    {
        // Cancels the guide prompts before loading the AI scene, but does not stop audio or hide
        // the guide object as the other entries do.
        Singleton<UserDataManageModel>.Instance.Main_UserData15();

        CancleDistinguishListen();
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.AI_SCENE, true, false);
    }

    /// <summary>
    /// Opens the family center with GoldCallBack and false, so the balance panel follows it and its
    /// close restarts the scanning stopped here.
    /// </summary>
    private void OnClickGoldBtn()
    {
        CancleDistinguishListen();
        GuideObj.SetActive(false);
        SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();

        CloseCloudAI();

        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.FamilyCenterUI, true, false, false);
        FamilyCenterView FCV = ResManager.GetInstance().GetCompentForID<FamilyCenterView>((int)ModuleID.FamilyCenterUI);

        FCV.SetCallBack(GoldCallBack, false);
    }

    private void GoldCallBack()
    {
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.MyBalanceUI, true, false, false);
        MyBalanceView MBV = ResManager.GetInstance().GetCompentForID<MyBalanceView>((int)ModuleID.MyBalanceUI);

        MBV.SetCloseCall(OpenCloudAI);
    }

    private void OnClickMagicSet()
    {       
        // Flips the global flag, applies it to MagicStrickController and caches the new setting.
        GlobalVars.IsOpenMagic = !GlobalVars.IsOpenMagic;
        SingletonMonoBehaviour<MagicStrickController>.Instance.Active = GlobalVars.IsOpenMagic;
        SingletonMonoBehaviour<MethodManager>.Instance.CacheMagic();
    }

    /// <summary>
    /// Matching is stopped before the behaviour is closed; OpenCloudAI reverses this order, opening
    /// the behaviour before matching starts.
    /// </summary>
    public void CloseCloudAI()
    {
        coverScanController.StopMatch();
        coverScanController.CloseVoidARBehaviour();
    }

    public void OpenCloudAI()
    {
        coverScanController.OpenVoidARBehaviour();
        coverScanController.StartMatch();
    }

    /// <summary>
    /// Called after the web view closes on an exit message.
    /// </summary>
    public void H5CallBack()
    {
    }

    private void OnClickCNEN()
    {
        // Toggles the global language and shows the flag for the new one: EN when IsCN is false,
        // CN when it is true, matching OnEnable.
        GlobalVars.IsCN = !GlobalVars.IsCN;

        if (!GlobalVars.IsCN)
        {
            ENBtn.SetActive(true);
            CNBtn.SetActive(false);
        }
        else
        {
            ENBtn.SetActive(false);
            CNBtn.SetActive(true);
        }
    }

    /// <summary>
    /// isNew picks which banner shows and gets the text. The chosen banner slides to local X 0 over
    /// 1 second, then TaskEffectEnd returns it after a pause.
    /// </summary>
    public void ShowEveryTask(bool isNew, string desc)
    {
        if(isNew)
        {            
            EveryTaskNew.gameObject.SetActive(true);
            EveryTaskEnd.gameObject.SetActive(false);
            EveryTaskNewDesc.text = desc;
            EveryTaskNew.rectTransform.DOLocalMoveX(0, 1).OnComplete(TaskEffectEnd);
        }
        else
        {
            EveryTaskNew.gameObject.SetActive(false);
            EveryTaskEnd.gameObject.SetActive(true);
            EveryTaskEndDesc.text = desc;
            EveryTaskEnd.rectTransform.DOLocalMoveX(0, 1).OnComplete(TaskEffectEnd);
        } 
    }

    

    /// <summary>
    /// Starts the 3-second hold before the banners slide back.
    /// </summary>
    private void TaskEffectEnd()
    {
        StartCoroutine(WaitTaskTime());
    }

    IEnumerator WaitTaskTime()
    {
        yield return new WaitForSeconds(3);
        // Both banners are sent back to InitTaskPosX over 1 second, including the one currently
        // hidden, so both rest off to the side for the next ShowEveryTask.
        EveryTaskNew.rectTransform.DOLocalMoveX(InitTaskPosX, 1);
        EveryTaskEnd.rectTransform.DOLocalMoveX(InitTaskPosX, 1);
    }
}
