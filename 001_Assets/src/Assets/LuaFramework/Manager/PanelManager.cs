/*
 * Maps integer panel ids to loader callbacks and opens, hides or destroys UI panels by id. The
 * constructor fills a dictionary from id to a PanelCallBack. OpenPanel stores its three canvas
 * flags in fields, looks up the id and invokes the callback. Each loader names a prefab and
 * creates it through LoadPanel, which passes the id, the name, the cache flag and the stored
 * canvas flags to ResManager.CreateGameObject; the loader then attaches one view component through
 * CompentManager. ClosePanel and DeletePanel skip the dictionary and act on whatever ResManager
 * holds under the id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Every value is explicit and together they cover 0 through 87 with no gaps, so a panel's integer
/// key does not depend on declaration order. Several members are declared out of numeric order, and
/// the error panel's id 999 has no member here.
/// </summary>
public enum ModuleID {
    LoadingUI = 0,
    LoadMainUI = 1,
    DownLoadUI = 2,
    BookListUI = 3,
    PlayVideoUI = 4,
    KeyPanelUI = 5,
    FamilySockUI = 6,
    LevelUI = 7,
    MapUI = 8,
    VoiceUI = 9,
    SpellWordUI = 10,
    RecordingUI = 11,
    VerionUpdateUI = 12,
    RecordingListUI = 13,
    PageNumUI = 14,
    ShopUI = 15,
    ShopBuyUI = 16,
    EquipmentShowUI = 17,
    FallDownUI = 18,
    RecommendUI = 19,
    HealthyTimeUI = 20,
    LevelPromptUI = 21,
    ReadCompleteUI = 22,
    BookClassifyUI = 23,
    NoPassBoxUI = 24,
    PassUI = 25,
    ShopBuyPromptUI = 26,
    PageSliderUI = 27,
    NetErrorUI = 28,
    PKUI = 29,
    PKScoreUI = 30,
    FamilyCenterUI = 31,
    /// <summary>
    /// BuyDiamondsUI is 33 and ConfirmBuyUI is 34, yet both come before PromptUI at 32;
    /// registrations use the names, so the values only matter to callers that pass plain integers
    /// to OpenPanel.
    /// </summary>
    BuyDiamondsUI = 33,
    ConfirmBuyUI = 34,
    PromptUI = 32,
    FamilySetUI = 35,
    FamilyMsgUI = 36,
    /// <summary>
    /// These three are declared in descending order: FamilyDownloadUI 39, FamilyEyeUI 38,
    /// FamilyLanuageUI 37.
    /// </summary>
    FamilyDownloadUI = 39,
    FamilyEyeUI = 38,
    FamilyLanuageUI = 37,
    UpgradeUI = 40,
    ReadNoCompleteUI = 41,
    AboutMeUI = 42,
    /// <summary>
    /// HelpUI (44) comes before ActivationCodeUI (43); both are registered to loaders with a Family
    /// prefix.
    /// </summary>
    HelpUI = 44,
    ActivationCodeUI = 43,
    PayUI = 45,
    WaitLoadingUI = 46,
    ReadTreeUI = 47,
    CoverUI = 48,
    ReadTreeMapUI = 49,
    ReturnStarUI = 50,
    TodayCompleteStateUI = 51,
    StageUI = 52,
    SchoolReportUI = 53,
    MyBalanceUI = 54,
    PayPromptUI = 55,
    FamilyChannelUI = 56,
    OpenVIPUI = 57,
    AllPackageBuyUI = 58,
    SchoolReportNewUI = 59,
    StageProcessUI = 60,
    FamilyReadUI = 61,
    BuyRecordUI = 62,
    /// <summary>
    /// FamilyRankUI (64) is declared before FamilyTotalRankUI (63); each has its own loader and
    /// prefab.
    /// </summary>
    FamilyRankUI = 64,
    FamilyTotalRankUI = 63,
    AwardUI = 65,
    NoticeUI = 66,
    ActivityUI = 67,
    VideoGuideUI = 68,
    RegisterPromptUI = 69,
    /// <summary>
    /// Registered to LoadActiveCodeUI, which loads the "UI_ActiveCodeBuy" prefab rather than one
    /// named after this member.
    /// </summary>
    ActiveCodeViewUI = 70,
    PlayProcessUI = 71,
    DubbingUI = 72,
    DubbingScoreUI = 73,
    DubbingHeighScoreUI = 74,
    DubbingListUI = 75,
    DubbingListDetailsUI = 76,
    DubbingShareUI = 77,
    QuestionUI = 78,
    /// <summary>
    /// Shares the PageNumView component with PageNumUI but loads a different prefab.
    /// </summary>
    PageNumMoreUI = 79,
    ContactInfoUI = 80,
    TaskUI = 81,
    UnitUI = 82,
    UnitScoreUI = 83,
    BookZIPUI = 84,
    BookZIPDetailUI = 85,
    ReadAchievementUI = 86,
    /// <summary>
    /// Highest value is 87. Adding a panel needs a member here, a RegisterProcForMessage line and a
    /// loader method of the same shape as the others.
    /// </summary>
    EnglishAchievementUI = 87,
}


/// <summary>
/// Signature of every entry in the dispatch table. The loader receives the id it was opened with
/// and forwards it to LoadPanel, the same id that ClosePanel and DeletePanel later hand to
/// ResManager.
/// </summary>
public delegate void PanelCallBack(int id); //回调函数
/// <summary>
/// The constructor fills the dispatch table, so any instance has every loader registered before
/// OpenPanel can be called on it.
/// </summary>
public class PanelManager : Singleton<PanelManager> {
    /// <summary>
    /// const int aliases of four ModuleID values, each always equal to the member it casts. Because
    /// they are compile-time constants they work where an enum cast cannot, such as case labels in
    /// a switch over a plain int id.
    /// </summary>
    public static class EPanel {
        public const int _EnumPanelPlayerView = (int)ModuleID.PlayVideoUI;
        public const int _EnumPanelPlayerControllerView = (int)ModuleID.PlayProcessUI;
        public const int _EnumPanelQuestionView = (int)ModuleID.QuestionUI;
        public const int _EnumPanelSpellWordView = (int)ModuleID.SpellWordUI;
    }
    /// <summary>
    /// 面板层次
    /// </summary>
    public int PanelLayer = 0;  

    //是否创建在其他Canvas下面
    private bool IsTopCanvas = false;
    /// <summary>
    /// The three flags carry OpenPanel's arguments to LoadPanel across the callback, because a
    /// PanelCallBack only receives the id. They keep their values until the next OpenPanel call
    /// overwrites them.
    /// </summary>
    private bool IsTTopCanvas = false;
    /// <summary>
    /// Filled from OpenPanel's isBottom argument and forwarded as the last argument of
    /// CreateGameObject.
    /// </summary>
    private bool IsBottomCanvas = false;

    /// <summary>
    /// Keyed by panel id. A value becomes a multicast delegate if an id is registered twice. Only
    /// RegisterProcForMessage writes to it, and only from the constructor, so the table does not
    /// change after construction.
    /// </summary>
    private Dictionary<int, PanelCallBack> dicFuncList = new Dictionary<int, PanelCallBack>();  //存储打开面板

    public PanelManager() {
        // Runs before any other member can be used, so OpenPanel never sees an empty table on a
        // constructed instance.
        InitBindingIDToFunc();
    }
    //回调函数装载
    private void RegisterProcForMessage(int id, PanelCallBack Func) {
        // Used only as the out target of TryGetValue; its value is not read.
        PanelCallBack CallBackFunc;
        // A repeat registration combines delegates with +=, so both handlers run in registration
        // order on one OpenPanel. Dictionary.Add would throw ArgumentException for the duplicate
        // key.
        if (dicFuncList.TryGetValue(id, out CallBackFunc)) {
            dicFuncList[id] += Func;
        } else {
            // First registration for an id. A null Func would be stored as is, and OpenPanel's
            // null check covers such an entry.
            dicFuncList.Add(id, Func);
        }
    }

    //将ID与函数绑定在一起
    private void InitBindingIDToFunc() {
        // Each line pairs a ModuleID, cast to int, with its loader. Every id appears exactly once
        // here, so no entry ends up multicast.
        RegisterProcForMessage((int)ModuleID.LoadingUI, LoadingUI);
        RegisterProcForMessage((int)ModuleID.LoadMainUI, LoadMainUI);
        RegisterProcForMessage((int)ModuleID.DownLoadUI, DownLoadUI);
        RegisterProcForMessage((int)ModuleID.BookListUI, BookListUI);
        // 999 is not a ModuleID member, so callers open the error panel with the literal 999. It
        // lies outside the enum's range 0–87 and cannot collide with any member.
        RegisterProcForMessage(999, LoadErrorUI);
        RegisterProcForMessage((int)ModuleID.PlayVideoUI, LoadPlayVideoUI);
        RegisterProcForMessage((int)ModuleID.KeyPanelUI, LoadKeyPanelUI);
        RegisterProcForMessage((int)ModuleID.FamilySockUI, LoadFamilySockUI);
        RegisterProcForMessage((int)ModuleID.LevelUI, LoadLevelUI);
        RegisterProcForMessage((int)ModuleID.MapUI, LoadMapUI);
        RegisterProcForMessage((int)ModuleID.VoiceUI, LoadVoiceUI);
        RegisterProcForMessage((int)ModuleID.SpellWordUI, LoadSpellWordUI);
        RegisterProcForMessage((int)ModuleID.RecordingUI, LoadRecordingUI);
        // The member keeps its spelling VerionUpdateUI, while the loader and its prefab use
        // "Version".
        RegisterProcForMessage((int)ModuleID.VerionUpdateUI, LoadVersionUpdateUI);
        RegisterProcForMessage((int)ModuleID.RecordingListUI, LoadRecordingListUI);
        RegisterProcForMessage((int)ModuleID.PageNumUI, LoadPageNumUI);
        RegisterProcForMessage((int)ModuleID.ShopUI, LoadShopUI);
        RegisterProcForMessage((int)ModuleID.ShopBuyUI, LoadShopBuyUI);
        RegisterProcForMessage((int)ModuleID.EquipmentShowUI, LoadEquipmentShowUI);
        RegisterProcForMessage((int)ModuleID.FallDownUI, LoadFallDownUI);
        RegisterProcForMessage((int)ModuleID.RecommendUI, LoadRecommendUI);
        RegisterProcForMessage((int)ModuleID.HealthyTimeUI, LoadHealthyTimeUI);
        RegisterProcForMessage((int)ModuleID.LevelPromptUI, LoadLevelPromptUI);
        RegisterProcForMessage((int)ModuleID.ReadCompleteUI, LoadReadCompleteUI);
        RegisterProcForMessage((int)ModuleID.BookClassifyUI, LoadBookClassifyUI);
        RegisterProcForMessage((int)ModuleID.NoPassBoxUI, LoadNoPassBoxUI);
        RegisterProcForMessage((int)ModuleID.PassUI, LoadPassUI);
        RegisterProcForMessage((int)ModuleID.ShopBuyPromptUI, LoadShopBuyPromptUI);
        // The PageSliderUI id loads a prefab named "UI_EnhanceScrollView", not one named after the
        // id.
        RegisterProcForMessage((int)ModuleID.PageSliderUI, LoadPageSliderUI);
        RegisterProcForMessage((int)ModuleID.NetErrorUI, LoadNetErrorUI);
        RegisterProcForMessage((int)ModuleID.PKUI, LoadPKUI);
        RegisterProcForMessage((int)ModuleID.PKScoreUI, LoadPKScoreUI);
        RegisterProcForMessage((int)ModuleID.FamilyCenterUI, LoadFamilyCenterUI);
        RegisterProcForMessage((int)ModuleID.BuyDiamondsUI, LoadBuyDiamondsUI);
        RegisterProcForMessage((int)ModuleID.ConfirmBuyUI, LoadConfirmBuyUI);
        RegisterProcForMessage((int)ModuleID.PromptUI, LoadPromptUI);
        RegisterProcForMessage((int)ModuleID.FamilySetUI, LoadFamilySetUI);
        RegisterProcForMessage((int)ModuleID.FamilyMsgUI, LoadFamilyMsgUI);
        RegisterProcForMessage((int)ModuleID.FamilyDownloadUI, LoadFamilyDownloadUI);
        RegisterProcForMessage((int)ModuleID.FamilyEyeUI, LoadFamilyEyeUI);
        RegisterProcForMessage((int)ModuleID.FamilyLanuageUI, LoadFamilyLanuageUI);
        RegisterProcForMessage((int)ModuleID.UpgradeUI, LoadUpgradeUI);
        RegisterProcForMessage((int)ModuleID.ReadNoCompleteUI, LoadReadNoCompleteUI);
        // AboutMeUI, HelpUI and ActivationCodeUI map to loaders with a Family prefix, and their
        // prefabs carry the same prefix.
        RegisterProcForMessage((int)ModuleID.AboutMeUI, LoadFamilyAboutMeUI);
        RegisterProcForMessage((int)ModuleID.HelpUI, LoadFamilyHelpUI);
        RegisterProcForMessage((int)ModuleID.ActivationCodeUI, LoadFamilyActivationCodeUI);
        RegisterProcForMessage((int)ModuleID.PayUI, LoadPayUI);
        RegisterProcForMessage((int)ModuleID.WaitLoadingUI, LoadWaitLoadingUI);
        RegisterProcForMessage((int)ModuleID.ReadTreeUI, LoadReadTreeUI);
        RegisterProcForMessage((int)ModuleID.CoverUI, LoadCoverUI);
        RegisterProcForMessage((int)ModuleID.ReadTreeMapUI, LoadReadTreeMapUI);
        RegisterProcForMessage((int)ModuleID.ReturnStarUI, LoadReturnStarUI);
        RegisterProcForMessage((int)ModuleID.TodayCompleteStateUI, LoadTodayCompleteStateUI);
        RegisterProcForMessage((int)ModuleID.StageUI, LoadStageUI);
        RegisterProcForMessage((int)ModuleID.SchoolReportUI, LoadSchoolReportUI);
        RegisterProcForMessage((int)ModuleID.MyBalanceUI, LoadMyBalanceUI);
        RegisterProcForMessage((int)ModuleID.PayPromptUI, LoadPayPromptUI);
        RegisterProcForMessage((int)ModuleID.FamilyChannelUI, LoadFamilyChannelUI);
        RegisterProcForMessage((int)ModuleID.OpenVIPUI, LoadOpenVIPUI);
        RegisterProcForMessage((int)ModuleID.AllPackageBuyUI, LoadAllPackageBuyUI);
        RegisterProcForMessage((int)ModuleID.SchoolReportNewUI, LoadSchoolReportNewUI);
        RegisterProcForMessage((int)ModuleID.StageProcessUI, LoadStageProcessUI);
        RegisterProcForMessage((int)ModuleID.FamilyReadUI, LoadFamilyReadUI);
        RegisterProcForMessage((int)ModuleID.BuyRecordUI, LoadBuyRecordUI);
        RegisterProcForMessage((int)ModuleID.FamilyRankUI, LoadFamilyRankUI);
        RegisterProcForMessage((int)ModuleID.FamilyTotalRankUI, LoadFamilyTotalRankUI);
        RegisterProcForMessage((int)ModuleID.AwardUI, LoadAwardUI);
        RegisterProcForMessage((int)ModuleID.NoticeUI, LoadNoticeUI);
        RegisterProcForMessage((int)ModuleID.ActivityUI, LoadActivityUI);
        RegisterProcForMessage((int)ModuleID.VideoGuideUI, LoadVideoGuideUI);
        RegisterProcForMessage((int)ModuleID.RegisterPromptUI, LoadRegisterPromptUI);
        // ActiveCodeViewUI (70) maps to LoadActiveCodeUI; the method name drops "View".
        RegisterProcForMessage((int)ModuleID.ActiveCodeViewUI, LoadActiveCodeUI);
        RegisterProcForMessage((int)ModuleID.PlayProcessUI, LoadPlayProcessUI);
        RegisterProcForMessage((int)ModuleID.DubbingUI, LoadDubbingUI);
        RegisterProcForMessage((int)ModuleID.DubbingScoreUI, LoadDubbingScoreUI);
        RegisterProcForMessage((int)ModuleID.DubbingHeighScoreUI, LoadDubbingHeighScoreUI);
        RegisterProcForMessage((int)ModuleID.DubbingListUI, LoadDubbingListUI);
        RegisterProcForMessage((int)ModuleID.DubbingListDetailsUI, LoadDubbingListDetailsUI);
        RegisterProcForMessage((int)ModuleID.DubbingShareUI, LoadDubbingShareUI);
        RegisterProcForMessage((int)ModuleID.QuestionUI, LoadQuestionUI);
        RegisterProcForMessage((int)ModuleID.PageNumMoreUI, LoadPageNumMoreUI);
        RegisterProcForMessage((int)ModuleID.ContactInfoUI, LoadContactInfoUI);
        RegisterProcForMessage((int)ModuleID.TaskUI, LoadTaskUI);
        RegisterProcForMessage((int)ModuleID.UnitUI, LoadUnitUI);
        RegisterProcForMessage((int)ModuleID.UnitScoreUI, LoadUnitScoreUI);
        RegisterProcForMessage((int)ModuleID.BookZIPUI, LoadBookZIPUI);
        RegisterProcForMessage((int)ModuleID.BookZIPDetailUI, LoadBookZIPDetailUI);
        RegisterProcForMessage((int)ModuleID.ReadAchievementUI, LoadReadAchievementUI);
        // Last registration. An id declared in ModuleID but not registered here is silently
        // ignored by OpenPanel.
        RegisterProcForMessage((int)ModuleID.EnglishAchievementUI, LoadEnglishAchievementUI);

    }

    /// <summary>
    /// 加载面板的预制体
    /// </summary>
    /// <param name="id">面板ID</param>
    /// <param name="path">面板预制体名称，需要避免不同查找路径下相同名字的预制体</param>
    /// <returns></returns>
    private GameObject LoadPanel(int id, string path, bool cache=true) {
        // Loaders are private and reachable only through the dictionary that OpenPanel invokes, so
        // the flags read here are always the ones set by the current OpenPanel. No loader in this
        // class passes cache, so it is always true here.
        GameObject window = ResManager.GetInstance().CreateGameObject(id, path, cache, IsTopCanvas, IsTTopCanvas, IsBottomCanvas);
        // Returned unchanged. The loaders pass it straight to AddCompent.
        return window;
    }

    // 打开面板方法，适合大部分的面板打开方式
    public void OpenPanel(int id, bool isTopCanvas = false, bool isTTopCanvas = false, bool isBottom = false) {
        // The flags are stored before the lookup because the callback reads them later through
        // LoadPanel. Because the defaults are false, an open without flags also clears flags left
        // by a previous open. Example: OpenPanel(15, true) sets IsTopCanvas true and the other two
        // false, then LoadShopUI loads "UI_Shop" with those values.
        this.IsTopCanvas = isTopCanvas;
        this.IsTTopCanvas = isTTopCanvas;
        this.IsBottomCanvas = isBottom;
        PanelCallBack CallBackFunc;
        // An id with no entry (anything outside 0–87 other than 999) does nothing and throws
        // nothing, although the three flags have already been overwritten.
        if (dicFuncList.TryGetValue(id, out CallBackFunc)) {
            if (CallBackFunc != null) {
                // Invokes every delegate stored for the id, in registration order. Opening an id
                // again runs its loader again in full, so whether an existing object or component
                // is reused depends on ResManager.CreateGameObject and CompentManager.AddCompent.
                CallBackFunc(id);
            }
        }
    }

    //关闭面板方法，适合大部分的关闭方式：只是将面板隐藏起来，有需要的时候在SetActive(true)
    public void ClosePanel(int id) {
        // The object is fetched by the same id the loader passed to LoadPanel. A null result from
        // ResManager means the call does nothing.
        GameObject window = ResManager.GetInstance().GetGameObject(id);
        if (window != null) {
            // Only deactivates the object, so it stays under its id in ResManager and can be found
            // again by GetGameObject. Releasing it goes through DeletePanel.
            window.SetActive(false);
        }
    }
    // 完全关闭面板
    public void DeletePanel(int id) {
        // Hands the id straight to ResManager.DeleteObj. The dispatch table entry is untouched, so
        // the same id can still be opened again through OpenPanel.
        ResManager.GetInstance().DeleteObj(id);
    }

    //加载Loding界面
    private void LoadingUI(int id) {
        // Every loader below follows the same pattern: a prefab name, LoadPanel with the id from
        // OpenPanel and cache left true, then one view component added to the returned object.
        string path = "UI_Loading";
        GameObject window = LoadPanel(id, path);
        // The component is added after LoadPanel has read the canvas flags, so a nested OpenPanel
        // triggered during AddCompent cannot change the canvas this panel was created under.
        CompentManager.GetInstance().AddCompent<LoadingView>(window);
    }

    //加载主界面
    private void LoadMainUI(int id) {
        string path = "UI_Main";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<MainView>(window);
    }

    //加载下载界面
    private void DownLoadUI(int id) {
        string path = "UI_DownLoad";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<DownLoadView>(window);
    }

    //加载绘本展示界面
    private void BookListUI(int id) {
        string path = "UI_BookList";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<BookListView>(window);
    }

    //加载Error处理界面
    private void LoadErrorUI(int id) {
        // Reached only through id 999. The component attached is ErrorInfoManager, not a View
        // type.
        string path = "UI_Error";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ErrorInfoManager>(window);
    }

    //加载视频播放界面
    private void LoadPlayVideoUI(int id) {
        // This id is also exposed as EPanel._EnumPanelPlayerView (4).
        string path = "UI_PlayVideo";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<PlayVideoView>(window);
    }

    //加载KeyPanel界面
    private void LoadKeyPanelUI(int id) {
        string path = "UI_KeyPanel";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<KeyPanelView>(window);
    }

    //加载家族懒袜界面
    private void LoadFamilySockUI(int id) {
        string path = "UI_FamilySock";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilySockView>(window);
    }

    //加载UI_Level界面
    private void LoadLevelUI(int id) {
        string path = "UI_Level";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<LevelView>(window);
    }

    //加载Map界面
    private void LoadMapUI(int id) {
        string path = "UI_Map";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<MapView>(window);
    }
    //加载VoiceUI界面
    private void LoadVoiceUI(int id) {
        string path = "UI_Voice";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<VoiceView>(window);
    }

    //加载SpellWordUI界面
    private void LoadSpellWordUI(int id) {
        // This id is also exposed as EPanel._EnumPanelSpellWordView (10).
        string path = "UI_SpellWord";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<SpellWordView>(window);
    }

    //加载RecordingUI界面
    private void LoadRecordingUI(int id) {
        string path = "UI_Recording";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<RecordingView>(window);
    }

    //加载VersionUpdate界面
    private void LoadVersionUpdateUI(int id) {
        // The prefab name "UI_VersionUI" does not follow the UI_ plus panel-name pattern, so
        // renaming the prefab means changing this string.
        string path = "UI_VersionUI";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<VersionUpdateView>(window);
    }

    //加载Recording列表界面
    private void LoadRecordingListUI(int id) {
        string path = "UI_RecordingList";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<RecordingListView>(window);
    }
    //加载PageNumUI界面
    private void LoadPageNumUI(int id) {
        string path = "UI_PageNum";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<PageNumView>(window);
    }
    //加载ShopUI界面
    private void LoadShopUI(int id) {
        string path = "UI_Shop";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ShopView>(window);
    }

    //加载ShopBuyUI界面
    private void LoadShopBuyUI(int id) {
        string path = "UI_ShopBuy";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ShopBuyView>(window);
    }

    //加载EquipmentShowUI界面
    private void LoadEquipmentShowUI(int id) {
        string path = "UI_EquipmentShow";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<EquipmentShowView>(window);
    }

    //加载FallDownUI界面
    private void LoadFallDownUI(int id) {
        string path = "UI_FallDown";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FallDownView>(window);
    }

    //加载RecommendUI界面
    private void LoadRecommendUI(int id) {
        string path = "UI_Recommend";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<RecommendView>(window);
    }

    //加载HealthyTimeUI界面
    private void LoadHealthyTimeUI(int id) {
        string path = "UI_HealthyTime";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<HealthyTimeView>(window);
    }

    //加载LevelPromptUI界面
    private void LoadLevelPromptUI(int id) {
        string path = "UI_LevelPrompt";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<LevelPromptView>(window);
    }

    //加载ReadCompleteUI界面
    private void LoadReadCompleteUI(int id) {
        string path = "UI_ReadComplete";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ReadCompleteView>(window);
    }

    //加载BookClassifyUI界面
    private void LoadBookClassifyUI(int id) {
        // The prefab and the component use the spelling "Classifiy", while the enum member is
        // BookClassifyUI.
        string path = "UI_BookClassifiyList";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<BookClassifiyView>(window);
    }

    //加载NoPassBoxUI
    private void LoadNoPassBoxUI(int id) {
        string path = "UI_NoPassBoxPanel";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<NoPassBoxView>(window);
    }

    //加载PassUI
    private void LoadPassUI(int id) {
        // PassUI loads "UI_PassPanel" and attaches MapPassView, a type whose name does not match
        // the id.
        string path = "UI_PassPanel";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<MapPassView>(window);
    }

    //购买提示界面
    private void LoadShopBuyPromptUI(int id) {
        string path = "UI_ShopBuyPrompt";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ShopBuyPromptView>(window);
    }

    //PageSlider界面
    private void LoadPageSliderUI(int id) {
        // The PageSliderUI id (27) creates "UI_EnhanceScrollView" and attaches PageSliderView.
        string path = "UI_EnhanceScrollView";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<PageSliderView>(window);
    }

    //加载 NetError界面
    private void LoadNetErrorUI(int id) {
        string path = "UI_NetError";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<NetErrorView>(window);
    }

    //加载PK界面
    private void LoadPKUI(int id) {
        string path = "UI_PK";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<PKView>(window);
    }

    //加载PKScore界面
    private void LoadPKScoreUI(int id) {
        string path = "UI_PKScore";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<PKScoreView>(window);
    }

    //加载家族中心界面
    private void LoadFamilyCenterUI(int id) {
        string path = "UI_FamilyCenter";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyCenterView>(window);
    }

    //加载購買鑽石界面
    private void LoadBuyDiamondsUI(int id) {
        // Buy-diamonds panel, id 33, declared in the enum before PromptUI (32).
        string path = "UI_BuyDiamonds";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<BuyDiamondsView>(window);
    }

    //加载購買鑽石确认界面
    private void LoadConfirmBuyUI(int id) {
        string path = "UI_ConfirmBuy";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ConfirmBuyView>(window);
    }
    //加载提示界面
    private void LoadPromptUI(int id) {
        string path = "UI_Prompt";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<PromptView>(window);
    }

    //加载家族设置界面
    private void LoadFamilySetUI(int id) {
        string path = "UI_FamilySet";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilySetView>(window);
    }

    //加载家族个人信息界面
    private void LoadFamilyMsgUI(int id) {
        string path = "UI_FamilyMsg";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyMsgView>(window);
    }

    //加载家族语言设置界面
    private void LoadFamilyLanuageUI(int id) {
        string path = "UI_FamilyLanuage";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyLanuageView>(window);
    }

    //加载家族下载设备界面
    private void LoadFamilyDownloadUI(int id) {
        string path = "UI_FamilyDownload";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyDownloadView>(window);
    }

    //加载家族查看设备界面
    private void LoadFamilyEyeUI(int id) {
        string path = "UI_FamilyEye";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyEyeView>(window);
    }

    //加载升级界面
    private void LoadUpgradeUI(int id) {
        string path = "UI_Upgrade";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<UpgradeView>(window);
    }

    //加载未完读界面
    private void LoadReadNoCompleteUI(int id) {
        string path = "UI_ReadNoComplete";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ReadNoCompleteView>(window);
    }

    //加载家族关于我们界面
    private void LoadFamilyAboutMeUI(int id) {
        string path = "UI_FamilyAboutMe";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyAboutMeView>(window);
    }

    //加载家族激活码界面
    private void LoadFamilyActivationCodeUI(int id) {
        string path = "UI_FamilyActivationCode";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyActivationCodeView>(window);
    }

    //加载家族帮助界面
    private void LoadFamilyHelpUI(int id) {
        string path = "UI_FamilyHelp";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyHelpView>(window);
    }

    //加载VIP支付界面
    private void LoadPayUI(int id) {
        // PayUI (45) attaches VIPView; OpenVIPUI further down uses a separate OpenVIPView and
        // prefab.
        string path = "UI_Pay";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<VIPView>(window);
    }

    //加载      WaitLoaing界面
    private void LoadWaitLoadingUI(int id) {
        // Id 46 loads "UI_WaitLoading" with WaitLoadingView.
        string path = "UI_WaitLoading";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<WaitLoadingView>(window);
    }


    //加载阅读树界面
    private void LoadReadTreeUI(int id) {
        string path = "UI_ReadTree";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ReadTreeView>(window);
    }


    //加载封面界面
    private void LoadCoverUI(int id) {
        string path = "UI_Cover";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<CoverView>(window);
    }


    //加载阅读树地图界面
    private void LoadReadTreeMapUI(int id) {
        string path = "UI_ReadTreeMap";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ReadTreeMapView>(window);
    }

    //加载返回星星界面
    private void LoadReturnStarUI(int id) {
        string path = "UI_ReturnStar";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ReturnStarView>(window);
    }

    //加载本日完读界面
    private void LoadTodayCompleteStateUI(int id) {
        string path = "UI_TodayCompleteState";
        GameObject window = LoadPanel(id, path);
        // The component type is TodayCompleteView, without the "State" that the id, method and
        // prefab names carry.
        CompentManager.GetInstance().AddCompent<TodayCompleteView>(window);
    }


    //加载UI_Stage界面
    private void LoadStageUI(int id) {
        string path = "UI_Stage";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<StageView>(window);
    }

    //加载学习报告界面
    private void LoadSchoolReportUI(int id) {
        string path = "UI_SchoolReport";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<SchoolReportView>(window);
    }

    //加载我的余额界面
    private void LoadMyBalanceUI(int id) {
        string path = "UI_MyBalance";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<MyBalanceView>(window);
    }

    //加载支付提示界面
    private void LoadPayPromptUI(int id) {
        string path = "UI_PayPrompt";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<PayPromptView>(window);
    }

    //加载更换渠道界面
    private void LoadFamilyChannelUI(int id) {
        string path = "UI_FamilyChannel";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyChannelView>(window);
    }

    //加载开通VIPvip界面
    private void LoadOpenVIPUI(int id) {
        string path = "UI_OpenVIP";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<OpenVIPView>(window);
    }

    //单个绘本购买 加载界面
    private void LoadAllPackageBuyUI(int id) {
        string path = "UI_AllPackageBuy";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<AllPackageBuyView>(window);
    }

    //加载学习报告界面界面
    private void LoadSchoolReportNewUI(int id) {
        // Separate prefab and component from LoadSchoolReportUI (id 53). Both ids stay registered
        // and each creates its own object.
        string path = "UI_SchoolReportNew";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<SchoolReportNewView>(window);
    }


    //加载阶段进度界面
    private void LoadStageProcessUI(int id) {
        string path = "UI_StageProcess";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<StageProcessView>(window);
    }

    //家庭阅读
    private void LoadFamilyReadUI(int id) {
        string path = "UI_FamilyRead";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyReadView>(window);
    }

    //加载交易记录界面
    private void LoadBuyRecordUI(int id) {
        // The BuyRecordUI id (62) loads a Family-prefixed prefab and attaches FamilyBuyRecordView.
        string path = "UI_FamilyBuyRecord";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyBuyRecordView>(window);
    }


    //加载 UI_FamilyRank界面
    private void LoadFamilyRankUI(int id) {
        // Id 64, declared in the enum before FamilyTotalRankUI (63), but registered and loaded
        // independently of it.
        string path = "UI_FamilyRank";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyRankView>(window);
    }


    //加载 UI_TotalRank界面
    private void LoadFamilyTotalRankUI(int id) {
        // Id 63 loads "UI_FamilyTotalRank" with FamilyTotalRankView.
        string path = "UI_FamilyTotalRank";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<FamilyTotalRankView>(window);
    }


    //加载 UI_Award界面
    private void LoadAwardUI(int id) {
        string path = "UI_Award";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<AwardView>(window);
    }

    //加载 UI_Notice界面
    private void LoadNoticeUI(int id) {
        string path = "UI_Notice";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<NoticeView>(window);
    }

    //加载 UI_Activity界面
    private void LoadActivityUI(int id) {
        string path = "UI_Activity";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ActivityView>(window);
    }

    /// <summary>
    /// VideoGuideUI, id 68; same load pattern as above.
    /// </summary>
    private void LoadVideoGuideUI(int id) {
        string path = "UI_VideoGuide";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<VideoGuideView>(window);
    }

    /// <summary>
    /// RegisterPromptUI, id 69.
    /// </summary>
    private void LoadRegisterPromptUI(int id) {
        string path = "UI_RegisterPrompt";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<RegisterPromptView>(window);
    }

    private void LoadActiveCodeUI(int id) {
        // ActiveCodeViewUI (70) creates the "UI_ActiveCodeBuy" prefab and attaches ActiveCodeView.
        string path = "UI_ActiveCodeBuy";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ActiveCodeView>(window);
    }

    /// <summary>
    /// PlayProcessUI (71), also exposed as EPanel._EnumPanelPlayerControllerView.
    /// </summary>
    private void LoadPlayProcessUI(int id) {
        string path = "UI_PlayProcess";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<PlayProcessView>(window);
    }


    /// <summary>
    /// This and the next five loaders serve the Dubbing ids 72 through 77, each with its own prefab
    /// and view type.
    /// </summary>
    private void LoadDubbingUI(int id) {
        string path = "UI_Dubbing";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<DubbingView>(window);
    }


    private void LoadDubbingScoreUI(int id) {
        string path = "UI_DubbingScore";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<DubbingScoreView>(window);
    }


    /// <summary>
    /// The names keep the spelling "Heigh" in the prefab, the component and the enum member alike.
    /// </summary>
    private void LoadDubbingHeighScoreUI(int id) {
        string path = "UI_DubbingHeighScore";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<DubbingHeighScoreView>(window);
    }

    private void LoadDubbingListUI(int id) {
        string path = "UI_DubbingList";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<DubbingListView>(window);
    }


    private void LoadDubbingListDetailsUI(int id) {
        string path = "UI_DubbingListDetails";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<DubbingListDetailsView>(window);
    }

    private void LoadDubbingShareUI(int id) {
        string path = "UI_DubbingShare";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<DubbingShareView>(window);
    }

    /// <summary>
    /// QuestionUI (78), also exposed as EPanel._EnumPanelQuestionView.
    /// </summary>
    private void LoadQuestionUI(int id) {
        string path = "UI_Question";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<QuestionView>(window);
    }
    /// <summary>
    /// Uses the same component type as LoadPageNumUI; only the prefab differs, so ids 14 and 79
    /// each get a PageNumView on different objects.
    /// </summary>
    private void LoadPageNumMoreUI(int id) {
        string path = "UI_PageNumMore";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<PageNumView>(window);
    }

    private void LoadContactInfoUI(int id) {
        // ContactInfoUI, id 80.
        string path = "UI_ContactInfo";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<ContactInfoView>(window);
    }

    //加载 UI_Task界面
    private void LoadTaskUI(int id) {
        string path = "UI_Task";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<TaskView>(window);
    }

    //加载 UI_Unit界面
    private void LoadUnitUI(int id) {
        string path = "UI_Unit";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<UnitView>(window);
    }

    /// <summary>
    /// UnitScoreUI, id 83; LoadUnitUI above handles id 82 with a separate prefab.
    /// </summary>
    private void LoadUnitScoreUI(int id) {
        string path = "UI_UnitScore";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<UnitScoreView>(window);
    }


    private void LoadBookZIPUI(int id) {
        string path = "UI_BookZIP";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<BookZIPView>(window);
    }

    private void LoadBookZIPDetailUI(int id) {
        // The prefab name ends in "Details", while the id and the component use "Detail".
        string path = "UI_BookZIPDetails";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<BookZIPDetailView>(window);
    }

    /// <summary>
    /// ReadAchievementUI (86) attaches AchievementView, which has no "Read" in its name.
    /// </summary>
    private void LoadReadAchievementUI(int id) {
        string path = "UI_ReadAchievement";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<AchievementView>(window);
    }


    /// <summary>
    /// Last loader, for id 87, the highest ModuleID value.
    /// </summary>
    private void LoadEnglishAchievementUI(int id) {
        string path = "UI_EnglishAchievement";
        GameObject window = LoadPanel(id, path);
        CompentManager.GetInstance().AddCompent<EnglishAchievementView>(window);
    }
}
