/*
 * Drives the scanner scene's home screen through canned server replies: `TestApp.Reply` sets the
 * answer for a URL, `TestApp.Seen` and `Server.Requests` show what the app sent, and
 * `RunUntil`/`RunFrames` step the engine until a panel or state appears. The constructor gives
 * each test a fresh scanner plus a no-task reply and an empty task-result reply, so a test only
 * replaces the replies it cares about. Tests then load the scene and click children of numbered
 * panels by path. They check panel visibility, texts, requests made, camera index and mirroring,
 * and whether cloud matching and `VoidARBehaviour` are on.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 6: the home screen (panel 1 over the scanner): its entries, today's task and the start-up pop-ups.
public class HomeTests {
    /// <summary>
    /// Three guide videos in a fixed order. The guide test expects SuJiao to play the first URL and
    /// ShouJi the third, so reordering this array breaks that test.
    /// </summary>
    const string Videos = "[{\"video_url\":\"http://v/1.mp4\",\"video_name\":\"sujiao\"},{\"video_url\":\"http://v/2.mp4\",\"video_name\":\"pincha\"},{\"video_url\":\"http://v/3.mp4\",\"video_name\":\"shouji\"}]";
    /// <summary>
    /// Besides the plan and book names shown in panel 51, this reply has maintaincode "1" with
    /// notice fields. That is why the start-up test expects panel 66 to be open alongside 51.
    /// </summary>
    const string Today = "{\"errorcode\":0,\"maintaincode\":\"1\",\"maintain_notice\":\"new version\",\"maintain_publisher\":\"team\",\"maintain_publish_time\":\"today\",\"info\":{\"plan_cover\":\"\",\"plan_name\":\"Animals\",\"book_name\":\"The Cat\"}}";

    /// <summary>
    /// xUnit builds a new instance for every test, so these defaults are reset before each one.
    /// </summary>
    public HomeTests() {
        Scanner.Fresh();
        // A null type is concatenated as an empty string, so the default reply has is_task 0 and
        // task_type "".
        Task(0, null);
        TestApp.Reply(GlobalVars.GETTASKRESULT_URL, "{\"errorcode\":0,\"info\":{}}");
    }

    /// <summary>
    /// The task id is always "7". Panel 81 and the daily banner therefore read "NO.7", and the
    /// banner reads "NO.7 Read two books".
    /// </summary>
    static void Task(int isTask, string type) =>
        TestApp.Reply(GlobalVars.GETTASK_URL, "{\"errorcode\":0,\"info\":{\"is_task\":" + isTask + ",\"task_type\":\"" + type + "\",\"task_id\":\"7\",\"task_desc\":\"Read two books\"}}");
    /// <summary>
    /// Reads only the child's own active flag, not whether its parents are active.
    /// </summary>
    static bool Active(string path) => Scanner.Find(1, path).activeSelf;
    /// <summary>
    /// Counts requests by URL path alone, so the host and any query string do not matter when
    /// comparing.
    /// </summary>
    static int Asked(string url) => TestApp.Server.Requests.Count(r => r.Path == new System.Uri(url).AbsolutePath);

    [Fact]
    public void StartUpPopUpsRunOnceInTheirOrder() {
        // Cleared before `Load` so the start-up pop-up chain can run. The end of this test checks
        // that it runs only once per load.
        GlobalVars.ReadPlanPromptInit = false;
        TestApp.Reply(GlobalVars.REGISTERPROMPT_URL, "{\"errorcode\":0,\"msg\":\"Welcome!\"}");
        TestApp.Reply(GlobalVars.USERHELP_URL, "{\"errorcode\":0,\"info\":" + Videos + "}");
        TestApp.Reply(GlobalVars.ACTIVITY_URL, "{\"errorcode\":0,\"info\":{\"img\":{\"img_url\":\"\",\"skip_url\":\"http://a/act\",\"btn\":\"Join\"}}}");
        TestApp.Reply(GlobalVars.GETTODAYYASKONINDEXURL, Today);
        Scanner.Load();
        // The register prompt (69) comes first and shows the `msg` text from its reply.
        TestApp.RunUntil(() => Scanner.Shown(69));
        Assert.Equal("Welcome!", Scanner.Find(69, "Text").GetComponent<Text>().text);
        TestApp.RunUntil(() => Scanner.Shown(68));          // 3 s, the task again, then the help videos
        // Two task requests by the time the help videos show: one at load and the repeat that
        // comes after the 3-second wait.
        Assert.Equal(2, Asked(GlobalVars.GETTASK_URL));

        // Skipping the guide closes 68 and leads on to the activity pop-up (67). Its button text
        // comes from the reply's `btn`.
        Scanner.Click(68, "Guide/Skip");
        TestApp.RunUntil(() => Scanner.Shown(67));
        Assert.False(Scanner.Shown(68));
        Assert.Equal("Join", Scanner.Find(67, "GoBtn/Text").GetComponent<Text>().text);
        Scanner.Click(67, "CloseBtn");
        TestApp.RunUntil(() => Scanner.Shown(51));
        Assert.True(Scanner.Shown(66));                     // the maintenance notice
        Assert.Equal(("Animals", "The Cat"), (Scanner.Find(51, "PlanName").GetComponent<Text>().text, Scanner.Find(51, "BookName").GetComponent<Text>().text));
        // Cloud matching stays off while today's-task panel 51 is open. Closing it turns matching
        // back on and enables `VoidARBehaviour`.
        Assert.False(VoidARNative.CloudMatching);
        Scanner.Click(51, "CloseBtn");
        Assert.True(VoidARNative.CloudMatching && Scanner.Controller.GetComponent<VoidARBehaviour>().enabled);

        // Re-activating Main and running 30 frames must not ask for the register prompt again.
        Scanner.Main.SetActive(false);                       // back on the home screen: no second round
        Scanner.Main.SetActive(true);
        EngineHost.RunFrames(30);
        Assert.Equal(1, Asked(GlobalVars.REGISTERPROMPT_URL));
    }

    [Fact]
    public void WithoutGuideVideosTheTaskPanelsCloseGoesOnToTheActivity() {
        GlobalVars.ReadPlanPromptInit = false;
        // An empty help list means panel 68 never opens. Instead the chain stops at task panel 81,
        // and the activity (67) waits for 81's bottom area to be tapped.
        TestApp.Reply(GlobalVars.USERHELP_URL, "{\"errorcode\":0,\"info\":[]}");
        TestApp.Reply(GlobalVars.ACTIVITY_URL, "{\"errorcode\":0,\"info\":{\"img\":{\"img_url\":\"\",\"skip_url\":\"http://a/act\",\"btn\":\"Join\"}}}");
        Scanner.Load();
        TestApp.RunUntil(() => Scanner.Shown(81));
        EngineHost.RunFrames(30);
        Assert.False(Scanner.Shown(67));
        Scanner.Click(81, "BGBottom");
        TestApp.RunUntil(() => Scanner.Shown(67));
    }

    [Fact]
    public void ANonJsonReplySkipsItsPopUpAndHiddenH5ShowsNoneAndNoEntries() {
        GlobalVars.ReadPlanPromptInit = false;
        // HTML instead of JSON for all three pop-up URLs. Each of those pop-ups is skipped, yet
        // the chain still reaches panel 51.
        foreach (string url in new[] { GlobalVars.REGISTERPROMPT_URL, GlobalVars.USERHELP_URL, GlobalVars.ACTIVITY_URL }) TestApp.Reply(url, "<html>down</html>");
        TestApp.Reply(GlobalVars.GETTODAYYASKONINDEXURL, Today);
        Scanner.Load();
        TestApp.RunUntil(() => Scanner.Shown(51));
        Assert.False(Scanner.Shown(69) || Scanner.Shown(68) || Scanner.Shown(67));

        // Second half: a new load with `IsHideH5` set. Even with a new task pending, no register
        // prompt is requested and none of the nine entries is active.
        Scanner.Fresh();
        GlobalVars.ReadPlanPromptInit = false;
        GlobalVars.IsHideH5 = true;
        Task(1, "new");
        Scanner.Load();
        EngineHost.RunFrames(60);
        // `Seen` gives null when no request went to that URL.
        Assert.Null(TestApp.Seen(GlobalVars.REGISTERPROMPT_URL));
        foreach (string entry in new[] { "FamilyBtn", "Diamonds", "VideoBtn", "BookBtn", "ReadTreeBtn", "AIChatBtn", "ContactInfo", "UserLevelInfo", "NewTask" })
            Assert.False(Active(entry), entry);
    }

    [Fact]
    public void SwitchCameraScaleAndLanguage() {
        Scanner.Load();
        Assert.True(Active("CameraBG/SwitchCameraBtn") && Active("CameraBG/ScaleBtn") && Scanner.Controller.CameraPlane.activeSelf);   // the first home
        Scanner.Click(1, "CameraBG/SwitchCameraBtn");
        // The first switch selects camera 1, mirrored, and while `IsCN` holds plays the Chinese
        // clip. The second switch returns to camera 0, unmirrored.
        Assert.Equal((1, 1, true), (GlobalVars.CameraDevice_Idx, VoidARNative.CameraIndex, VoidARNative.Mirror));
        Assert.EndsWith("cameraqiancn", Scanner.Voice);
        Scanner.Click(1, "CameraBG/SwitchCameraBtn");
        Assert.Equal((0, 0, false), (GlobalVars.CameraDevice_Idx, VoidARNative.CameraIndex, VoidARNative.Mirror));

        // Scale hides Main's first child and the camera plane's renderer. CameraBG stays active
        // with its Image disabled, and a second click shows them again.
        Scanner.Click(1, "CameraBG/ScaleBtn");
        Assert.False(Scanner.Main.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(Scanner.Controller.CameraPlane.GetComponent<MeshRenderer>().enabled);
        Assert.True(Active("CameraBG") && !Scanner.Find(1, "CameraBG").GetComponent<Image>().enabled);
        Scanner.Click(1, "CameraBG/ScaleBtn");
        Assert.True(Scanner.Main.transform.GetChild(0).gameObject.activeSelf && Scanner.Controller.CameraPlane.GetComponent<MeshRenderer>().enabled);

        // Switching the language to English swaps which flag child is active. The same camera
        // button then plays the English clip.
        Scanner.Click(1, "CNAndEn/BG");
        Assert.Equal((false, true, false), (GlobalVars.IsCN, Active("CNAndEn/BG/EN"), Active("CNAndEn/BG/CN")));
        Scanner.Click(1, "CameraBG/SwitchCameraBtn");
        Assert.EndsWith("cameraqianen", Scanner.Voice);
    }

    [Theory]
    [InlineData("FamilyBtn")]
    [InlineData("Diamonds")]
    public void FamilyAndCoinsStopMatchingAndOpenTheParentsCheck(string entry) {
        Scanner.Load();
        Scanner.Click(1, entry);
        Assert.True(Scanner.Shown(31));
        Assert.False(VoidARNative.CloudMatching);
        Assert.False(Scanner.Controller.GetComponent<VoidARBehaviour>().enabled);
    }

    [Fact]
    public void VideoAndBookOpenTheirPagesAndThePageMessagesAreHeard() {
        // The managers are set up and B5's folder exists before caching, so the later delete
        // message can be checked against both the folder and the cache entry.
        FileManager.Init();
        CacheManager.Init();
        Directory.CreateDirectory(Path.Combine(FileManager.PackagePath, "B5"));
        CacheManager.CacheBookPackage("B5", "Five", "", "read", "1", 10);
        Scanner.Load();
        Scanner.Click(1, "VideoBtn");
        // `Single` requires exactly one live web view. The book button reuses it and only changes
        // its URL.
        UniWebView web = UniWebView.LiveViews.Single();
        Assert.StartsWith(GlobalVars.VIDEOURL + "?", web.Url);
        Scanner.Click(1, "BookBtn");
        Assert.StartsWith(GlobalVars.FAMILYURL + "?", web.Url);
        Assert.True(web.Shown);
        UniWebView.SimulatePageFinished();
        // Once the page finishes, the JavaScript sent to it lists the locally cached book B5.
        Assert.Contains(web.EvaluatedJavaScript, js => js.Contains("\"LocalBooks\",\"B5\""));

        UniWebView.SimulateMessage("uniwebview://deleteBookById?data=B5");
        Assert.False(Directory.Exists(Path.Combine(FileManager.PackagePath, "B5")));
        Assert.Null(CacheManager.GetBookPackageCacheSet("B5"));
        // The message's URL lacks the slashes after "https:". The URL actually opened has them.
        UniWebView.SimulateMessage("uniwebview://openSystemBrowser?url=https:www.example.com/shop");
        Assert.Equal("https://www.example.com/shop", Application.OpenedURLs.Last());
        UniWebView.SimulateMessage("uniwebview://exit");
        Assert.False(web.Shown);
    }

    [Fact]
    public void ReadTreeAIChatAndContact() {
        Scanner.Load();
        Scanner.Click(1, "ReadTreeBtn");
        Assert.True(Scanner.Shown(47));
        Assert.Null(GameObject.FindGameObjectWithTag("3D"));
        Assert.False(VoidARNative.CloudMatching);
        // Cleared by hand so that Return is seen to set it back to true.
        GlobalVars.CameraIsShow = false;
        Scanner.Click(47, "Return");                         // the home as the family settings' Return leaves it
        Assert.False(Scanner.Shown(47));
        Assert.NotNull(GameObject.FindGameObjectWithTag("3D"));
        Assert.True(GlobalVars.CameraIsShow && VoidARNative.CloudMatching && Scanner.Controller.GetComponent<VoidARBehaviour>().enabled);
        Scanner.Click(1, "ContactInfo");
        Assert.True(Scanner.Shown(80));
        Scanner.Click(1, "AIChatBtn");
        // AI chat only records the AI scene as the one to load.
        Assert.Equal(GlobalVars.AI_SCENE, GlobalVars.CurLoadScene);
    }

    [Fact]
    public void TodaysTaskShowsItsEntryAndBannerAndOpensTheTaskPanel() {
        // A "new" task shows the NewTask entry, never EveryTask. Its panel 81 starts with Undone
        // showing.
        Task(1, "new");
        Scanner.Load();
        TestApp.RunUntil(() => Active("NewTask"));
        Assert.False(Active("EveryTask"));
        Scanner.Click(1, "NewTask");
        Assert.True(Scanner.Shown(81));
        Assert.Equal(("NO.7", "Read two books"), (Scanner.Find(81, "TaskID").GetComponent<Text>().text, Scanner.Find(81, "TaskDesc").GetComponent<Text>().text));
        Assert.True(Scanner.Find(81, "Undone").activeSelf && !Scanner.Find(81, "Done").activeSelf);
        // Matching is turned off first, so the check after closing 81 proves that closing turns it
        // back on.
        ResManager.GetInstance().GetCompentForID<MainView>(1).CloseCloudAI();
        Scanner.Click(81, "BGBottom");                       // the home's entry: its scanning comes back
        Assert.False(Scanner.Shown(81));
        Assert.True(VoidARNative.CloudMatching && Scanner.Controller.GetComponent<VoidARBehaviour>().enabled);

        Scanner.Fresh();
        // A "daily" task shows EveryTask and a sliding banner instead of NewTask.
        Task(1, "daily");
        Scanner.Load();
        TestApp.RunUntil(() => Active("EveryTask"));
        Assert.False(Active("NewTask"));
        Assert.True(Active("EveryTaskObj/EveryTaskNew"));
        Assert.Equal("NO.7 Read two books", Scanner.Find(1, "EveryTaskObj/EveryTaskNew/Info").GetComponent<Text>().text);
        var banner = (RectTransform)Scanner.Find(1, "EveryTaskObj/EveryTaskNew").transform;
        // At 30 frames a second: 2 s in, the banner has slid to x 0. After 6 s it is back at its
        // own width, i.e. out of view.
        EngineHost.RunFrames(30 * 2);
        Assert.Equal(0f, banner.localPosition.x);
        EngineHost.RunFrames(30 * 4);
        Assert.Equal(banner.sizeDelta.x, banner.localPosition.x);  // back out after 3 s
        Scanner.Click(1, "EveryTask");
        Assert.True(Scanner.Shown(81));
    }

    [Fact]
    public void TheVideoGuidesSkipReportsTheNewTasksFirstStep() {
        Task(1, "new");
        Scanner.Load();
        TestApp.RunUntil(() => Active("NewTask"));
        // Opens the video guide directly. Its Guide part shows, and the PromptUI part stays hidden
        // until a video ends.
        Singleton<TaskModel>.Instance.OpenTaskStart(Newtonsoft.Json.Linq.JArray.Parse(Videos), null);
        Assert.True(Scanner.Find(68, "Guide").activeSelf && !Scanner.Find(68, "PromptUI").activeSelf);
        Scanner.Click(68, "Guide/Skip");
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.GETTASKRESULT_URL) != null);
        var sent = TestApp.Seen(GlobalVars.GETTASKRESULT_URL).Fields;
        // The skip reports task type "new" with task_id "1", not the task's own id "7".
        Assert.Equal(("new", "1"), (sent["task_type"], sent["task_id"]));
    }

    [Theory]
    [InlineData("Guide/SuJiao", "http://v/1.mp4", 0)]
    [InlineData("Guide/ShouJi", "http://v/3.mp4", 1)]     // the phone version: the home's ChangeCamera (index 1, mirrored)
    public void AGuideVersionPlaysInPanel4AndAtItsEndThePromptShows(string version, string url, int camera) {
        Scanner.Load();
        Singleton<TaskModel>.Instance.OpenTaskStart(Newtonsoft.Json.Linq.JArray.Parse(Videos), null);
        Scanner.Click(68, version);
        Assert.True(Scanner.Shown(4));
        Assert.Equal(url, ResManager.GetInstance().GetCompentForID<PlayVideoView>(4).videoPlayer.url);
        // `SimulateReady` returns above zero only once panel 4's player has been prepared, so
        // `RunUntil` retries it each step.
        TestApp.RunUntil(() => VoidVideoPlayer.SimulateReady(64, 64, 0) > 0);
        VoidVideoPlayer.SimulateEnd();
        Assert.False(Scanner.Shown(4));
        Assert.True(Scanner.Find(68, "PromptUI").activeSelf && !Scanner.Find(68, "Guide").activeSelf);
        // Only the phone version changes the camera: it leaves index 1, mirrored, while SuJiao
        // keeps index 0, unmirrored.
        Assert.Equal((camera, camera, camera == 1), (GlobalVars.CameraDevice_Idx, VoidARNative.CameraIndex, VoidARNative.Mirror));
    }
}
