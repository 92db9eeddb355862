/*
 * Drives a family settings screen that shows the signed-in child's profile, reading stats,
 * membership state and app preferences, and routes each button to another panel, an embedded web
 * page or a state change. Awake looks up every widget by its hierarchy path once and wires the
 * click handlers. Each time the object is enabled it asks the network manager for the default
 * child record; the callback copies that into GlobalVars.UserDatas and then refreshes every label
 * through InitData. Sub-panels for channel, language, eye care and download are handed this view,
 * and edits made in the web page come back through UpdateModifyInfo, which rewrites the shared
 * user data and redraws both this view and the main view.
 */
using UnityEngine;
using UnityEngine.UI;
using UIFramework;
using System.Collections.Specialized;
using Newtonsoft.Json.Linq;

/// <summary>
/// Holds references to widgets under the ScrollView hierarchy; all of them are filled in Awake, so
/// the other methods assume Awake has already run.
/// </summary>
public class FamilySetView : MonoBehaviour
{
    /* -------- Main -------- */
    private RectTransform ScrollView;
    private GameObject BG;
    private Button Return;
    private Button GoldBtn;
    private Text Gold;

    /* -------- HeadInfo -------- */
    private GameObject HeadInfo;
    /// <summary>
    /// Fallback head sprites loaded from Resources in Awake; UpdateHead uses them only when no
    /// avatar image is available.
    /// </summary>
    private Sprite GrilIcon;
    private Sprite BoyIcon;
    private UnityEngine.UI.Image UserIcon;
    /// <summary>
    /// The circular image is the one left visible: UpdateHead and Update hide UserIcon and copy its
    /// sprite here.
    /// </summary>
    private CircleImage CUserIcon;
    private UnityEngine.UI.Button UserIconBtn;
    private UnityEngine.UI.Button UserIconBtn2;
    private GameObject VipIcon;
    private Text Name;
    private Button Edit;
    private Text Time;

    /* -------- ProcessInfo -------- */
    private GameObject ProcessInfo;
    private Button ReadRecordBtn;
    private Text ReadBookNum;
    private Text StudyDay;
    private Text TodayReadTime;
    private GameObject VIPInfo;
    private Text LevelText;
    private Text ProcessText;
    private Button RenewBtn;
    private Text RenewDesc;
    private Button OpenMember;
    private Text OpenMemberDesc;

    /* -------- BaseInfo -------- */
    private GameObject BaseInfo;
    private RectTransform BaseInfoRect;
    private Button Channel;
    private Button MyMsg;
    private GameObject RedPoint;
    private Button MyDubbing;
    private Button Accounts;
    private Button Language;
    private Text LanguageDesc;
    private Button EyeProtection;
    private Text EyeTimeDesc;
    private Button DownloadSet;
    private Text DownloadDesc;
    private Button MagicOpen;
    private Button MagicClose;
    private Button ClearCache;
    private Text CacheText;
    private Button AboutMe;
    private Button ActivationCode;
    private Button Help;
    private Button ExitLogin;

    /* -------- UserInfo -------- */
    private GameObject UserInfo;
    private Text UserLevel;
    private Slider UserReadProcess;
    private Text Process;

    /// <summary>
    /// Captured in Awake before any layout change, so UpdateChannelShow always works from the
    /// original height and position.
    /// </summary>
    private float ChannelHeight = 0f;
    private float InitBaseInfoRectY = 0f;

