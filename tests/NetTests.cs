/*
 * Drives requests through NetManager against a stub server, checks what reaches the server and
 * what comes back, then checks MethodManager's reading of replies, its heartbeat and token
 * refresh, and UserDataManage's date and age parsing. Replies are registered with TestApp.Reply
 * and read back with TestApp.Seen, and RunUntil steps frames until its condition holds. Panels are
 * looked up by id through ResManager: 999 carries error messages and 28 the offline notice.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 3: NetManager → WWWManager → the server and back; MethodManager's replies, errors, tokens and heartbeat.
public class NetTests {
    /// <summary>
    /// Runs before every test: app state is reset, and an object named by ResManager.TTOP_CANVAS is
    /// put in the scene before any request or panel runs.
    /// </summary>
    public NetTests() {
        TestApp.Fresh();
        new GameObject(ResManager.TTOP_CANVAS);
    }

    static MethodManager Methods => MethodManager.Instance;
    static GameObject Panel(int id) => ResManager.GetInstance().GetGameObject(id);
    /// <summary>
    /// Both checks are needed: Panel returns null before a panel is first opened, and a hidden
    /// panel still returns its object.
    /// </summary>
    static bool Shown(int id) => Panel(id) != null && Panel(id).activeInHierarchy;
    /// <summary>
    /// Reads the child named Text of panel 999, so it throws unless that panel has been opened.
    /// </summary>
    static string ErrorText => Panel(999).transform.Find("Text").GetComponent<Text>().text;

    [Fact]
    public void GetUserInitInfoSendsTokenLanguageAndFieldsAndHandsTheReplyBack() {
        // The stubbed reply has errorcode 0, and the callback must get its body back unchanged as
        // a string.
        TestApp.Reply(GlobalVars.USERDATA_URL, "{\"errorcode\":0,\"info\":{\"user_money\":\"12\"}}");
        Localization.Instance.CurrentLanguage = Localization.ENGLISH;
        string reply = null;
        NetManager.Instance.GetUserInitInfo(s => reply = s);
        TestApp.RunUntil(() => reply != null);

        Assert.Equal("12", JObject.Parse(reply)["info"]["user_money"].Value<string>());
        StubRequest seen = TestApp.Seen(GlobalVars.USERDATA_URL);
        Assert.Equal("POST", seen.Method);
        Assert.Equal("test-token", seen.Headers[GlobalVars.TokenParam]);
        Assert.Equal("en", seen.Headers[GlobalVars.LanuageParam]);
        Assert.Equal("null", seen.Fields["null"]);
    }

    [Fact]
    public void A404ShowsTheNetworkMessageAndOfflineTheHeartbeatShowsPanel28Once() {
        // 404: FastWWW hands the caller an errorcode 404 reply; the login's handler marks it, the message shows.
        Singleton<LoginController>.Instance.LoginState = LoginStateEnum.NONE;
        // Nothing is stubbed for this URL, so the request fails with 404; LoginState starts at
        // NONE so the wait below sees the change.
        NetManager.Instance.GetUserInitInfo(Singleton<LoginController>.Instance.UserInfoCallBack);
        TestApp.RunUntil(() => Singleton<LoginController>.Instance.LoginState == LoginStateEnum.WWWERROR);
        Assert.True(Shown(999));
        Assert.Equal("网络开小差了", ErrorText);

        // No network: the request is never sent, the callback never runs; the heartbeat opens panel 28 once.
        TestApp.Server.ClearRequests();
        Methods.ServerHeart();
        Application.internetReachability = NetworkReachability.NotReachable;
        bool called = false;
        NetManager.Instance.GetUserInitInfo(s => called = true);
        TestApp.RunUntil(() => Shown(28));
        Assert.True(TimerObjManager.Instance.IsShowNetError);
        Panel(28).SetActive(false);
        EngineHost.RunFrames(90);
        Assert.False(Shown(28));
        UnityEngine.Object.Destroy(Panel(28).gameObject);      // gone with its scene: shown again
        TestApp.RunUntil(() => Shown(28));
        Assert.False(called);
        Assert.Empty(TestApp.Server.Requests);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ToJObjectReturnsASuccessAndShowsAnErrorsMessage() {
        int code = -99;
        string msg = null;
        JObject ok = Methods.ToJObject("{\"errorcode\":0,\"msg\":\"ok\",\"info\":{\"a\":1}}", (c, m) => code = c);
        Assert.Equal(1, ok["info"]["a"].Value<int>());
        Assert.Equal(-99, code);
        Assert.Null(Panel(999));

        // With errorcode 1000, ToJObject returns null, passes code and msg to the callback and
        // shows msg in panel 999.
        Assert.Null(Methods.ToJObject("{\"errorcode\":1000,\"msg\":\"已在其他设备登录\"}", (c, m) => { code = c; msg = m; }));
        Assert.Equal(1000, code);
        Assert.Equal("已在其他设备登录", msg);
        Assert.True(Shown(999));
        Assert.Equal("已在其他设备登录", ErrorText);
    }

    [Theory]
    [InlineData("{\"errorcode\":\"0\",\"info\":1}", true, -99)]
    [InlineData("{\"access_token\":\"t\",\"expires_in\":7200}", true, -99)]
    [InlineData("{\"errorcode\":\"404\",\"msg\":\"x\"}", false, 404)]
    [InlineData("<html>502 Bad Gateway</html>", false, -1)]
    [InlineData("", false, -1)]
    public void ToJObjectReadsTheErrorcodeAsTheServersSendIt(string reply, bool success, int expectedCode) {
        // A string "0" counts as success like the number, a token reply with no errorcode is a
        // success, a string "404" is read as 404, and text that is not JSON, empty included, gives
        // -1.
        int code = -99;
        Assert.Equal(success, Methods.ToJObject(reply, (c, m) => code = c) != null);
        Assert.Equal(expectedCode, code);
    }

    [Fact]
    public void TheHeartbeatRefreshesTheTokenBeforeItExpiresAndDeleteTokenLogsOut() {
        TestApp.Reply(GlobalVars.ACCOUNTBASE_URL + "api/v1/refreshToken", "{\"access_token\":\"fresh\",\"expires_in\":7200}");
        PlayerPrefs.SetString("refresh_token", "r1");
        // The token is due for refresh in half a second: nothing is sent in the first ten frames,
        // then the refresh request goes out.
        GlobalVars.TOKEN_TIMEOUT = 0.5f;
        Methods.ServerHeart();
        EngineHost.RunFrames(10);
        Assert.Null(TestApp.Seen(GlobalVars.ACCOUNTBASE_URL + "api/v1/refreshToken"));
        TestApp.RunUntil(() => GlobalVars.AUTH_TOKEN == "fresh");
        Assert.Equal("r1", TestApp.Seen(GlobalVars.ACCOUNTBASE_URL + "api/v1/refreshToken").Fields["refresh_token"]);
        Assert.Equal("fresh", PlayerPrefs.GetString("access_token"));
        // expires_in 7200 gives a timeout of 6600, so the next refresh is due 600 seconds before
        // the token lapses.
        Assert.Equal(6600f, GlobalVars.TOKEN_TIMEOUT, 0);

        Methods.DeleteToken();
        Assert.Equal("", GlobalVars.AUTH_TOKEN);
        Singleton<LoginController>.Instance.CheckToken();
        Assert.Equal(LoginStateEnum.RELOGIN, Singleton<LoginController>.Instance.LoginState);
        GlobalVars.TOKEN_TIMEOUT = 0;
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ServerDatesAndAges() {
        UserDataManage dates = UserDataManage.Instance;
        Assert.Equal(new DateTime(2018, 3, 5, 12, 30, 0), dates.GetDateTime("2018-03-05 12:30:00"));
        Assert.Equal(new DateTime(2018, 3, 5), dates.GetDateTime("2018-03-05"));
        // A string of digits is read as Unix seconds converted to local time, the same result as
        // the long overload gives.
        DateTime fromUnix = DateTimeOffset.FromUnixTimeSeconds(1520253000).LocalDateTime;
        Assert.Equal(fromUnix, dates.GetDateTime("1520253000"));
        Assert.Equal(fromUnix, dates.GetDateTime(1520253000L));

        DateTime now = new DateTime(2018, 3, 5);
        // Ages count whole months: from 2015-01-20 to 2018-03-05 is 3 years and 1 month, because
        // the 20th of March has not come yet; one day short of three years gives 2 years 11
        // months, and a zero part is left out.
        Assert.Equal("3岁1个月", dates.GetAge(new DateTime(2015, 1, 20), now));
        Assert.Equal("2岁11个月", dates.GetAge(new DateTime(2015, 3, 6), now));
        Assert.Equal("3岁", dates.GetAge(new DateTime(2015, 3, 5), now));
        Assert.Equal("1个月", dates.GetAge(new DateTime(2018, 1, 10), now));
    }
}
