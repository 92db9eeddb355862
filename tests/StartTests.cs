/*
 * Drives the start scene through login. The constructor clears the auth token and answers the
 * H5-state, version, debug, token-check, user and default-child URLs, so by default a start
 * reaches the scanner or the login page. Each test changes one of these replies or seeds a saved
 * login with SaveToken. It then calls Start and runs frames until a web page shows a URL, a panel
 * appears or the scanner scene is active. Page messages are fed in with
 * UniWebView.SimulateMessage, Android calls are checked in EngineHost.AndroidLog, and the requests
 * the stub server saw show which path the login took.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Issue 5: the start scene (StartView): H5 switch, version check and login; the loading scene; logout.
public class StartTests {
    /// <summary>
    /// is_update 0 lets the start go on to login. Update(md5) below builds the is_update 1 reply.
    /// </summary>
    const string NoUpdate = "{\"errorcode\":0,\"info\":{\"is_update\":0,\"version_code\":\"100\",\"down_url\":\"\",\"md5\":\"\"}}";
    /// <summary>
    /// A non-VIP user with has_child "1". The no-child test swaps it to "0".
    /// </summary>
    const string User = "{\"errorcode\":0,\"info\":{\"user_money\":\"20\",\"vip_expired\":\"\",\"is_vip\":\"0\",\"user_network\":\"1\","
        + "\"user_eye_model_time\":\"0\",\"user_notify_status\":\"0\",\"has_child\":\"1\",\"channel_status\":1}}";
    /// <summary>
    /// The default child. Its nickname, child_id "7" and upgrade_star_read_num 4 are read back as
    /// UserDatas.Name, ChildId and UserCurProcess.
    /// </summary>
    const string Child = "{\"errorcode\":0,\"info\":{\"child_id\":\"7\",\"nickname\":\"Mia\",\"birthday\":\"2019-05-01\",\"sex\":\"2\",\"avatar\":\"\","
        + "\"child_level\":2,\"upgrade_star_total_num\":10,\"upgrade_star_read_num\":4,\"total_read_zip\":3,\"total_read_day\":2,"
        + "\"total_read_min\":25,\"today_read_min\":5,\"lead_child_num\":\"1\"}}";
    /// <summary>
    /// The login page's message after a login: tokens a1 and r1 with their lifetimes and
    /// hasChild=1.
    /// </summary>
    const string Login = "uniwebview://login?access_token=a1&access_token_expires=7200&refresh_token=r1&refresh_token_expires=2592000&hasChild=1";

    public StartTests() {
        TestApp.Fresh();
        GlobalVars.AUTH_TOKEN = string.Empty;   // the app starts without one
        GlobalVars.IsHideH5 = false;
        EngineHost.SceneBuilder = Scenes.Build;
        // Status 0 here; the hidden-H5 test replaces it with status 1.
        TestApp.Reply(GlobalVars.CHECKH5STATE_URL, "{\"errorcode\":0,\"info\":{\"status\":0}}");
        TestApp.Reply(GlobalVars.VERSION_URL, NoUpdate);
        TestApp.Reply(GlobalVars.APPDEBUG, "{\"errorcode\":0,\"info\":{\"status\":0}}");
        TestApp.Reply(GlobalVars.CHECKTOKEN, "{\"errorcode\":0}");
        TestApp.Reply(GlobalVars.USERDATA_URL, User);
        TestApp.Reply(GlobalVars.DEFAULTCHILD_URL, Child);
    }

    /// <summary>
    /// The last shown web view, or null once every view is closed.
    /// </summary>
    static UniWebView Page => UniWebView.LiveViews.LastOrDefault(v => v.Shown);
    /// <summary>
    /// A page counts only when its URL is the given one followed by a query string, so another path
    /// that merely starts the same way does not match.
    /// </summary>
    static bool Shows(string url) => Page != null && Page.Url.StartsWith(url + "?");
    static bool InScene(string name) => SceneManager.GetActiveScene().name == name;
    static GameObject Panel(int id) => ResManager.GetInstance().GetGameObject(id);
    static bool Shown(int id) => Panel(id) != null && Panel(id).activeInHierarchy;
    static void Tap(int id, string path) => EngineHost.Tap(Panel(id).transform.Find(path).gameObject);
    /// <summary>
    /// The Desc text of panel 32, where the failed-login and download-error prompts are read.
    /// </summary>
    static string PromptText => Panel(32).transform.Find("Desc").GetComponent<Text>().text;

    /// <summary>
    /// Only asks for the scene; the tests then run frames to let it load.
    /// </summary>
    static void Start() => SceneManager.LoadScene(GlobalVars.START_SCENE);

    static void SaveToken(int accessAge, int refreshAge) {
        // Ages are subtracted from GetSysTime. For example, accessAge 7000 against the 7200
        // lifetime leaves 200 before the access token expires.
        long now = MethodManager.Instance.GetSysTime();
        PlayerPrefs.SetString("access_token", "a0");
        PlayerPrefs.SetString("refresh_token", "r0");
        PlayerPrefs.SetInt("access_token_expires", 7200);
        PlayerPrefs.SetInt("refresh_token_expires", 2592000);
        // The save times are stored as strings, not ints.
        PlayerPrefs.SetString("token_time", (now - accessAge).ToString());
        PlayerPrefs.SetString("reToken_time", (now - refreshAge).ToString());
    }

    [Fact]
    public void WithoutATokenTheLoginPageOpensAndALoginLoadsTheUserAndGoesToTheScanner() {
        Start();
        TestApp.RunUntil(() => Shows(GlobalVars.LOGINURL));
        // The version check names the asset build it wants, here "android".
        Assert.Equal("android", TestApp.Seen(GlobalVars.VERSION_URL).Fields["app_assetbundle"]);

        // The test expects SimulateMessage to return 1.
        Assert.Equal(1, UniWebView.SimulateMessage(Login));
        // The login page is closed as soon as the login message arrives.
        Assert.Null(Page);
        TestApp.RunUntil(() => InScene(GlobalVars.SCANNER_SCENE));
        Assert.Equal("a1", PlayerPrefs.GetString("access_token"));
        Assert.Equal("r1", PlayerPrefs.GetString("refresh_token"));
        Assert.Equal(2592000, PlayerPrefs.GetInt("refresh_token_expires"));
        // The user request already uses the new access token a1 in the TokenParam header.
        Assert.Equal("a1", TestApp.Seen(GlobalVars.USERDATA_URL).Headers[GlobalVars.TokenParam]);
        Assert.NotNull(TestApp.Seen(GlobalVars.DEFAULTCHILD_URL));
        Assert.Equal(20, GlobalVars.UserDatas.UserGold);
        Assert.False(GlobalVars.UserDatas.IsVip);
        Assert.Equal("Mia", GlobalVars.UserDatas.Name);
        // 4 matches upgrade_star_read_num in Child.
        Assert.Equal(4, GlobalVars.UserDatas.UserCurProcess);
        Assert.NotNull(TestApp.Seen(GlobalVars.APPDEBUG));   // by way of the loading scene
    }

    [Theory]
    [InlineData(60, 60, "api/v1/checkToken")]               // valid: checked on the server
    [InlineData(7000, 7000, "api/v1/refreshToken")]         // access token within 10 minutes of expiry: refreshed
    [InlineData(2600, 2592000 - 86000, null)]               // refresh token within a day of expiry: log in again
    public void ASavedTokenIsCheckedOrRefreshedOrLeadsToTheLoginPage(int accessAge, int refreshAge, string call) {
        // The refresh reply is written for every case but only used by the second. Its
        // access_token a2 then replaces a0.
        TestApp.Reply(GlobalVars.ACCOUNTBASE_URL + "api/v1/refreshToken", "{\"access_token\":\"a2\",\"expires_in\":7200}");
        SaveToken(accessAge, refreshAge);
        Start();
        // A null call means neither endpoint is used: the login page opens and no token check is
        // made.
        if (call == null) {
            TestApp.RunUntil(() => Shows(GlobalVars.LOGINURL));
            Assert.Null(TestApp.Seen(GlobalVars.CHECKTOKEN));
            return;
        }
        TestApp.RunUntil(() => InScene(GlobalVars.SCANNER_SCENE));
        StubRequest seen = TestApp.Seen(GlobalVars.ACCOUNTBASE_URL + call);
        // Each endpoint gets exactly one field: a0 for checkToken, r0 for refreshToken.
        Assert.Equal(call.EndsWith("checkToken") ? "a0" : "r0", seen.Fields.Values.Single());
        Assert.Equal(call.EndsWith("checkToken") ? "a0" : "a2", PlayerPrefs.GetString("access_token"));
        // These paths never create a web view.
        Assert.Empty(UniWebView.LiveViews);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HiddenH5ChecksTheSavedTokenElseOpensTheLoginPage(bool saved) {
        // Status 1 here, against the default of 0.
        TestApp.Reply(GlobalVars.CHECKH5STATE_URL, "{\"errorcode\":0,\"info\":{\"status\":1}}");
        if (saved) SaveToken(60, 60);
        Start();
        if (!saved) {
            TestApp.RunUntil(() => Shows(GlobalVars.LOGINURL));
            Assert.Null(TestApp.Seen(GlobalVars.CHECKTOKEN));
            return;
        }
        // Panel 1 is awaited too, because the FamilyBtn check below needs it.
        TestApp.RunUntil(() => InScene(GlobalVars.SCANNER_SCENE) && ResManager.GetInstance().GetGameObject(1) != null);
        Assert.Equal("a0", TestApp.Seen(GlobalVars.CHECKTOKEN).Fields["access_token"]);
        Assert.Equal("Mia", GlobalVars.UserDatas.Name);
        // With status 1 the family button stays hidden.
        Assert.False(ResManager.GetInstance().GetGameObject(1).transform.Find("FamilyBtn").gameObject.activeSelf);
    }

    [Fact]
    public void AUserWithoutAChildGetsTheAddBabyPageThenGoesOn() {
        // With has_child "0" the login stops in NOCHILD, and the default child is not fetched yet.
        TestApp.Reply(GlobalVars.USERDATA_URL, User.Replace("\"has_child\":\"1\"", "\"has_child\":\"0\""));
        SaveToken(60, 60);
        Start();
        TestApp.RunUntil(() => Shows(GlobalVars.BASE_URL + "html/v3/family/views/add_baby.html"));
        Assert.Equal(LoginStateEnum.NOCHILD, Singleton<LoginController>.Instance.LoginState);
        Assert.Null(TestApp.Seen(GlobalVars.DEFAULTCHILD_URL));

        // The add-baby page's message resumes the login, which then fetches the default child.
        UniWebView.SimulateMessage("uniwebview://addbaby");
        TestApp.RunUntil(() => InScene(GlobalVars.SCANNER_SCENE));
        Assert.Equal("7", GlobalVars.UserDatas.ChildId);
    }

    /// <summary>
    /// down_url points at files/app_101.apk on the stub server, and md5 is the digest the download
    /// is checked against.
    /// </summary>
    static string Update(string md5) => "{\"errorcode\":0,\"info\":{\"is_update\":1,\"version_code\":\"101\",\"down_url\":\""
        + TestApp.Server.BaseUrl + "files/app_101.apk\",\"md5\":\"" + md5 + "\"}}";

    [Fact]
    public void AnUpdateShowsPanel12AndConfirmDownloadsChecksAndInstallsTheApk() {
        TestApp.Reply("files/app_101.apk", "APK-BYTES");
        // The lower-case hex MD5 of the served body, in the form the version reply carries.
        string md5 = string.Concat(MD5.HashData(Encoding.UTF8.GetBytes("APK-BYTES")).Select(b => b.ToString("x2")));
        TestApp.Reply(GlobalVars.VERSION_URL, Update(md5));
        Start();
        TestApp.RunUntil(() => Shown((int)ModuleID.VerionUpdateUI));
        Assert.Null(Page);

        // Confirm hides the dialog's BG and starts the download.
        Tap(12, "BG/Confirm");
        Assert.False(Panel(12).transform.Find("BG").gameObject.activeSelf);
        // An Android startActivity call marks the install step.
        TestApp.RunUntil(() => EngineHost.AndroidLog.Any(c => c.Contains("startActivity")));
        // Once the apk is written, the bar is full and its text starts with the finished message.
        Assert.Equal(1f, Panel(12).transform.Find("Slider").GetComponent<Slider>().value);
        Assert.StartsWith("下载完成", Panel(12).transform.Find("Slider/LoadText").GetComponent<Text>().text);
        // The download is saved as version_ plus version_code in TempPath, here version_101.apk.
        Assert.Equal("APK-BYTES", System.IO.File.ReadAllText(System.IO.Path.Combine(FileManager.TempPath, "version_101.apk")));
        // The install intent carries the APK MIME type.
        Assert.Contains(EngineHost.AndroidLog, c => c.Contains("setDataAndType") && c.Contains("application/vnd.android.package-archive"));
    }

    [Theory]
    [InlineData("BG/Cancle")]
    [InlineData("BG/Confirm")]
    public void CancelGoesOnToLoginAndAnApkWithTheWrongMd5IsNotInstalled(string button) {
        TestApp.Reply("files/app_101.apk", "APK-BYTES");
        // A well-formed digest that does not match the served "APK-BYTES".
        TestApp.Reply(GlobalVars.VERSION_URL, Update("0123456789abcdef0123456789abcdef"));
        Start();
        TestApp.RunUntil(() => Shown(12));
        Tap(12, button);
        // "Cancle" is the button's name in the scene as spelled.
        if (button == "BG/Cancle") {
            Assert.False(Shown(12));
            TestApp.RunUntil(() => Shows(GlobalVars.LOGINURL));
        } else {
            // A download whose digest does not match ends in the download-error prompt, with no
            // page opened.
            TestApp.RunUntil(() => Shown(32));
            Assert.Equal("下载异常，请重试", PromptText);
            Assert.Null(Page);
        }
        // Neither branch reaches the install step.
        Assert.DoesNotContain(EngineHost.AndroidLog, c => c.Contains("startActivity"));
    }

    [Fact]
    public void APageNotLoadedInTenSecondsIsClosedALoadedOneStays() {
        Start();
        TestApp.RunUntil(() => Shows(GlobalVars.LOGINURL));
        // Eleven seconds with the page never reporting that it finished loading: it is closed.
        EngineHost.RunFrames(11 * 30);
        Assert.Null(Page);
        // WebLogin opens the login page again directly.
        Singleton<LoginController>.Instance.WebLogin();
        // Marks the page as loaded, so the same eleven-second wait no longer closes it.
        UniWebView.SimulatePageFinished();
        EngineHost.RunFrames(11 * 30);
        Assert.True(Shows(GlobalVars.LOGINURL));
    }

    [Fact]
    public void WeChatLoginWithoutWeChatTellsThePage() {
        Start();
        TestApp.RunUntil(() => Shows(GlobalVars.LOGINURL));
        // The page's login-by-app message. The Android CheckInstalled call is made, the page gets
        // a JavaScript prompt, and no login call goes out.
        UniWebView.SimulateMessage("uniwebview://wechatLogin");
        Assert.Contains("Prompt('您还没有安装微信！')", Page.EvaluatedJavaScript);
        Assert.Contains(EngineHost.AndroidLog, c => c.EndsWith(".CheckInstalled()"));
        Assert.DoesNotContain(EngineHost.AndroidLog, c => c.Contains("WeChatLogin"));
    }

    [Fact]
    public void LogoutClearsTheTokenAndShowsTheLoginPageAgain() {
        TestApp.Reply(GlobalVars.ACCOUNTBASE_URL + "api/v1/unlogin", "{\"errorcode\":0}");
        SaveToken(60, 60);
        Start();
        TestApp.RunUntil(() => InScene(GlobalVars.SCANNER_SCENE));

        // FamilySetView's logout (ExitLogin, then the prompt's confirm), as it runs it
        SingletonMonoBehaviour<WWWManager>.Instance.Post(GlobalVars.ACCOUNTBASE_URL + "api/v1/unlogin", new System.Collections.Specialized.NameValueCollection(), r => { }, true);
        // The token is deleted and AUTH_TOKEN and UserDatas are cleared before the start scene
        // loads, which is why the start falls back to the login page.
        SingletonMonoBehaviour<MethodManager>.Instance.DeleteToken();
        GlobalVars.AUTH_TOKEN = string.Empty;
        GlobalVars.UserDatas = null;
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.START_SCENE);

        TestApp.RunUntil(() => Shows(GlobalVars.LOGINURL));
        Assert.Equal("a0", TestApp.Seen(GlobalVars.ACCOUNTBASE_URL + "api/v1/unlogin").Headers[GlobalVars.TokenParam]);
        // DeleteToken removes access_token from PlayerPrefs.
        Assert.False(PlayerPrefs.HasKey("access_token"));
        // The login page URL carries no token.
        Assert.DoesNotContain("token=", Page.Url);
    }

    [Fact]
    public void WithoutH5StateAndVersionRepliesTheStartStillReachesTheLoginPage() {
        // Fresh removes the replies the constructor wrote, so every request fails.
        TestApp.Fresh();   // no replies at all
        GlobalVars.AUTH_TOKEN = string.Empty;
        Start();
        TestApp.RunUntil(() => Shows(GlobalVars.LOGINURL));
        // Both calls are still made, and their failure leaves IsHideH5 false and panel 12 never
        // created.
        Assert.NotNull(TestApp.Seen(GlobalVars.CHECKH5STATE_URL));
        Assert.NotNull(TestApp.Seen(GlobalVars.VERSION_URL));
        Assert.False(GlobalVars.IsHideH5);
        Assert.Null(Panel(12));
    }

    [Theory]
    [InlineData("{\"errorcode\":500,\"msg\":\"服务器忙\"}", Child, LoginStateEnum.UNKNOWNERROR)]
    [InlineData(User, "{\"errorcode\":0,\"info\":{}}", LoginStateEnum.CHILDERROR)]
    public void AFailedLoginShowsAPromptWhoseRetryChecksAgain(string user, string child, LoginStateEnum state) {
        TestApp.Reply(GlobalVars.USERDATA_URL, user);
        TestApp.Reply(GlobalVars.DEFAULTCHILD_URL, child);
        SaveToken(60, 60);
        Start();
        TestApp.RunUntil(() => Shown(32));
        Assert.Equal(state, Singleton<LoginController>.Instance.LoginState);
        Assert.Equal("登录失败，请重试", PromptText);

        // Good replies are back in place before the retry.
        TestApp.Reply(GlobalVars.USERDATA_URL, User);
        TestApp.Reply(GlobalVars.DEFAULTCHILD_URL, Child);
        // Cleared so the CHECKTOKEN request seen below is the retry's, not the first attempt's.
        TestApp.Server.ClearRequests();
        // The prompt's centre button restarts the login from the token check.
        Tap(32, "CenterBtn");
        TestApp.RunUntil(() => InScene(GlobalVars.SCANNER_SCENE));
        Assert.NotNull(TestApp.Seen(GlobalVars.CHECKTOKEN));
    }

    [Theory]
    [InlineData("api/v1/checkToken", 60)]
    [InlineData("api/v1/refreshToken", 7000)]
    [InlineData("api/V3/user/userData", 60)]
    [InlineData("api/V3/user/defaultChild", 60)]
    public void ANetworkErrorWhileLoggingInShowsTheRetryPrompt(string call, int accessAge) {
        // The constructor writes no refreshToken reply, and File.Delete of an absent file does
        // nothing, so that case fails the same way as the others.
        System.IO.File.Delete(System.IO.Path.Combine(TestApp.Replies, call + ".json"));   // the server answers 404
        // Age 7000 in the refreshToken case sends the login to refresh instead of check; the other
        // cases use the fresh age of 60.
        SaveToken(accessAge, accessAge);
        Start();
        TestApp.RunUntil(() => Shown(32));
        // Whichever of the four requests fails, the result is WWWERROR with the same prompt.
        Assert.Equal(LoginStateEnum.WWWERROR, Singleton<LoginController>.Instance.LoginState);
        Assert.Equal("登录失败，请重试", PromptText);
    }

    [Fact]
    public void LoadSceneManagerGoesThroughTheLoadingSceneWithItsBarAndDownloadRing() {
        // With FileIsExit true the loading scene shows its download ring. Set false further down,
        // it stays hidden.
        Singleton<LoadingModel>.Instance.FileIsExit = true;
        // Asks for BookReader by way of the loading scene. One Step later the loading scene is
        // active and CurLoadScene names the target.
        MethodManager.Instance.LoadSceneManager("BookReader", true, true);
        EngineHost.Step();
        Assert.True(InScene(GlobalVars.LOADING_SCENE));
        Assert.Equal("BookReader", GlobalVars.CurLoadScene);
        Loading loading = UnityEngine.Object.FindObjectOfType<Loading>();
        // After a second the ring reads 100% and the bar sits between 0.2 and 0.4.
        EngineHost.RunFrames(30);
        Assert.True(loading.DownLoading.activeSelf);
        Assert.Equal("100%", loading.DownloadingProcess.text);
        Assert.InRange(loading.progress.value, 0.2f, 0.4f);
        Assert.EndsWith("%", loading.progressInfo.text);
        // The loading scene then goes on to BookReader by itself.
        TestApp.RunUntil(() => InScene("BookReader"));

        MethodManager.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE);
        // Cleared after the call but before any frame runs, so the next loading scene reads false
        // when it starts.
        Singleton<LoadingModel>.Instance.FileIsExit = false;
        EngineHost.RunFrames(2);
        Assert.False(UnityEngine.Object.FindObjectOfType<Loading>().DownLoading.activeSelf);
    }
}