    /// <summary>
    /// Each Find path must match the prefab; if a child is missing, Find returns null and the
    /// following GetComponent call throws, which stops the rest of Awake.
    /// </summary>
    void Awake()
    {
        ScrollView = this.transform.Find("ScrollView").GetComponent<RectTransform>();
        BG = ScrollView.transform.Find("Viewport/BG").gameObject;
        Return = BG.transform.Find("Return").GetComponent<Button>();
        GoldBtn = BG.transform.Find("Diamonds").GetComponent<Button>();
        Gold = GoldBtn.transform.Find("Num").GetComponent<Text>();

        HeadInfo = BG.transform.Find("HeadInfo").gameObject;
        UserIcon = HeadInfo.transform.Find("UserIcon").GetComponent<UnityEngine.UI.Image>();
        UserIconBtn = UserIcon.GetComponent<UnityEngine.UI.Button>();
        CUserIcon = HeadInfo.transform.Find("CUserIcon").GetComponent<CircleImage>();
        UserIconBtn2 = CUserIcon.GetComponent<UnityEngine.UI.Button>();
        VipIcon = HeadInfo.transform.Find("VipIcon").gameObject;
        Name = HeadInfo.transform.Find("Name").GetComponent<Text>();
        Edit = HeadInfo.transform.Find("Edit").GetComponent<Button>();
        Time = HeadInfo.transform.Find("Time").GetComponent<Text>();

        ProcessInfo = BG.transform.Find("ProcessInfo").gameObject;
        ReadRecordBtn = ProcessInfo.transform.Find("Record").GetComponent<Button>();
        ReadBookNum = ProcessInfo.transform.Find("readnum").GetComponent<Text>();
        StudyDay = ProcessInfo.transform.Find("studynum").GetComponent<Text>();
        TodayReadTime = ProcessInfo.transform.Find("todaynum").GetComponent<Text>();
        VIPInfo = ProcessInfo.transform.Find("VIPInfo").gameObject;

        UserInfo = BG.transform.Find("UserLevelInfo").gameObject;
        UserLevel = UserInfo.transform.Find("levelIcon/Text").GetComponent<Text>();
        UserReadProcess = UserInfo.transform.Find("Slider").GetComponent<Slider>();
        Process = UserReadProcess.transform.Find("num").GetComponent<Text>();

        RenewBtn = VIPInfo.transform.Find("RenewBtn").GetComponent<Button>();
        RenewDesc = RenewBtn.transform.Find("Desc").GetComponent<Text>();
        OpenMember = VIPInfo.transform.Find("OpenMember").GetComponent<Button>();
        OpenMemberDesc = OpenMember.transform.Find("Desc").GetComponent<Text>();

        BaseInfo = BG.transform.Find("BaseInfo").gameObject;
        BaseInfoRect = BaseInfo.GetComponent<RectTransform>();
        Channel = BaseInfo.transform.Find("Channel").GetComponent<Button>();
        MyMsg = BaseInfo.transform.Find("MyMsg").GetComponent<Button>();

        RedPoint = MyMsg.transform.Find("RedPoint").gameObject;

        Accounts = BaseInfo.transform.Find("Accounts").GetComponent<Button>();
        MyDubbing = BaseInfo.transform.Find("MyDubbing").GetComponent<Button>();
        Language = BaseInfo.transform.Find("Language").GetComponent<Button>();
        LanguageDesc = Language.transform.Find("Desc").GetComponent<Text>();
        EyeProtection = BaseInfo.transform.Find("EyeProtection").GetComponent<Button>();
        EyeTimeDesc = EyeProtection.transform.Find("Time").GetComponent<Text>();
        DownloadSet = BaseInfo.transform.Find("DownloadSet").GetComponent<Button>();
        DownloadDesc = DownloadSet.transform.Find("Desc").GetComponent<Text>();
        MagicOpen = BaseInfo.transform.Find("Magic/Open").GetComponent<Button>();
        MagicClose = BaseInfo.transform.Find("Magic/Close").GetComponent<Button>();
        ClearCache = BaseInfo.transform.Find("ClearCache").GetComponent<Button>();
        CacheText = ClearCache.transform.Find("Size").GetComponent<Text>();
        AboutMe = BaseInfo.transform.Find("AboutMe").GetComponent<Button>();
        ActivationCode = BaseInfo.transform.Find("ActivationCode").GetComponent<Button>();
        Help = BaseInfo.transform.Find("Help").GetComponent<Button>();
        ExitLogin = BaseInfo.transform.Find("ExitLogin").GetComponent<Button>();
        // The channel row's height is read here so the BaseInfo block can be shifted when that row
        // is hidden.
        ChannelHeight = Channel.GetComponent<RectTransform>().sizeDelta.y;

        Return.onClick.AddListener(OnClickReturn);
        GoldBtn.onClick.AddListener(OnClickGoldBtn);
        // The Edit button and both avatar images open the same edit page.
        Edit.onClick.AddListener(OnClickEdit);
        UserIconBtn.onClick.AddListener(OnClickEdit);
        UserIconBtn2.onClick.AddListener(OnClickEdit);
        Channel.onClick.AddListener(OnClickChannel);
        MyMsg.onClick.AddListener(OnClickMyMsg);
        Accounts.onClick.AddListener(OnClickAccounts);
        MyDubbing.onClick.AddListener(OnClickDubbing);
        Language.onClick.AddListener(OnClickLanguage);
        EyeProtection.onClick.AddListener(OnClickEyeProtection);
        DownloadSet.onClick.AddListener(OnClickDownloadSet);
        MagicOpen.onClick.AddListener(OnClickMagicOpen);
        MagicClose.onClick.AddListener(OnClickMagicClose);
        ClearCache.onClick.AddListener(OnClickClearCache);
        AboutMe.onClick.AddListener(OnClickAboutMe);
        ActivationCode.onClick.AddListener(OnClickActivationCode);
        Help.onClick.AddListener(OnClickHelp);
        ExitLogin.onClick.AddListener(OnClickExitLogin);
        RenewBtn.onClick.AddListener(OnClickRenew);
        OpenMember.onClick.AddListener(OnClickOpenMember);
        ReadRecordBtn.onClick.AddListener(OnClickReadRecordBtn);

        BoyIcon = Resources.Load("UIImage/HeadIcon/familyboy", typeof(Sprite)) as Sprite;
        GrilIcon = Resources.Load("UIImage/HeadIcon/familygril", typeof(Sprite)) as Sprite;
        // Stored once so that repeated UpdateChannelShow calls offset from the initial position
        // and never accumulate.
        InitBaseInfoRectY = BaseInfoRect.localPosition.y;
    }

