/*
 * Holds values that many screens read without passing them around: version, scene, book-kind and
 * resource-path strings, and every server endpoint as a static string joined once onto one root.
 * It also keeps writable fields that carry the current user, book, lists and flags from scene to
 * scene. Static initializers run in text order, so BASE_URL has to stay above every field that
 * adds to it. The root is read a single time, when the class is first touched, and the readonly
 * URLs keep that value for the rest of the run.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// 全局变量: the app's constants and the state its screens share.
/// The web API lives at the setting APP_SERVER_URL (default http://127.0.0.1:8080/); every URL below is built on it.
/// </summary>
public static class GlobalVars {
    //==========版本==========
    public static readonly string APP_VERSION = "1.0.0";
    public static readonly string VERSION_CODE = "100";
    public static readonly string MARK = "v";

    //==========服务器地址==========
    public static readonly string BASE_URL = ServerUrl();
    /// <summary>
    /// Static fields are set in text order, so BASE_URL already holds its value when this line
    /// runs. If ACCOUNTBASE_URL moved above it, it would read null and every URL built on it would
    /// lose its root. Only CHECKTOKEN and LOGINURL are built on ACCOUNTBASE_URL, so giving it a
    /// different root would move just those two.
    /// </summary>
    public static readonly string ACCOUNTBASE_URL = BASE_URL;

    //==========请求头==========
    public static readonly string TokenParam = "token";
    public static readonly string LanuageParam = "language";
    /// <summary>
    /// AUTH_TOKEN stays empty until something assigns it, so code that reads it before then gets an
    /// empty string, not null.
    /// </summary>
    public static string AUTH_TOKEN = string.Empty;
    /// <summary>
    /// TOKEN_TIMEOUT has no initializer, so it is 0f until it is set.
    /// </summary>
    public static float TOKEN_TIMEOUT;

    //==========网络请求==========
    public static int WWW_LIMIT = 5;
    /// <summary>
    /// WWW_LIMIT and WWW_TIMEOUT are not readonly, so any code can change them at run time and
    /// every later reader sees the new value.
    /// </summary>
    public static int WWW_TIMEOUT = 10;
    public static readonly string TIMEOUT_TIP = "网络连接超时";
    /// <summary>
    /// A local path with this prefix becomes a file URL, which AudioManager.ServerAudio loads as
    /// well as http addresses.
    /// </summary>
    public static readonly string LOCAL_FILE_STARTWITH = "file://";

    //==========账号==========
    public static readonly string CHECKTOKEN = ACCOUNTBASE_URL + "api/v1/checkToken";
    /// <summary>
    /// LOGINURL points to an html page under v1, not an api endpoint. CHECKTOKEN also uses a
    /// lowercase v1 where the rest use V3. Both paths are kept exactly as written.
    /// </summary>
    public static readonly string LOGINURL = ACCOUNTBASE_URL + "html/v1/login.html";
    public static readonly string ACTIVELOGIN_URL = BASE_URL + "api/V3/user/activeLogin";
    public static readonly string USERDATA_URL = BASE_URL + "api/V3/user/userData";
    public static readonly string DEFAULTCHILD_URL = BASE_URL + "api/V3/user/defaultChild";
    public static readonly string ACTIVATIONCODE_URL = BASE_URL + "api/V3/user/activationCode";
    public static readonly string GETACCOUNTDETAILURL = BASE_URL + "api/V3/user/getAccountDetail";

    //==========应用==========
    public static readonly string VERSION_URL = BASE_URL + "api/V3/app/version";
    public static readonly string CHECKH5STATE_URL = BASE_URL + "api/V3/app/checkH5State";
    public static readonly string CHANNEL_URL = BASE_URL + "api/V3/app/channel";
    public static readonly string HIDEMESSAGE = BASE_URL + "api/V3/app/hideMessage";
    public static readonly string APPDEBUG = BASE_URL + "api/V3/app/appDebug";
    public static readonly string SAVEAPPDEBUG = BASE_URL + "api/V3/app/saveAppDebug";
    public static readonly string UPLOAD_SCREENSHOT = BASE_URL + "api/V3/app/uploadScreenshot";

    //==========首页==========
    public static readonly string ACTIVITY_URL = BASE_URL + "api/V3/index/activity";
    public static readonly string USERHELP_URL = BASE_URL + "api/V3/index/userHelp";
    public static readonly string REGISTERPROMPT_URL = BASE_URL + "api/V3/index/registerPrompt";

    //==========书==========
    public static readonly string GETBOOK_URL = BASE_URL + "api/V3/book/getBook";
    public static readonly string GETBOOKAUDIO = BASE_URL + "api/V3/book/getBookAudio";
    public static readonly string GETBOOKICON_URL = BASE_URL + "api/V3/book/getBookIcon";
    public static readonly string CHECKDOWNLOADBOOK_URL = BASE_URL + "api/V3/book/checkDownloadBook";
    public static readonly string DOWNLOADBOOKURL = BASE_URL + "api/V3/book/downloadBook";
    public static readonly string GETKEYCODE_URL = BASE_URL + "api/V3/book/getKeyCode";

    //==========阅读==========
    public static readonly string READFINISH = BASE_URL + "api/V3/read/readFinish";
    public static readonly string PAGEFINISH = BASE_URL + "api/V3/read/pageFinish";
    public static readonly string READTIME = BASE_URL + "api/V3/read/readTime";
    public static readonly string READPROCESS_URL = BASE_URL + "api/V3/read/readProcess";
    public static readonly string READENDAWARD_URL = BASE_URL + "api/V3/read/readEndAward";
    public static readonly string GETSTAGEBOOK_URL = BASE_URL + "api/V3/read/getStageBook";
    public static readonly string SAVESTAGEBOOK_URL = BASE_URL + "api/V3/read/saveStageBook";
    /// <summary>
    /// saveStageBook2 is a separate endpoint from SAVESTAGEBOOK_URL, not another name for the same
    /// address.
    /// </summary>
    public static readonly string SAVESTAGEBOOK_URL2 = BASE_URL + "api/V3/read/saveStageBook2";
    public static readonly string SAVESCOREURL = BASE_URL + "api/V3/read/saveScore";
    public static readonly string SAVERECORDSURL = BASE_URL + "api/V3/read/saveRecords";
    public static readonly string GETNEWREADINGURL = BASE_URL + "api/V3/read/getNewReading";
    public static readonly string GETREADINGFORINDEXURL = BASE_URL + "api/V3/read/getReadingForIndex";
    public static readonly string GETREADINGRECORDSURL = BASE_URL + "api/V3/read/getReadingRecords";
    public static readonly string GETTABINFO_URL = BASE_URL + "api/V3/read/getTabInfo";
    public static readonly string PREDICTBOOKSTAR_URL = BASE_URL + "api/V3/read/predictBookStar";
    public static readonly string SAVEUNITRECORDS_URL = BASE_URL + "api/V3/read/saveUnitRecords";
    public static readonly string GETUNITRECORDS_URL = BASE_URL + "api/V3/read/getUnitRecords";
    public static readonly string SHOWREADINFO = BASE_URL + "api/V3/read/showReadInfo";
    public static readonly string SHOWENGLISHBOOKLIST = BASE_URL + "api/V3/read/showEnglishBookList";

    //==========录音/配音==========
    public static readonly string GETUSERRECORDAUDIO = BASE_URL + "api/V3/record/getUserRecordAudio";
    public static readonly string DELETEAUDIO = BASE_URL + "api/V3/record/deleteAudio";
    public static readonly string UPLOAD_AUDIO_URL = BASE_URL + "api/V3/record/uploadAudio";
    public static readonly string GETDUBBINGLIST_URL = BASE_URL + "api/V3/dubbing/getDubbingList";
    public static readonly string DELETEDUBBING_URL = BASE_URL + "api/V3/dubbing/deleteDubbing";
    public static readonly string GETDETAILSINFO_URL = BASE_URL + "api/V3/dubbing/getDetailsInfo";
    public static readonly string SAVEZIP_URL = BASE_URL + "api/V3/dubbing/saveZip";
    public static readonly string DUBBINGSHARE_URL = BASE_URL + "api/V3/dubbing/dubbingShare";
    /// <summary>
    /// SHAREAWARD_URL sits under share/, not dubbing/, even though it is listed with the dubbing
    /// endpoints.
    /// </summary>
    public static readonly string SHAREAWARD_URL = BASE_URL + "api/V3/share/shareAward";

    //==========AI==========
    public static readonly string SETSCORE_URL = BASE_URL + "api/V3/ai/setScore";

    //==========地图/关卡==========
    public static readonly string GETLEVELLIST_URL = BASE_URL + "api/V3/game/getLevelList";
    public static readonly string GETMAP_URL = BASE_URL + "api/V3/game/getMap";
    public static readonly string GETMAPPANEL = BASE_URL + "api/V3/game/getMapPanel";
    public static readonly string BATTLE_URL = BASE_URL + "api/V3/game/battle";
    public static readonly string FALLDOWNURL = BASE_URL + "api/V3/game/fallDown";

    //==========商店==========
    public static readonly string GETPROPLIST = BASE_URL + "api/V3/shop/getPropList";
    public static readonly string GETSHOPBUY = BASE_URL + "api/V3/shop/getShopBuy";
    public static readonly string GETUSERDRESS = BASE_URL + "api/V3/shop/getUserDress";
    public static readonly string GETUSERPACK = BASE_URL + "api/V3/shop/getUserPack";
    public static readonly string DRESSPROPS = BASE_URL + "api/V3/shop/dressProps";

    //==========购买/支付==========
    public static readonly string DEERMONEY_URL = BASE_URL + "api/V3/buy/deerMoney";
    public static readonly string EXCHANGEACTIVECODE_URL = BASE_URL + "api/V3/buy/exchangeActiveCode";
    /// <summary>
    /// The two order endpoints sit under api/V3/order, not under buy/ like the two lines above
    /// them.
    /// </summary>
    public static readonly string CREATEORDER_URL = BASE_URL + "api/V3/order/createOrder";
    public static readonly string CREATE_DIYORDER_URL = BASE_URL + "api/V3/order/createDiyOrder";

    //==========阅读计划==========
    public static readonly string READTREELIST_URL = BASE_URL + "api/V3/readplan/readTreeList";
    public static readonly string READTREEMAP_URL = BASE_URL + "api/V3/readplan/readTreeMap";
    public static readonly string NEWRECOMMENDREADPLAN_URL = BASE_URL + "api/V3/readplan/newRecommendReadPlan";
    public static readonly string WANT_URL = BASE_URL + "api/V3/readplan/want";
    public static readonly string TODAYCOMPLETESTATE_URL = BASE_URL + "api/V3/readplan/todayCompleteState";
    public static readonly string GETNOREADPLAN_URL = BASE_URL + "api/V3/readplan/getNoReadPlan";
    public static readonly string GETRECOMMEDPLAN_URL = BASE_URL + "api/V3/readplan/getRecommedPlan";
    public static readonly string GETRECOMMENDPLANONMAP_URL = BASE_URL + "api/V3/readplan/getRecommendPlanOnMap";
    public static readonly string GETGIFTBOXLISTONMAPURL = BASE_URL + "api/V3/readplan/getGiftBoxListOnMap";
    public static readonly string GETOPENGIFTBOXURL = BASE_URL + "api/V3/readplan/getOpenGiftBox";
    public static readonly string GETGIFTBOXLISTONPLANURL = BASE_URL + "api/V3/readplan/getGiftBoxListOnPlan";
    public static readonly string GETOPENGIFTBOXONPLANURL = BASE_URL + "api/V3/readplan/getOpenGiftBoxOnPlan";

    //==========任务/排行==========
    public static readonly string GETTASK_URL = BASE_URL + "api/V3/task/getTask";
    public static readonly string GETTASKRESULT_URL = BASE_URL + "api/V3/task/getTaskResult";
    public static readonly string GETTODAYYASKONINDEXURL = BASE_URL + "api/V3/task/getTodayTaskOnIndex";
    public static readonly string GETRANKFORBOOKURL = BASE_URL + "api/V3/rank/getRankForBook";
    public static readonly string GETRANKFORALLURL = BASE_URL + "api/V3/rank/getRankForAll";

    //==========家长中心==========
    public static readonly string ABOUTME_URL = BASE_URL + "api/V3/family/aboutMe";
    public static readonly string HELP_URL = BASE_URL + "api/V3/family/help";
    public static readonly string MSG_URL = BASE_URL + "api/V3/family/msg";
    public static readonly string MSGDELETE_URL = BASE_URL + "api/V3/family/msgDelete";
    public static readonly string FAMILYEYE_URL = BASE_URL + "api/V3/family/eye";
    public static readonly string FAMILYEYESET_URL = BASE_URL + "api/V3/family/eyeSet";
    public static readonly string LANGUAGESET_URL = BASE_URL + "api/V3/family/languageSet";
    public static readonly string NETWORKSET_URL = BASE_URL + "api/V3/family/networkSet";
    public static readonly string GETGRAPHICALKEYCODE_URL = BASE_URL + "api/V3/family/getGraphicalKeyCode";
    public static readonly string CHECKGRAPHICALKEYCODE_URL = BASE_URL + "api/V3/family/checkGraphicalKeyCode";

    //==========网页==========
    public static readonly string FAMILYURL = BASE_URL + "html/v3/family/views/index.html";
    /// <summary>
    /// The web pages use a lowercase html/v3 path, unlike the api/V3 endpoints.
    /// </summary>
    public static readonly string VIDEOURL = BASE_URL + "html/v3/video/views/index.html";
    public static readonly string CUSTOMERSERVICEURL = BASE_URL + "html/v3/family/views/customer_service.html";

    //==========场景==========
    public static readonly string START_SCENE = "Start";
    public static readonly string SCANNER_SCENE = "Scanner";
    public static readonly string PACKAGE_SCENE = "Package";
    public static readonly string MAP_SCENE = "Map";
    public static readonly string TextRead_SCENE = "TextRead";
    public static readonly string AI_SCENE = "AI";
    public static readonly string LOADING_SCENE = "Loading";
    /// <summary>
    /// CurLoadScene is the only writable field in this section and stays null until assigned. Scene
    /// names are compared as exact, case-sensitive text.
    /// </summary>
    public static string CurLoadScene;

    //==========书的类型 (book_feature; case labels, so const)==========
    public const string AUDIOREAD = "audioread";
    public const string VIDEOREAD = "videoread";
    public const string QUALITYREAD = "qualityread";
    public const string NEWQUALITYREAD = "newqualityread";
    /// <summary>
    /// GetNewQualityType checks for this value alone, so a book whose feature is NEWQUALITYREAD
    /// does not count as the new mode.
    /// </summary>
    public const string NEWQUALITYREAD3 = "newqualityread3";
    public const string DUBBING = "dubbing";
    public const string UNITREAD = "unitread";
    /// <summary>
    /// TEXTREAD and INTERSCTREAD are static readonly rather than const, so unlike the kinds above
    /// they cannot be switch case labels. They can only be compared with == or Equals.
    /// </summary>
    public static readonly string TEXTREAD = "textread";
    public static readonly string INTERSCTREAD = "interactread";

    //==========本地音频 (Resources 路径前缀)==========
    public static readonly string GUILDAUDIO = "Audio/Guild/";
    /// <summary>
    /// Each prefix ends in '/', so adding a clip name gives a Resources path with no extension:
    /// GUILDAUDIO + "name" is "Audio/Guild/name", the form AudioManager.LocalAudio loads.
    /// </summary>
    public static readonly string READTREE = "Audio/ReadTree/";
    public static readonly string SPELLWORDAUDIO = "Audio/SpellWord/";

    //==========大雁鹭动画==========
    public static readonly string DAYANLU_DEFAULT = "default";
    public static readonly string DAYANLU_SUCCESS = "success";
    /// <summary>
    /// The field name and its value differ here: DAYANLU_NO holds "fail".
    /// </summary>
    public static readonly string DAYANLU_NO = "fail";
    public static readonly string DAYANLU_RAISEHAND = "raisehands";
    public static readonly string DAYANLU_PUTDOWN = "putdown";

    //==========阅读事件/地图来源==========
    public static readonly string EVENT_PAGETURN = "pageturn";
    public static readonly string MAPGAMEFROM = "game";
    public static readonly string MAPLEVELFROM = "level";

    //==========阅读器==========
    public static readonly Color DisabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    /// <summary>
    /// VOICE_TIMEOUT starts at 10f and is not readonly, so it can be changed for the rest of the
    /// session.
    /// </summary>
    public static float VOICE_TIMEOUT = 10f;

    //==========共享状态==========
    public static UserData UserDatas;
    /// <summary>
    /// currReadBook is null until a book is assigned, and GetNewQualityType tests for null before
    /// it reads feature.
    /// </summary>
    public static BookObject currReadBook;
    /// <summary>
    /// AIBookDataManager.AIDownLoadZIP compares BookId with each bookList entry's book_id. A null
    /// or unmatched id falls back to the first entry.
    /// </summary>
    public static string BookId;
    public static string GroupBookId;
    /// <summary>
    /// BookLayer starts at 1, not 0.
    /// </summary>
    public static int BookLayer = 1;
    /// <summary>
    /// bookList is null until assigned. It must hold at least one edition before AIDownLoadZIP
    /// runs, because that method falls back to bookList[0].
    /// </summary>
    public static JArray bookList;
    public static JArray levelBookList;
    public static JArray recordList;
    /// <summary>
    /// CameraDevice_Idx has no initializer and starts at 0.
    /// </summary>
    public static int CameraDevice_Idx;
    public static bool CameraIsShow = true;    // the scanner shows its camera picture from the start
    /// <summary>
    /// Among the flags from here to the end of the section, only CameraIsShow and IsCN start true;
    /// every other flag starts false.
    /// </summary>
    public static bool FileInit;
    public static bool GuideInit;
    public static bool ReadPlanPromptInit;
    public static bool IsAppDebug;
    /// <summary>
    /// IsCN is separate from Localization.CurrentLanguage, which lives in PlayerPrefs, and nothing
    /// in this class keeps the two in step.
    /// </summary>
    public static bool IsCN = true;
    public static bool IsEnglishRead;
    public static bool IsFristEntryMap;
    public static bool IsGroupPackage;
    public static bool IsHideH5;
    public static bool IsNormalEnd;
    public static bool IsOpenMagic;
    public static bool IsPlayListSockAudio;
    /// <summary>
    /// All of this state is public and static and lasts as long as the app. Nothing in this class
    /// resets it between books or users.
    /// </summary>
    public static bool IsShowBookList;

    /// <summary>
    /// 新精读模式是否开启
    /// </summary>
    public static bool GetNewQualityType() {
        // For example, a feature of "newqualityread3" gives true. A feature of "newqualityread",
        // or a null currReadBook, gives false, and in the null case the && stops before feature is
        // read.
        return currReadBook != null && currReadBook.feature == NEWQUALITYREAD3;
    }

    /// <summary>
    /// 音频书调试: 页面立即结束
    /// </summary>
    public static bool GetAudioReadType() {
        //调试开关: 关
        return false;
    }

    /// <summary>
    /// 视频书调试: 页面立即结束
    /// </summary>
    public static bool GetVideoReadType() {
        //调试开关: 关
        return false;
    }

    /// <summary>
    /// Runs once, while BASE_URL is initialized on first use of the class, so later changes to the
    /// environment variable have no effect.
    /// </summary>
    private static string ServerUrl() {
        string url = Environment.GetEnvironmentVariable("APP_SERVER_URL");
        // An unset or empty variable falls back to the built-in local address. A value made only
        // of spaces is not empty, so it is used as it is.
        if (string.IsNullOrEmpty(url)) {
            url = "http://127.0.0.1:8080/";
        }
        // Adds a trailing slash when one is missing, so BASE_URL + "api/V3/..." joins cleanly. A
        // root given as ".../app" becomes ".../app/", and one that already ends in "/" is left
        // unchanged.
        return url.EndsWith("/") ? url : url + "/";
    }
}
