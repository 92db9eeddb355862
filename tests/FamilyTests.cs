/*
 * Each test drives the family centre's panels in a scene built by the engine host, then checks the
 * panels' texts, active flags and the requests the stub server saw. Panels are looked up by
 * integer id through ResManager, and their children by transform path. Server answers are queued
 * with Reply or Refuse before the tap that sends the request, and TestApp.RunUntil then waits for
 * them to land. The constructor resets the app and sets a logged-in user. It loads the scanner
 * scene and queues the default-child reply that every OpenFamily call waits for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Issue 15: the family centre: the parents' check (31), the settings page (35) and the pages it opens.
public class FamilyTests {
    /// <summary>
    /// Path prefixes under a panel's root. List is the scroll content whose active children Rows
    /// counts as the panel's list rows.
    /// </summary>
    const string BG = "ScrollView/Viewport/BG/", Base = BG + "BaseInfo/", List = "ScrollView_TopToBottom/Viewport/Content";
    /// <summary>
    /// A fixed Unix-seconds instant. Message times are offsets from it, so the panel's
    /// one-date-per-day grouping gives the same rows on every run.
    /// </summary>
    static readonly long Day = new DateTimeOffset(2024, 3, 5, 10, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();

    /// <summary>
    /// xUnit builds a new instance per test, so this setup runs before each test. TestApp.Fresh
    /// comes first so the global values set after it are not wiped.
    /// </summary>
    public FamilyTests() {
        TestApp.Fresh();
        // logged in as LoginController leaves it: not VIP, few coins, unread messages, no channel label sent yet
        GlobalVars.UserDatas = new UserData { UserGold = 12, VipExpired = "0", NetworkState = "wifi-only", EyeModelTime = 0, MsgState = 1, IsHaveChannel = true };
        GlobalVars.IsOpenMagic = false;
        GlobalVars.ReadPlanPromptInit = true;     // the home's start-up pop-ups have run
        // The singleton outlives each test instance, so a head sprite left from an earlier test is
        // cleared. Otherwise the edit test's wait could match a stale sprite.
        Singleton<FamilySetModel>.Instance.CurServerHead = null;
        // The scene builder must be in place before LoadScene, which builds the scanner scene
        // through it.
        EngineHost.SceneBuilder = Scenes.Build;
        SceneManager.LoadScene(GlobalVars.SCANNER_SCENE);
        // The reply is queued before anything asks for it, and OpenFamily waits until its nickname
        // shows. upgrade_star_read_num 4 over upgrade_star_total_num 10 gives "4/10" and a slider
        // value of 0.4, and total_read_zip, total_read_day and today_read_min become the three
        // progress texts.
        Reply(GlobalVars.DEFAULTCHILD_URL, new { child_id = "7", nickname = "Mimi", birthday = "2019-01-15", sex = "2", avatar = "",
            child_level = 3, upgrade_star_total_num = 10, upgrade_star_read_num = 4, total_read_zip = 12, total_read_day = 9,
            total_read_min = 95, today_read_min = 15, lead_child_num = "1" });
    }

    static PanelManager Panels => Singleton<PanelManager>.Instance;
    /// <summary>
    /// Yields null when the panel was never created or has been destroyed, which the Assert.Null
    /// checks after Return rely on.
    /// </summary>
    static GameObject Panel(int id) => ResManager.GetInstance().GetGameObject(id);
    /// <summary>
    /// Uses activeInHierarchy and guards against null, so a destroyed panel and a hidden one both
    /// count as not shown.
    /// </summary>
    static bool Shown(int id) => Panel(id) != null && Panel(id).activeInHierarchy;
    /// <summary>
    /// If the path is missing, Find returns null and reading .gameObject throws, failing the test
    /// at the lookup.
    /// </summary>
    static GameObject Child(int id, string path) => Panel(id).transform.Find(path).gameObject;
    static string Text(int id, string path) => Child(id, path).GetComponent<Text>().text;
    /// <summary>
    /// Reads only the child's own active flag, whatever its parents' state.
    /// </summary>
    static bool On(int id, string path) => Child(id, path).activeSelf;
    static void Tap(int id, string path) => EngineHost.Tap(Child(id, path));
    /// <summary>
    /// Wraps the data in the server envelope with errorcode 0. The panels read the payload from
    /// info.
    /// </summary>
    static void Reply(string url, object info) => TestApp.Reply(url, JObject.FromObject(new { errorcode = 0, msg = "ok", info }).ToString());
    /// <summary>
    /// errorcode 1 with the message "refused". The channel test expects that message in the tip
    /// panel 999.
    /// </summary>
    static void Refuse(string url) => TestApp.Reply(url, "{\"errorcode\":1,\"msg\":\"refused\"}");
    /// <summary>
    /// Only active children count, so rows that are kept but hidden are left out.
    /// </summary>
    static List<Transform> Rows(int id) => Child(id, List).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
    static string Row(Transform row, string path) => row.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// The most recently created live web view, which is the page the last tap opened.
    /// </summary>
    static UniWebView Web => UniWebView.LiveViews.Last();

    // the sum on panel 31 answered (or missed by one)
    static void Answer(bool right) {
        // Expects a question whose first and third space-separated words are numbers. For a
        // question reading "6 × 7", this gives 6*7 = 42, or 43 when a wrong answer is wanted.
        string[] sum = Text(31, "Question").Split(' ');
        int answer = int.Parse(sum[0]) * int.Parse(sum[2]) + (right ? 0 : 1);
        Child(31, "InputField").GetComponent<InputField>().text = answer.ToString();
        Tap(31, "Confirm");
    }

    // the home's family button (MainView.OnClickFamilyBtn), the check passed, 35 filled from the server
    static void OpenFamily() {
        // Marks the entry as the home's. The return tests show that closing panel 35 depends on
        // this flag.
        Singleton<FamilySetModel>.Instance.IsMainEnter = true;
        Panels.OpenPanel(31, true, false, false);
        // With true as the second argument, passing the check goes on to panel 35. The
        // wrong-answer test passes false, and panel 35 is never created there.
        ResManager.GetInstance().GetCompentForID<FamilyCenterView>(31).SetCallBack(null, true);
        Answer(true);
        // Waits until the queued default-child reply has filled panel 35.
        TestApp.RunUntil(() => Text(35, BG + "HeadInfo/Name") == "Mimi");
    }

    [Fact]
    public void TheFamilyButtonPassesTheCheckToTheSettingsPageWithTheServedChild() {
        OpenFamily();
        Assert.False(Shown(31));
        // The age text comes from the app's own helper on the served birthday and the current
        // time, so the assertion does not depend on today's date.
        Assert.Equal(Singleton<UserDataManage>.Instance.GetAge(new DateTime(2019, 1, 15), DateTime.Now), Text(35, BG + "HeadInfo/Time"));
        Assert.Equal("3", Text(35, BG + "UserLevelInfo/levelIcon/Text"));
        Assert.Equal("4/10", Text(35, BG + "UserLevelInfo/Slider/num"));
        // 4 read stars out of 10, compared to three decimal places.
        Assert.Equal(0.4f, Child(35, BG + "UserLevelInfo/Slider").GetComponent<Slider>().value, 3);
        Assert.Equal("12本", Text(35, BG + "ProcessInfo/readnum"));
        Assert.Equal("9天", Text(35, BG + "ProcessInfo/studynum"));
        Assert.Equal("15分钟", Text(35, BG + "ProcessInfo/todaynum"));
        Assert.Equal("12", Text(35, BG + "Diamonds/Num"));
        Assert.Equal("简体中文", Text(35, Base + "Language/Desc"));
        Assert.Equal("无限制", Text(35, Base + "EyeProtection/Time"));
        Assert.Equal("仅wifi下载", Text(35, Base + "DownloadSet/Desc"));
        // The cache folders are empty after TestApp.Fresh, so the size shows zero.
        Assert.Equal("0.00MB", Text(35, Base + "ClearCache/Size"));
        Assert.True(On(35, Base + "Magic/Close") && !On(35, Base + "Magic/Open"));
        Assert.True(On(35, Base + "MyMsg/RedPoint") && On(35, Base + "Channel"));
        Assert.False(On(35, BG + "HeadInfo/VipIcon") || On(35, BG + "ProcessInfo/VIPInfo/RenewBtn"));
        Assert.True(On(35, BG + "ProcessInfo/VIPInfo/OpenMember"));
    }

    [Fact]
    public void AWrongAnswerKeepsTheCheckShutAndOnlyAPassRunsTheCallBack() {
        int runs = 0;
        Panels.OpenPanel(31, true, false, false);
        FamilyCenterView check = ResManager.GetInstance().GetCompentForID<FamilyCenterView>(31);
        // The second argument false means a pass runs only the callback and does not open panel
        // 35.
        check.SetCallBack(() => runs++, false);
        Assert.False(On(31, "Tip"));
        // Submits the product plus one, then an empty input. Both must fail.
        Answer(false);
        Child(31, "InputField").GetComponent<InputField>().text = "";
        Tap(31, "Confirm");
        Assert.True(Shown(31) && On(31, "Tip"));
        // A failed answer clears the input, so the next attempt starts from empty.
        Assert.Equal("", Child(31, "InputField").GetComponent<InputField>().text);
        Assert.Equal(0, runs);
        Assert.Null(Panel(35));

        // Closing hides the check without running the callback.
        Tap(31, "Close");
        Assert.False(Shown(31));
        Assert.Equal(0, runs);

        // Reopening resets the tip, and the callback is set again before answering.
        Panels.OpenPanel(31, true, false, false);
        check.SetCallBack(() => runs++, false);
        Assert.False(On(31, "Tip"));
        Answer(true);
        // A pass runs the callback exactly once and closes the check.
        Assert.Equal(1, runs);
        Assert.False(Shown(31));
        Assert.Null(Panel(35));
    }

    [Fact]
    public void EditOpensTheChildPageWhoseExitDataRenamesAndShowsTheServedAvatar() {
        // A 64×64 PNG in the replies folder, which the stub server serves at BaseUrl plus
        // "avatar.png". Its width is checked once the sprite is loaded.
        File.WriteAllBytes(Path.Combine(TestApp.Replies, "avatar.png"), new Texture2D(64, 64).EncodeToPNG());
        OpenFamily();
        Tap(35, BG + "HeadInfo/Edit");
        Assert.StartsWith(GlobalVars.BASE_URL + "html/v3/family/views/edit_baby.html?", Web.Url);
        Assert.True(Web.Shown);

        // the page sends its avatar without "://" (a uniwebview message's argument)
        string data = JObject.FromObject(new { child_id = "7", nickname = "Lulu", birthday = "2020-06-01", sex = "1",
            avatar = (TestApp.Server.BaseUrl + "avatar.png").Replace("://", "") }).ToString(Newtonsoft.Json.Formatting.None);
        // The page's exit message carries the escaped JSON in its data parameter. Handling it
        // hides the web view and applies the fields to panel 35.
        UniWebView.SimulateMessage("uniwebview://exit?data=" + Uri.EscapeDataString(data));
        Assert.False(Web.Shown);
        Assert.Equal("Lulu", Text(35, BG + "HeadInfo/Name"));
        Assert.Equal(Singleton<UserDataManage>.Instance.GetAge(new DateTime(2020, 6, 1), DateTime.Now), Text(35, BG + "HeadInfo/Time"));
        // The stored avatar has its "://" back, even though the page sent it stripped.
        Assert.Equal(TestApp.Server.BaseUrl + "avatar.png", GlobalVars.UserDatas.Avatar);
        CircleImage icon = Child(35, BG + "HeadInfo/CUserIcon").GetComponent<CircleImage>();
        // The head sprite is downloaded asynchronously, so this waits until the model holds it and
        // the icon shows it.
        TestApp.RunUntil(() => Singleton<FamilySetModel>.Instance.CurServerHead != null && icon.sprite == Singleton<FamilySetModel>.Instance.CurServerHead);
        Sprite head = icon.sprite;
        Assert.Equal(64, head.texture.width);

        // a well-formed address is kept as sent
        Tap(35, BG + "HeadInfo/Edit");
        UniWebView.SimulateMessage("uniwebview://exit?data=" + Uri.EscapeDataString(data.Replace("http127", "http://127")));
        Assert.Equal(TestApp.Server.BaseUrl + "avatar.png", GlobalVars.UserDatas.Avatar);
    }

    [Fact]
    public void AccountsPageWithoutWeChatIsToldSoAndExitCloses() {
        OpenFamily();
        Tap(35, Base + "Accounts");
        Assert.StartsWith(GlobalVars.BASE_URL + "html/v3/family/views/accountSetting.html?", Web.Url);
        UniWebView.SimulateMessage("uniwebview://bindWechat");
        // The test host has no chat app installed, so the bind request answers the page with a
        // prompt through JavaScript and leaves the view open.
        Assert.Contains("Prompt('您还没有安装微信！')", Web.EvaluatedJavaScript);
        Assert.True(Web.Shown);
        UniWebView.SimulateMessage("uniwebview://exit");
        Assert.False(Web.Shown);
    }

    /// <summary>
    /// A served message with a string id, read status 0, and its time in Unix seconds.
    /// </summary>
    static object Msg(int id, long time) => new { notify_id = id.ToString(), notify_title = "T" + id, notify_content = "C" + id, notify_type = 1, notify_status = 0, time };

    void OpenMessages() {
        OpenFamily();
        // Message 3 is at Day and message 2 a minute earlier, on the same day. Message 1 is three
        // days earlier, so only the first and third rows show a date.
        Reply(GlobalVars.MSG_URL, new[] { Msg(3, Day), Msg(2, Day - 60), Msg(1, Day - 3 * 86400) });
        Tap(35, Base + "MyMsg");
        TestApp.RunUntil(() => Rows(36).Count == 3);
    }

    [Fact]
    public void MyMsgShowsTheServedMessagesOneDatePerDayAndAPullLoadsMore() {
        OpenMessages();
        List<Transform> rows = Rows(36);
        Assert.Equal(new[] { "T3", "T2", "T1" }, rows.Select(r => Row(r, "Content/Title")));
        Assert.Equal("C1", Row(rows[2], "Content/ContentDesc"));
        Assert.Equal(new[] { true, false, true }, rows.Select(r => r.Find("Content/Time").gameObject.activeSelf));
        DateTime at = Singleton<UserDataManage>.Instance.GetDateTime(Day);
        Assert.Equal(at.ToString("yyyy-MM-dd"), Row(rows[0], "Content/Time"));
        Assert.Equal(at.ToString("HH:mm"), Row(rows[0], "Content/DetailedTime"));
        // The first request asks from id "0". The pull below sends "1", the id of the last message
        // shown.
        Assert.Equal("0", TestApp.Seen(GlobalVars.MSG_URL).Fields["notify_id"]);
        // Opening the list marks the messages read.
        Assert.Equal(0, GlobalVars.UserDatas.MsgState);

        // pulled up past its end: the messages after the last one
        Reply(GlobalVars.MSG_URL, new[] { Msg(0, Day - 5 * 86400) });
        // A drag of 300 upward pulls the list past its end, which requests the next messages.
        EngineHost.Drag(Child(36, "ScrollView_TopToBottom"), new Vector2(0, 300));
        TestApp.RunUntil(() => Rows(36).Count == 4);
        Assert.Equal("1", TestApp.Seen(GlobalVars.MSG_URL).Fields["notify_id"]);
        Assert.Equal("T0", Row(Rows(36)[3], "Content/Title"));

        // The red point on panel 35 stays on until panel 36 is closed, and is refreshed then.
        Assert.True(On(35, Base + "MyMsg/RedPoint"));
        Tap(36, "TitleBG/Return");
        Assert.False(Shown(36));
        Assert.False(On(35, Base + "MyMsg/RedPoint"));
    }

    // the menu button flips its own flag, which SelectDelete and AllDelete leave set: then a second tap opens it
    static void Menu() {
        Tap(36, "TitleBG/MenuBtn");
        if (!On(36, "TitleBG/MenuUI")) Tap(36, "TitleBG/MenuBtn");
    }

    [Fact]
    public void SelectDeleteSendsTheTickedIdsAndAllDeleteEmptiesTheList() {
        OpenMessages();
        Tap(36, "TitleBG/MenuBtn");
        Tap(36, "TitleBG/MenuUI/SelectDelete");
        Assert.True(On(36, "TitleUI") && !On(36, "TitleBG/MenuUI"));
        // An empty successful reply to the delete, queued before the Delete tap.
        Reply(GlobalVars.MSGDELETE_URL, new object[0]);
        EngineHost.Tap(Rows(36)[0].Find("Content/Toggle").gameObject);
        EngineHost.Tap(Rows(36)[2].Find("Content/Toggle").gameObject);
        Tap(36, "TitleUI/Delete");
        TestApp.RunUntil(() => Rows(36).Count == 1);
        // The ticked ids are sent as a JSON array in row order. Only the unticked message 2
        // remains.
        Assert.Equal("[3,1]", TestApp.Seen(GlobalVars.MSGDELETE_URL).Fields["notification"]);
        Assert.Equal("T2", Row(Rows(36)[0], "Content/Title"));
        // Complete leaves selection mode and hides the title bar.
        Tap(36, "TitleUI/Complete");
        Assert.False(On(36, "TitleUI"));

        // a refused delete keeps the rows
        Refuse(GlobalVars.MSGDELETE_URL);
        Menu();
        Tap(36, "TitleBG/MenuUI/AllDelete");
        // AllDelete sends every remaining id. A refusal shows tip panel 999 and keeps the row.
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.MSGDELETE_URL).Fields["notification"] == "[2]" && Shown(999));
        Assert.Single(Rows(36));

        Reply(GlobalVars.MSGDELETE_URL, new object[0]);
        Menu();
        Tap(36, "TitleBG/MenuUI/AllDelete");
        TestApp.RunUntil(() => Rows(36).Count == 0);
        // A successful AllDelete empties the model's list as well as the rows.
        Assert.Empty(FamilyMsgModel.Instance.MsgInfoList);
    }

    [Fact]
    public void LanguageSetsTheCurrentLanguageTheRowAndLaterRequests() {
        OpenFamily();
        Tap(35, Base + "Language");
        Assert.True(On(37, "CN/Select") && !On(37, "EN/Select"));
        Tap(37, "EN");
        Assert.Equal(Localization.ENGLISH, Localization.Instance.CurrentLanguage);
        Assert.True(On(37, "EN/Select") && !On(37, "CN/Select"));
        Assert.Equal("English", Text(35, Base + "Language/Desc"));
        Tap(37, "TitleBG/Return");
        Assert.False(Shown(37));
        Tap(35, Base + "MyMsg");
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.MSG_URL) != null);
        // After switching to English, later requests carry "en" in the language header.
        Assert.Equal("en", TestApp.Seen(GlobalVars.MSG_URL).Headers[GlobalVars.LanuageParam]);

        Tap(36, "TitleBG/Return");
        Tap(35, Base + "Language");
        Tap(37, "CN");
        Assert.Equal(Localization.CHINESE, Localization.Instance.CurrentLanguage);
        Assert.Equal("简体中文", Text(35, Base + "Language/Desc"));
    }

    [Fact]
    public void EyeModesAndDownloadNetworkAreSentAndShown() {
        // 30 minutes matches the third of the served modes 0, 15, 30 and 45, so Mode3 starts
        // selected.
        GlobalVars.UserDatas.EyeModelTime = 30;
        OpenFamily();
        // Mode ids run from 1 in list order, so Mode2 is id "2", the 15-minute mode.
        Reply(GlobalVars.FAMILYEYE_URL, new[] { 0, 15, 30, 45 }.Select((t, i) =>
            new { eye_model_id = (i + 1).ToString(), eye_model_name = t == 0 ? "无限制" : t + "分钟", eye_model_time = t }));
        Tap(35, Base + "EyeProtection");
        TestApp.RunUntil(() => Text(38, "List/Mode2/Text") == "15分钟");
        Assert.Equal(new[] { false, false, true, false }, Enumerable.Range(1, 4).Select(i => On(38, "List/Mode" + i + "/Select")));

        Reply(GlobalVars.FAMILYEYESET_URL, new object[0]);
        Tap(38, "List/Mode2");
        // Waits for the server's answer, which sets the user's eye time and updates panel 35's
        // row.
        TestApp.RunUntil(() => GlobalVars.UserDatas.EyeModelTime == 15);
        Assert.Equal("2", TestApp.Seen(GlobalVars.FAMILYEYESET_URL).Fields["eye_model_id"]);
        Assert.True(On(38, "List/Mode2/Select") && !On(38, "List/Mode3/Select"));
        Assert.Equal("15分钟", Text(35, Base + "EyeProtection/Time"));
        Tap(38, "TitleBG/Return");

        Tap(35, Base + "DownloadSet");
        Assert.True(On(39, "WiFi/Select") && !On(39, "WiFi4G/Select"));
        Tap(39, "WiFi4G");
        // The network state and the row text change on the tap itself. The request is seen
        // afterwards.
        Assert.Equal("wifi-mobile", GlobalVars.UserDatas.NetworkState);
        Assert.Equal("wifi与运营商网络均可下载", Text(35, Base + "DownloadSet/Desc"));
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.NETWORKSET_URL) != null);
        Assert.Equal("wifi-mobile", TestApp.Seen(GlobalVars.NETWORKSET_URL).Fields["network"]);
        Tap(39, "WiFi");
        Assert.Equal("wifi-only", GlobalVars.UserDatas.NetworkState);
        Assert.True(On(39, "WiFi/Select") && !On(39, "WiFi4G/Select"));
        Assert.Equal("仅wifi下载", Text(35, Base + "DownloadSet/Desc"));
    }

    [Fact]
    public void MagicIsKeptAcrossARestartAndClearCacheEmptiesTheCache() {
        Directory.CreateDirectory(FileManager.ReadAchievementPath);
        // 3×1024×1024 bytes, which panel 35 shows as "3.00MB".
        File.WriteAllBytes(Path.Combine(FileManager.ReadAchievementPath, "a.mp3"), new byte[3 * 1024 * 1024]);
        OpenFamily();
        Assert.Equal("3.00MB", Text(35, Base + "ClearCache/Size"));
        Tap(35, Base + "Magic/Close");
        Assert.True(GlobalVars.IsOpenMagic);
        Assert.True(On(35, Base + "Magic/Open") && !On(35, Base + "Magic/Close"));

        // a restart: the saved setting comes back
        GlobalVars.IsOpenMagic = false;
        PlayerPrefs.Reload();
        Assert.True(MethodManager.Instance.GetCacheMagic());
        Assert.True(GlobalVars.IsOpenMagic);
        Tap(35, Base + "Magic/Open");
        PlayerPrefs.Reload();
        Assert.False(MethodManager.Instance.GetCacheMagic());

        Tap(35, Base + "ClearCache");
        // After clearing, the size text uses a different format from the initial "0.00MB". The
        // folder is kept but emptied.
        Assert.Equal("00.00MB", Text(35, Base + "ClearCache/Size"));
        Assert.True(Directory.Exists(FileManager.ReadAchievementPath));
        Assert.Empty(Directory.GetFiles(FileManager.ReadAchievementPath));
    }

    [Fact]
    public void HelpArticlesOpenAndCloseOnATapAndCustomerOpensTheServicePage() {
        OpenFamily();
        Reply(GlobalVars.HELP_URL, new[] { 1, 2 }.Select(i => new { article_id = i.ToString(), article_title = "Q" + i, article_content = "A" + i }));
        Tap(35, Base + "Help");
        TestApp.RunUntil(() => Rows(44).Count == 2);
        Transform row = Rows(44)[1];
        Assert.Equal("Q2", Row(row, "Content/Title"));
        Assert.Equal("A2", Row(row, "Content/ContentDesc"));
        // Answers start folded. Each tap on the row's background toggles the answer and its mark
        // together.
        Assert.False(row.Find("Content/ContentDesc").gameObject.activeSelf);
        EngineHost.Tap(row.Find("Content/BG").gameObject);
        Assert.True(row.Find("Content/ContentDesc").gameObject.activeSelf && row.Find("Content/MarkState").gameObject.activeSelf);
        EngineHost.Tap(row.Find("Content/BG").gameObject);
        Assert.False(row.Find("Content/ContentDesc").gameObject.activeSelf || row.Find("Content/MarkState").gameObject.activeSelf);
        // The help list is requested with article type "1".
        Assert.Equal("1", TestApp.Seen(GlobalVars.HELP_URL).Fields["article_type"]);

        Tap(44, "Customer");
        Assert.StartsWith(GlobalVars.CUSTOMERSERVICEURL + "?", Web.Url);
        Tap(44, "TitleBG/Return");
        // Return destroys panel 44 rather than hiding it.
        Assert.Null(Panel(44));
    }

    /// <summary>
    /// use_time 125 seconds shows as "2'5''" (2×60+5). Ids 1 and 2 share one date string and id 3
    /// has another, so only rows one and three show a date.
    /// </summary>
    static object Record(int id, int score) => new { id = id.ToString(), book_name = "Book" + id, use_time = 125, date = id < 3 ? "03-05" : "03-04", score, book_id = "b" + id };

    void OpenRecord() {
        OpenFamily();
        // total_time 135 shows as 2 hours 15 minutes. With use_time_max 40, each minute maps to 7
        // chart units, so 10 becomes 70, 40 becomes 280 and 5 becomes 35.
        Reply(GlobalVars.GETREADINGFORINDEXURL, new { total_time = 135, total_zip_num = 12, longest_continue_reading_days = 4, total_ranking = 8, use_time_max = 40,
            use_time_list = new[] { 0, 10, 40, 20, 0, 0, 5 }.Select((m, i) => new { date = "03-0" + (i + 1), use_time = m }) });
        // Record 2 has score 0, which hides its score and its details button.
        Reply(GlobalVars.GETREADINGRECORDSURL, new[] { Record(1, 90), Record(2, 0), Record(3, 75) });
        Tap(35, BG + "ProcessInfo/Record");
        TestApp.RunUntil(() => Rows(61).Count == 3 && Text(61, "ReadBaseInfo/ReadBookDesc/BookNum") == "12");
    }

    [Fact]
    public void RecordShowsTotalsChartAndRowsLoadsPage2AndOpensTheRanking() {
        OpenRecord();
        Assert.Equal("2", Text(61, "ReadBaseInfo/ReadTimeDesc/Hour"));
        Assert.Equal("15", Text(61, "ReadBaseInfo/ReadTimeDesc/Minute"));
        Assert.Equal("4", Text(61, "ReadBaseInfo/ReadDayDesc/Day"));
        Assert.True(On(61, "ReadBaseInfo/ReadRank/Rank") && !On(61, "ReadBaseInfo/ReadRank/NORank"));
        Assert.Equal("8", Text(61, "ReadBaseInfo/ReadRank/Rank"));
        List<Vector2> points = Child(61, "Draw2DLineGraphCanvas").GetComponent<Draw2DUILine>().listPoints;
        Assert.Equal(new[] { 0f, 70f, 280f, 140f, 0f, 0f, 35f }, points.Select(p => p.y));
        Assert.Equal(650f, points[6].x);
        Assert.Equal("03-03", Text(61, "ReadBaseInfo/Image/Day3"));
        Assert.Equal("40分钟", Text(61, "ReadBaseInfo/Image/Day3/minute"));

        List<Transform> rows = Rows(61);
        Assert.Equal("Book1", Row(rows[0], "Content/ContentDesc"));
        Assert.Equal("2'5''", Row(rows[0], "Content/DetailedTime"));
        Assert.Equal("90分", Row(rows[0], "Content/Score"));
        Assert.False(rows[1].Find("Content/Score").gameObject.activeSelf || rows[1].Find("Content/details").gameObject.activeSelf);
        Assert.Equal(new[] { true, false, true }, rows.Select(r => r.Find("Content/Time").gameObject.activeSelf));

        Reply(GlobalVars.GETREADINGRECORDSURL, new[] { Record(4, 60) });
        EngineHost.Drag(Child(61, "ScrollView_TopToBottom"), new Vector2(0, 300));
        TestApp.RunUntil(() => Rows(61).Count == 4);
        // The pull asks for page 2 of the records.
        Assert.Equal("2", TestApp.Seen(GlobalVars.GETREADINGRECORDSURL).Fields["page_no"]);

        Tap(61, "TitleBG/Return");
        Assert.Null(Panel(61));
    }

    [Fact]
    public void ARecordsDetailsAskTheRankAroundTheChildThenTheTop() {
        OpenRecord();
        Reply(GlobalVars.GETRANKFORBOOKURL, new { rank_list = new[] { new { id = "5", ranking = "5", nickname = "Mimi", score = "90" } } });
        EngineHost.Tap(Rows(61)[0].Find("Content/details").gameObject);
        TestApp.RunUntil(() => Shown(64) && Rows(64).Count == 1);
        StubRequest seen = TestApp.Seen(GlobalVars.GETRANKFORBOOKURL);
        // The book rank asks for page 1 around the child ("self"), for the book id of the tapped
        // record.
        Assert.Equal(("1", "b1", "self"), (seen.Fields["page_no"], seen.Fields["book_id"], seen.Fields["position"]));
        Assert.Equal("Book1", Text(64, "TitleBG/BookName"));
        Assert.Equal("Mimi", Row(Rows(64)[0], "Name"));
        // While the child's rank is shown, only the button that switches to the top is visible,
        // and the buttons swap after each switch.
        Assert.True(On(64, "TitleBG/FindTotalBtn") && !On(64, "TitleBG/FindSelfBtn"));

        Reply(GlobalVars.GETRANKFORBOOKURL, new { rank_list = new[] { 1, 2 }.Select(i => new { id = i.ToString(), ranking = i.ToString(), nickname = "N" + i, score = "99" }) });
        Tap(64, "TitleBG/FindTotalBtn");
        TestApp.RunUntil(() => Shown(64) && Rows(64).Count == 2);
        Assert.Equal("top", TestApp.Seen(GlobalVars.GETRANKFORBOOKURL).Fields["position"]);
        Assert.Equal("Book1", Text(64, "TitleBG/BookName"));
        Assert.True(On(64, "TitleBG/FindSelfBtn") && !On(64, "TitleBG/FindTotalBtn"));
        Assert.Equal("1", Row(Rows(64)[0], "Rank"));
        Tap(64, "TitleBG/FindSelfBtn");
        // No reply is queued, so only the model's flag is checked after this tap.
        Assert.True(FamilyRankModel.Instance.IsFindSelf);
    }

    static object Rank(int i, string name) => new { id = i.ToString(), ranking = i.ToString(), nickname = name, score = "9" + i };

    [Fact]
    public void TheRankDetailsAskTheWholeRankAroundTheChildThenTheTopPageByPage() {
        OpenRecord();
        Reply(GlobalVars.GETRANKFORALLURL, new { rank_list = new[] { Rank(8, "Mimi") } });
        Tap(61, "ReadBaseInfo/ReadRank/details");
        TestApp.RunUntil(() => Shown(63) && Rows(63).Count == 1);
        Assert.Equal(("1", "self"), (TestApp.Seen(GlobalVars.GETRANKFORALLURL).Fields["page_no"], TestApp.Seen(GlobalVars.GETRANKFORALLURL).Fields["position"]));
        // Rank(8) gives the score "98", since the score is "9" followed by the rank.
        Assert.Equal(("8", "Mimi", "98"), (Row(Rows(63)[0], "Rank"), Row(Rows(63)[0], "Name"), Row(Rows(63)[0], "Score")));
        Assert.True(On(63, "TitleBG/FindTotalBtn") && !On(63, "TitleBG/FindSelfBtn"));

        Reply(GlobalVars.GETRANKFORALLURL, new { rank_list = new[] { Rank(1, "Leo"), Rank(2, "Mia") } });
        Tap(63, "TitleBG/FindTotalBtn");
        TestApp.RunUntil(() => Shown(63) && Rows(63).Count == 2);
        Assert.Equal("top", TestApp.Seen(GlobalVars.GETRANKFORALLURL).Fields["position"]);
        Assert.True(On(63, "TitleBG/FindSelfBtn") && !On(63, "TitleBG/FindTotalBtn"));
        Reply(GlobalVars.GETRANKFORALLURL, new { rank_list = new[] { Rank(3, "Tom") } });
        EngineHost.Drag(Child(63, "ScrollView_TopToBottom"), new Vector2(0, 300));
        TestApp.RunUntil(() => Rows(63).Count == 3);
        // A pull while the top is shown keeps position "top" and asks for page 2.
        Assert.Equal(("2", "top"), (TestApp.Seen(GlobalVars.GETRANKFORALLURL).Fields["page_no"], TestApp.Seen(GlobalVars.GETRANKFORALLURL).Fields["position"]));
        Assert.Equal("Tom", Row(Rows(63)[2], "Name"));
        Tap(63, "TitleBG/Return");
        Assert.Null(Panel(63));
        // Returning destroys panel 63 and leaves the record panel 61 showing.
        Assert.True(Shown(61));
    }

    [Fact]
    public void TheBalancesHistoricalRecordsListTheAccountPageByPage() {
        OpenFamily();
        Tap(35, BG + "Diamonds");
        Func<int, object> record = i => new { id = i.ToString(), title = "Top-up " + i, money = "+" + i, time = "03-0" + i };
        Reply(GlobalVars.GETACCOUNTDETAILURL, new[] { record(1), record(2) });
        Tap(54, "HistoricalRecords");
        TestApp.RunUntil(() => Shown(62) && Rows(62).Count == 2);
        Assert.Equal(("Top-up 2", "+2", "03-02"), (Row(Rows(62)[1], "Title"), Row(Rows(62)[1], "Money"), Row(Rows(62)[1], "Time")));
        Reply(GlobalVars.GETACCOUNTDETAILURL, new[] { record(2), record(3) });      // a record already shown is not shown again
        EngineHost.Drag(Child(62, "ScrollView_TopToBottom"), new Vector2(0, 300));
        TestApp.RunUntil(() => Rows(62).Count == 3);
        // The second page's repeat of record 2 is dropped, so only record 3 is added.
        Assert.Equal("2", TestApp.Seen(GlobalVars.GETACCOUNTDETAILURL).Fields["page_no"]);
        Assert.Equal("Top-up 3", Row(Rows(62)[2], "Title"));
        Reply(GlobalVars.GETACCOUNTDETAILURL, new[] { record(4) });      // the list still shows its last row: page 3
        EngineHost.Drag(Child(62, "ScrollView_TopToBottom"), new Vector2(0, 300));
        TestApp.RunUntil(() => Rows(62).Count == 4);
        Assert.Equal("3", TestApp.Seen(GlobalVars.GETACCOUNTDETAILURL).Fields["page_no"]);
        Tap(62, "TitleBG/Return");
        Assert.Null(Panel(62));
        // Panel 62 is destroyed on return, and the balance panel 54 stays shown.
        Assert.True(Shown(54));
    }

    [Fact]
    public void TheChannelLabelIsSentAndItsSuccessHidesTheRow() {
        OpenFamily();
        Tap(35, Base + "Channel");
        Tap(56, "Confirm");
        // An empty label shows tip panel 999 and sends no request.
        Assert.True(Shown(999) && Shown(56));
        Assert.Null(TestApp.Seen(GlobalVars.CHANNEL_URL));

        Refuse(GlobalVars.CHANNEL_URL);
        // The surrounding spaces are trimmed before sending, so the request carries "shop-7".
        Child(56, "InputField").GetComponent<InputField>().text = " shop-7 ";
        Tap(56, "Confirm");
        // A refusal shows the server's message in the tip and keeps the channel panel open and its
        // row visible.
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.CHANNEL_URL) != null && Text(999, "Text") == "refused");
        Assert.True(Shown(56) && On(35, Base + "Channel"));

        Reply(GlobalVars.CHANNEL_URL, new object[0]);
        Tap(56, "Confirm");
        TestApp.RunUntil(() => !Shown(56));
        Assert.Equal("shop-7", TestApp.Seen(GlobalVars.CHANNEL_URL).Fields["channel_label"]);
        // Success clears the user's channel flag, which hides the row on panel 35.
        Assert.False(GlobalVars.UserDatas.IsHaveChannel);
        Assert.False(On(35, Base + "Channel"));

        // from elsewhere (no caller: test only): its callback runs on close
        int closed = 0;
        Singleton<FamilySetModel>.Instance.OpenChannelSet(() => closed++);
        Assert.True(Shown(56));
        // The input starts empty when the panel is reopened.
        Assert.Equal("", Child(56, "InputField").GetComponent<InputField>().text);
        Tap(56, "TitleBG/Return");
        Assert.Equal(1, closed);
        Assert.False(Shown(56));
    }

    [Fact]
    public void EnglishAchievementsListTheServedBooks() {
        Reply(GlobalVars.SHOWENGLISHBOOKLIST, new[] { new { book_name = "Cat", time = "03-05", score = "88", word = new[] { "cat", "hat" }, sentence = new[] { "A cat.", "A hat." } } });
        Panels.OpenPanel(87);
        TestApp.RunUntil(() => Rows(87).Count == 1);
        Transform row = Rows(87)[0];
        // Each word is followed by a space and each sentence by a newline.
        Assert.Equal(("Cat", "88", "cat hat ", "A cat.\nA hat.\n"), (Row(row, "Content/Title"), Row(row, "Content/Score"), Row(row, "Content/Word"), Row(row, "Content/Sentence")));
        Assert.Equal("1", TestApp.Seen(GlobalVars.SHOWENGLISHBOOKLIST).Fields["page_no"]);
        Tap(87, "Return");
        Assert.False(Shown(87));
    }

    [Fact]
    public void ExitLoginAsksFirstThenForgetsTheUserAndAboutAndCodeOpen() {
        OpenFamily();
        Reply(GlobalVars.ABOUTME_URL, new { company_desc = "Call us" });
        Tap(35, Base + "AboutMe");
        TestApp.RunUntil(() => Text(80, "Content") == "Call us");
        Tap(80, "BGBottom");
        Tap(35, Base + "ActivationCode");
        // The activation code entry opens the balance panel 54 with its code input and exchange
        // button shown.
        Assert.True(Shown(54) && On(54, "InputField") && On(54, "Exchange"));
        Tap(54, "Return");
        Assert.True(Shown(35) && !Shown(80) && !Shown(54));

        Tap(35, Base + "ExitLogin");
        Assert.True(Shown(32));
        // RightBtn dismisses the question and keeps the token and the user.
        Tap(32, "RightBtn");
        Assert.Equal("test-token", GlobalVars.AUTH_TOKEN);
        Assert.NotNull(GlobalVars.UserDatas);

        PlayerPrefs.SetString("access_token", "test-token");
        Singleton<TaskModel>.Instance.CurTaskState = 2;
        Tap(35, Base + "ExitLogin");
        Tap(32, "LeftBtn");
        // LeftBtn logs out. It clears the token, the user, the saved access_token and the task
        // state, tells the account server, and targets the start scene.
        Assert.Equal("", GlobalVars.AUTH_TOKEN);
        Assert.Null(GlobalVars.UserDatas);
        Assert.False(PlayerPrefs.HasKey("access_token"));
        Assert.Equal(-1, Singleton<TaskModel>.Instance.CurTaskState);
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.ACCOUNTBASE_URL + "api/v1/unlogin") != null);
        Assert.Equal(GlobalVars.START_SCENE, GlobalVars.CurLoadScene);
    }

    [Fact]
    public void ReturnFromABooksNetworkSettingClosesBothPagesAndTheHomeEntryCountsAgain() {
        // With IsMainEnter false, OpenNetworkSet opens panel 35 with the network panel 39 on top
        // of it.
        Singleton<FamilySetModel>.Instance.IsMainEnter = false;
        Singleton<FamilySetModel>.Instance.OpenNetworkSet();
        TestApp.RunUntil(() => Text(35, BG + "HeadInfo/Name") == "Mimi");
        Assert.True(Shown(39));
        Tap(35, BG + "Return");
        // Return on panel 35 closes both panels and sets the flag back to true for the next home
        // entry.
        Assert.False(Shown(35) || Shown(39));
        Assert.True(Singleton<FamilySetModel>.Instance.IsMainEnter);
    }

    [Fact]
    public void ReturnFromTheHomesEntryLandsOnTheHomeWithTheCameraBack() {
        // Lets the home panel and the scanner start before the family button is tapped.
        EngineHost.RunFrames(3);
        Tap(1, "FamilyBtn");                                  // the home's entry: matching off
        Answer(true);
        TestApp.RunUntil(() => Text(35, BG + "HeadInfo/Name") == "Mimi");
        CoverScanController scanner = UnityEngine.Object.FindObjectOfType<CoverScanController>();
        // While the family panel is open, cloud matching and the AR behaviour are off.
        Assert.False(VoidARNative.CloudMatching || scanner.GetComponent<VoidARBehaviour>().enabled);
        // The camera is hidden here so the assertions below can show that Return restores it
        // together with matching.
        GlobalVars.CameraIsShow = false;
        scanner.CameraPlane.SetActive(false);
        Tap(35, BG + "Return");
        Assert.True(Shown(1) && !Shown(35));
        Assert.True(GlobalVars.CameraIsShow && scanner.CameraPlane.activeSelf);
        Assert.True(VoidARNative.CloudMatching && scanner.GetComponent<VoidARBehaviour>().enabled);
    }
}