    /// <summary>
    /// Runs on every enable, not only the first, so the screen is refreshed from the server each
    /// time it is reopened.
    /// </summary>
    private void OnEnable()
    {
        SingletonMonoBehaviour<NetManager>.Instance.GetDefaultChildInfo(DefaultChildInfoCallBack);
    }

    /// <summary>
    /// When the parsed object is null, nothing in the shared user data or the UI changes.
    /// </summary>
    private void DefaultChildInfoCallBack(string str)
    {
        Debug.Log("LoginController 默认儿童数据=" + str);
        JObject jObj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (null != jObj)
        {
            // Every field comes from the "info" object; the shared user data is fully written
            // before InitData reads it back for display.
            GlobalVars.UserDatas.ChildId = jObj["info"]["child_id"].Value<string>();
            GlobalVars.UserDatas.Name = jObj["info"]["nickname"].Value<string>();
            GlobalVars.UserDatas.Birthday = jObj["info"]["birthday"].Value<string>();
            GlobalVars.UserDatas.Sex = jObj["info"]["sex"].Value<string>();
            GlobalVars.UserDatas.Avatar = jObj["info"]["avatar"].Value<string>();
            GlobalVars.UserDatas.UserLevel = jObj["info"]["child_level"].Value<int>();
            GlobalVars.UserDatas.UserTotalProcess = jObj["info"]["upgrade_star_total_num"].Value<int>();
            GlobalVars.UserDatas.UserCurProcess = jObj["info"]["upgrade_star_read_num"].Value<int>();
            GlobalVars.UserDatas.ReadBookNum = jObj["info"]["total_read_zip"].Value<int>();
            GlobalVars.UserDatas.ReadDays = jObj["info"]["total_read_day"].Value<int>();
            GlobalVars.UserDatas.ReadMinute = jObj["info"]["total_read_min"].Value<int>();
            GlobalVars.UserDatas.TodayReadMinute = jObj["info"]["today_read_min"].Value<int>();
            GlobalVars.UserDatas.LeadChildNum = jObj["info"]["lead_child_num"].Value<string>();
            // InitData runs after the shared data is written, so the labels it sets reflect this
            // response.
            InitData();

            UserLevel.text = GlobalVars.UserDatas.UserLevel.ToString();
            Process.text = GlobalVars.UserDatas.UserCurProcess.ToString() + "/" + GlobalVars.UserDatas.UserTotalProcess.ToString();
            // The cast to float avoids integer division: 3 of 10 stars gives 0.3 here, where plain
            // int division would give 0.
            UserReadProcess.value = (float)GlobalVars.UserDatas.UserCurProcess / GlobalVars.UserDatas.UserTotalProcess;
        }
    }

    /// 初始化状态
    private void InitData()
    {
        if(Singleton<Localization>.Instance.CurrentLanguage == Localization.CHINESE){
            LanguageDesc.text = "简体中文";
        }else{
            LanguageDesc.text = "English";
        }
        
        UpdateUserInfo();
        // An eye-care time of 0 is shown as no limit; any other value is shown in minutes, so 30
        // becomes "30分钟".
        if (GlobalVars.UserDatas.EyeModelTime == 0)
        {
            UpdateEyeTime("无限制");
        }
        else
        {
            UpdateEyeTime(GlobalVars.UserDatas.EyeModelTime + "分钟");
        }
        // Only the exact string "wifi-only" selects the Wi-Fi-only label; any other value,
        // including null, shows the both-networks text.
        if (GlobalVars.UserDatas.NetworkState == "wifi-only")
        {
            UpdateDownload("仅wifi下载");
        }
        else
        {
            UpdateDownload("wifi与运营商网络均可下载");
        }
        // The Open button is shown while the magic setting is on and the Close button while it is
        // off; the click handlers keep that same pairing.
        bool isOpenMagic =SingletonMonoBehaviour<MethodManager>.Instance.GetCacheMagic();
        MagicClose.gameObject.SetActive(!isOpenMagic);
        MagicOpen.gameObject.SetActive(isOpenMagic);
        UpdatePointState();
        long size = FileManager.GetFileSizeSumFromDirectory(FileManager.ReadAchievementPath);
        // Bytes are divided by 1024*1024 and formatted with two decimals, so 5242880 bytes becomes
        // "5.00MB".
        string sizeStr = string.Format("{0:N2}", (size / (1024.0f * 1024.0f))) + "MB";
        CacheText.text = sizeStr;
        UpdateChannelShow();
    }

    /// <summary>
    /// Hiding the channel row moves BaseInfo to its initial y minus half the row height; with an
    /// initial y of 100 and a height of 80 the new y is 60.
    /// </summary>
    public void UpdateChannelShow()
    {
        if (!GlobalVars.UserDatas.IsHaveChannel)
        {
            BaseInfoRect.localPosition = new Vector3(0, InitBaseInfoRectY - ChannelHeight/2, 0);
            Channel.gameObject.SetActive(false);
        }
        else
        {
            Channel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The red dot shows only when MsgState is exactly 1.
    /// </summary>
    public void UpdatePointState()
    {
        if (GlobalVars.UserDatas.MsgState == 1)
        {
            RedPoint.SetActive(true);
        }
        else
        {
            RedPoint.SetActive(false);
        }
    }

    //修改用户信息之后
    public void UpdateModifyInfo(JObject jObj)
    {
        Debug.Log("刷新界面头像信息==============");
        GlobalVars.UserDatas.ChildId = jObj["child_id"].Value<string>();
        GlobalVars.UserDatas.Name = jObj["nickname"].Value<string>();
        GlobalVars.UserDatas.Birthday = jObj["birthday"].Value<string>();
        GlobalVars.UserDatas.Sex = jObj["sex"].Value<string>();
        //更新头像
        string url = jObj["avatar"].Value<string>();
        // An empty or null avatar leaves the stored avatar unchanged.
        if (!string.IsNullOrEmpty(url))
        {
            string head = url.StartsWith("https") ? "https" : "http";
            GlobalVars.UserDatas.Avatar = head + "://" + url.Substring(head.Length).TrimStart(':', '/');
            Debug.Log("GlobalVars.UserDatas.Avatar = " + GlobalVars.UserDatas.Avatar);     
        }

        UpdateUserInfo();
        // The main view is refreshed too, but only when it is currently loaded.
        MainView mainView = ResManager.GetInstance().GetCompentForID<MainView>((int)ModuleID.LoadMainUI);
        if (mainView != null)
        {
            mainView.UpdateUserInfo();
        }
    }

    /// <summary>
    /// Redraws the gold, membership, name, age, avatar and reading counts from
    /// GlobalVars.UserDatas; it reads no server data itself.
    /// </summary>
    public void UpdateUserInfo()
    {
        Gold.text = GlobalVars.UserDatas.UserGold.ToString();//用户金币数量
        // Members see the VIP badge and a renew button showing the expiry date as yyyy-MM-dd;
        // non-members see the open-membership button instead.
        if (GlobalVars.UserDatas.IsVip)
        {
            VipIcon.SetActive(true);
            OpenMember.gameObject.SetActive(false);
            RenewBtn.gameObject.SetActive(true);
            Debug.Log("会员有效期时间====" + GlobalVars.UserDatas.VipExpired);
            RenewDesc.text = "有效期：" + Singleton<UserDataManage>.Instance.GetDateTime(GlobalVars.UserDatas.VipExpired).ToString("yyyy-MM-dd");
        }
        else
        {
            VipIcon.SetActive(false);
            OpenMember.gameObject.SetActive(true);
            RenewBtn.gameObject.SetActive(false);
        }

        Name.text = GlobalVars.UserDatas.Name;
        // The age text is worked out from the stored birthday against the current local time.
        Time.text = Singleton<UserDataManage>.Instance.GetAge(Singleton<UserDataManage>.Instance.GetDateTime(GlobalVars.UserDatas.Birthday), System.DateTime.Now);
        UpdateHead();

        ReadBookNum.text = GlobalVars.UserDatas.ReadBookNum.ToString() + "本";
        StudyDay.text = GlobalVars.UserDatas.ReadDays.ToString() + "天";
        TodayReadTime.text = GlobalVars.UserDatas.TodayReadMinute.ToString() + "分钟";
    }

    /// <summary>
    /// Polls every frame; while the model holds a server head sprite, it is copied onto both avatar
    /// images and the square one is kept hidden.
    /// </summary>
    void Update()
    {
        //头像set成功，替换图片
        if (Singleton<FamilySetModel>.Instance.CurServerHead != null)
        {
            UserIcon.sprite = Singleton<FamilySetModel>.Instance.CurServerHead;
            UserIcon.gameObject.SetActive(false);
            CUserIcon.sprite = UserIcon.sprite;
        }
    }

    /// <summary>
    /// Clears the IsMain flag before asking the model to show the head, then falls back to a gender
    /// sprite when that call returns null.
    /// </summary>
    private void UpdateHead()
    {
        Singleton<FamilySetModel>.Instance.IsMain = false;
        //get头像
        if (null == Singleton<FamilySetModel>.Instance.ShowHeadIcon(UserIcon, CUserIcon))
        {
            // Only "1" selects the boy sprite; any other value, null included, gets the girl
            // sprite.
            if (GlobalVars.UserDatas.Sex == "1")//男头像
            {
                UserIcon.sprite = BoyIcon;
            }
            else//女头像
            {
                UserIcon.sprite = GrilIcon;
            }
            // Both images are forced to 150x150 so the fallback sprite matches the avatar slot.
            UserIcon.rectTransform.sizeDelta = new Vector2(150, 150);
            UserIcon.gameObject.SetActive(false);
            CUserIcon.sprite = UserIcon.sprite;
            CUserIcon.rectTransform.sizeDelta = new Vector2(150, 150);
        }
    }

    /// <summary>
    /// Public setters that only change label text, so other panels can update this view's
    /// descriptions.
    /// </summary>
    public void UpdateLanguage(string language)
    {
        LanguageDesc.text = language;
    }

    public void UpdateDownload(string download)
    {
        DownloadDesc.text = download;
    }

    public void UpdateEyeTime(string time)
    {
        EyeTimeDesc.text = time;
    }

    /// <summary>
    /// Returns to whichever screen opened this one: the main view is restored when entry came from
    /// there, otherwise the download panel is closed after the purchase callback. In both cases
    /// this panel is closed last.
    /// </summary>
    void OnClickReturn()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData1();
        if (Singleton<FamilySetModel>.Instance.IsMainEnter)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.MainCameraState(true, false);
            MainView mainView = ResManager.GetInstance().GetCompentForID<MainView>((int)ModuleID.LoadMainUI);
            mainView.OpenCloudAI();
            mainView.UpdatePointState();
        }
        else
        {
            Singleton<BuyBookZIPModel>.Instance.FamilySetCallback();
            Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.FamilyDownloadUI);
        }

        
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.FamilySetUI);
    }

    void OnClickGoldBtn()
    {
        Singleton<PanelManager>.Instance.OpenPanel((int)UIPlanelID.MyBalanceView);
    }

    /// 修改儿童基本信息
    private void OnClickEdit()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData15();
        Debug.Log("点击编辑按钮");
        // Assigning replaces any handler set earlier on the shared web controller.
        WebPageController.Instance.OnMessageReceived = delegate (UniWebViewMessage message)
        {
            DebugLogManager.DebugInfo("Family1 mWebView OnMessageReceived = " + message.RawMessage);

            if (message.Path.Equals("exit"))
            {
                WebPageController.Instance.CloseWebView(false);
                // An exit with no "data" argument only closes the web view; with data, the JSON is
                // parsed and pushed into the shared user data and both views.
                if (message.Args.ContainsKey("data"))
                {
                    string childJson = message.Args["data"];
                    Debug.Log("Unity Modify Child json = " + childJson);
                    JObject jobj = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(childJson);
                    UpdateModifyInfo(jobj);
                }
            }
        };
        WebPageController.Instance.OpenURL(GlobalVars.BASE_URL + "html/v3/family/views/edit_baby.html", null);
    }

    /// 频道设置
    private void OnClickChannel()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData13();
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.FamilyChannelUI);
        FamilyChannelView mFamilyChannelView = ResManager.GetInstance().GetCompentForID<FamilyChannelView>((int)ModuleID.FamilyChannelUI);
        mFamilyChannelView.SetInfo(this);
    }

    //消息
    void OnClickMyMsg()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData2();
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.FamilyMsgUI);
    }

    //账户设置
    void OnClickAccounts()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData3();
        // Replaces the shared web handler with one that handles only "exit" and "bindWechat";
        // other paths are ignored.
        WebPageController.Instance.OnMessageReceived = delegate (UniWebViewMessage message)
        {
            DebugLogManager.DebugInfo("Family2 mWebView OnMessageReceived = " + message.RawMessage);

            if (message.Path.Equals("exit"))
            {
                WebPageController.Instance.CloseWebView(false);
            }
            else if (message.Path.Equals("bindWechat"))
            {
                // If the app needed for binding is not installed, the page shows a prompt and the
                // web view stays visible.
                if (!SingletonMonoBehaviour<OpenSDKController>.Instance.WeChatCheck())
                {
                    WebPageController.Instance.EvaluateJavaScript("Prompt('您还没有安装微信！')");
                    return;
                }
                // The web view is hidden before the auth call starts.
                WebPageController.Instance.SetWebViewVisiable(false);
                SingletonMonoBehaviour<OpenSDKController>.Instance.WechatAuth(1);
            }

        };
        WebPageController.Instance.OpenURL(GlobalVars.BASE_URL + "html/v3/family/views/accountSetting.html", null);
    }

    //录音管理
    void OnClickDubbing()
    {
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.DubbingListUI);
    }

    //选择语言
    void OnClickLanguage()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData4();
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.FamilyLanuageUI);
        FamilyLanuageView mFamilyLanuageView = ResManager.GetInstance().GetCompentForID<FamilyLanuageView>((int)ModuleID.FamilyLanuageUI);
        mFamilyLanuageView.SetInfo(this);
    }

    //护眼设置
    void OnClickEyeProtection()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData5();
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.FamilyEyeUI);
        FamilyEyeView mFamilyEyeView = ResManager.GetInstance().GetCompentForID<FamilyEyeView>((int)ModuleID.FamilyEyeUI);
        mFamilyEyeView.SetInfo(this);
    }

    //下载设置
    public void OnClickDownloadSet()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData6();
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.FamilyDownloadUI);
        FamilyDownloadView mFamilyDownloadView = ResManager.GetInstance().GetCompentForID<FamilyDownloadView>((int)ModuleID.FamilyDownloadUI);
        mFamilyDownloadView.SetInfo(this);
    }

    //仅展示有魔力的文字
    void OnClickMagicOpen()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData7();
        GlobalVars.IsOpenMagic = false;
        SingletonMonoBehaviour<MethodManager>.Instance.CacheMagic();
        MagicOpen.gameObject.SetActive(false);
        MagicClose.gameObject.SetActive(true);

        SingletonMonoBehaviour<MethodManager>.Instance.SetMagicState();
    }

    //文字都显示有魔力
    void OnClickMagicClose()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData14();
        GlobalVars.IsOpenMagic = true;
        SingletonMonoBehaviour<MethodManager>.Instance.CacheMagic();
        MagicOpen.gameObject.SetActive(true);
        MagicClose.gameObject.SetActive(false);

        SingletonMonoBehaviour<MethodManager>.Instance.SetMagicState();
    }

    //清理缓存
    void OnClickClearCache()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData8();
        // The directory is deleted and then recreated empty, so later size reads in InitData find
        // an existing directory.
        FileManager.DelectDirectory(FileManager.ReadAchievementPath);
        System.IO.Directory.CreateDirectory(FileManager.ReadAchievementPath);
        // The label is set directly instead of measuring the new empty directory.
        CacheText.text = "00.00MB";
    }

    //关于我们
    void OnClickAboutMe()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData9();
        Singleton<PanelManager>.Instance.OpenPanel(ResManager.RESOURCE.ABOUTOUR);
    }

    //激活码
    void OnClickActivationCode()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData10();
        Singleton<PanelManager>.Instance.OpenPanel((int)UIPlanelID.MyBalanceView);
    }

    //帮助于反馈
    void OnClickHelp()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData11();
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.HelpUI);
    }

    //退出登录
    void OnClickExitLogin()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData12();
        // Nothing runs until the user confirms in the two-button prompt; cancel just closes it.
        Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.TwoBtnType, "退出登录", "退出后不会删除任何数据，确认退出？", "确定", delegate
        {
            //退出登录，解绑设备
            SingletonMonoBehaviour<WWWManager>.Instance.Post(GlobalVars.ACCOUNTBASE_URL + "api/v1/unlogin", new NameValueCollection(), delegate(WWWResponse response)
            {

            }, true);
            // The token and user data are cleared before the start scene loads; UserDatas is null
            // from here on until it is set again.
            SingletonMonoBehaviour<MethodManager>.Instance.DeleteToken();
            GlobalVars.AUTH_TOKEN = string.Empty;
            GlobalVars.UserDatas = null;
            SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.START_SCENE);
            GlobalVars.ReadPlanPromptInit = false;
            Singleton<TaskModel>.Instance.CurTaskState = -1;
        }, false, "取消");
    }

    //续费会员
    void OnClickRenew()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData16();
        OnClickOpenMember();
    }

    //开通会员
    void OnClickOpenMember()
    {
        Singleton<UserDataManageModel>.Instance.Family_UserData17();
        // The pay origin is set before the pay panel opens, so the value is already in place when
        // that panel shows.
        PayView.PayFrom = 1;
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.PayUI);
    }

    ///打开阅读记录
    private void OnClickReadRecordBtn()
    {
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.FamilyReadUI);
    }
}
