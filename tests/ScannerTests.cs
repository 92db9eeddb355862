/*
 * Drives the scanner scene through the engine host and the web stub. Scanner.Fresh sets shared
 * state to a logged-in, non-VIP user and has to run before Scanner.Load. The helpers then read
 * panels that ResManager keeps, by id and child path. Each ScannerTests case starts from the
 * constructor, which calls Fresh and answers the GETTASK and GETTASKRESULT URLs. A case then loads
 * the scene, feeds fake scans through VoidARNative and runs frames until the scene reacts. Most
 * replies are written before Load, so that the request finds them when it goes out.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Issue 6: the scanner scene, logged in: the camera scans a cover, the book is fetched, the package scene follows.
public static class Scanner {
    // A logged-in, non-VIP user (as LoginController leaves it) in a fresh scanner scene; its task and pop-ups not yet fetched.
    public static void Fresh() {
        // TestApp.Fresh resets the engine, the data folder and GlobalVars' start values. The lines
        // below then set only the values these tests rely on.
        TestApp.Fresh();
        // Puts the fake AR device back to its start, so CameraOpen, Capturing and CloudMatching
        // reflect only the scene loaded in this test.
        VoidARNative.ResetDevice();
        VoidAR.GetInstance().unloadResource();     // as the last scene's AR camera did when it went
        // The first test reads these numbers back from the home panel: gold 12, level 3, and
        // progress 2 of 5 shown as "2/5".
        GlobalVars.UserDatas = new UserData { Sex = "1", UserGold = 12, UserLevel = 3, UserCurProcess = 2, UserTotalProcess = 5 };
        GlobalVars.FileInit = GlobalVars.GuideInit = GlobalVars.IsHideH5 = false;
        GlobalVars.ReadPlanPromptInit = true;     // the start-up pop-ups: HomeTests turn them on
        GlobalVars.CameraDevice_Idx = 0;
        GlobalVars.IsCN = true;
        // Left null so tests can wait for them to be set, such as CurLoadScene becoming
        // PACKAGE_SCENE or BookId becoming the scanned id.
        GlobalVars.CurLoadScene = GlobalVars.BookId = null;
        GlobalVars.bookList = null;
        Singleton<NoticeModel>.Instance.Code = null;
        // TaskModel is a singleton that outlives scenes. Its flags, callbacks and success pages
        // are cleared here, or one test's state would carry into the next.
        TaskModel task = Singleton<TaskModel>.Instance;
        task.TodayIsTask = 0;
        task.CurTaskType = null;
        task.CallBack = task.InitTaskCallBack = null;
        task.SuccessPageList.Clear();
        // Scenes named in SceneManager.LoadScene are built by Scenes.Build.
        EngineHost.SceneBuilder = Scenes.Build;
    }

    public static void Load() {
        SceneManager.LoadScene(GlobalVars.SCANNER_SCENE);
        // Three frames let the scene's start-up run, so panel 1 and the ARCamera object exist
        // before the tests look them up.
        EngineHost.RunFrames(3);
    }

    public static GameObject Main => ResManager.GetInstance().GetGameObject(1);
    /// <summary>
    /// Throws a NullReferenceException instead of returning null when the panel or the path is
    /// absent, because Transform.Find yields null there.
    /// </summary>
    public static GameObject Find(int panel, string path) => ResManager.GetInstance().GetGameObject(panel).transform.Find(path).gameObject;
    /// <summary>
    /// Invokes the onClick listeners directly, without any pointer event, so the button's
    /// interactable state is not consulted.
    /// </summary>
    public static void Click(int panel, string path) => Find(panel, path).GetComponent<Button>().onClick.Invoke();
    /// <summary>
    /// The null check comes first because a panel that was never opened has no object.
    /// activeInHierarchy is also false while a parent is hidden.
    /// </summary>
    public static bool Shown(int panel) => ResManager.GetInstance().GetGameObject(panel) != null && ResManager.GetInstance().GetGameObject(panel).activeInHierarchy;
    /// <summary>
    /// Null while panel 999 is hidden, so RunUntil(() =&gt; Scanner.Error != null) waits for a
    /// message. An old message stays readable until the panel is deactivated.
    /// </summary>
    public static string Error => Shown(999) ? Find(999, "Text").GetComponent<Text>().text : null;
    /// <summary>
    /// The name of the clip AudioManager is playing. The tests match its end or a pattern, not the
    /// whole name.
    /// </summary>
    public static string Voice => SingletonMonoBehaviour<AudioManager>.Instance.GetPlayName();
    /// <summary>
    /// Looked up by name on every use, so it refers to the ARCamera of the scene that is loaded
    /// now.
    /// </summary>
    public static CoverScanController Controller => GameObject.Find("ARCamera").GetComponent<CoverScanController>();
}

public class ScannerTests {
    /// <summary>
    /// One book, B1, with layer 2. The successful scan expects BookLayer to take the layer and
    /// bookList[0] to take this info entry.
    /// </summary>
    const string Book = "{\"errorcode\":0,\"layer\":2,\"info\":[{\"id\":\"B1\",\"zip_url\":\"x.zip\"}]}";

    public ScannerTests() {
        Scanner.Fresh();
        // Every test gets answers for the two task URLs, so requests to them never fail. A test
        // writes its own GETBOOK reply when it needs one.
        TestApp.Reply(GlobalVars.GETTASKRESULT_URL, "{\"errorcode\":0,\"info\":{}}");
        TestApp.Reply(GlobalVars.GETTASK_URL, "{\"errorcode\":0,\"info\":{\"is_task\":0}}");
    }

    [Fact]
    public void LoggedInTheCameraMatchesAndHomeShowsTheUserThenGuideVoicesUntilATap() {
        Scanner.Load();
        // Loading with a logged-in user opens the camera, starts capture and turns on cloud
        // matching in the same start-up.
        Assert.True(VoidARNative.CameraOpen && VoidARNative.Capturing && VoidARNative.CloudMatching);
        Assert.Equal("12", Scanner.Find(1, "Diamonds/Num").GetComponent<Text>().text);
        Assert.Equal("3", Scanner.Find(1, "UserLevelInfo/levelIcon/Text").GetComponent<Text>().text);
        Assert.Equal("2/5", Scanner.Find(1, "UserLevelInfo/Slider/num").GetComponent<Text>().text);
        Assert.True(Scanner.Find(1, "FamilyBtn/CUserIcon").activeSelf);
        // The icon must have a sprite, not only be active.
        Assert.NotNull(Scanner.Find(1, "FamilyBtn/CUserIcon").GetComponent<CircleImage>().sprite);
        Assert.False(Scanner.Find(1, "FamilyBtn/VipIcon").activeSelf);
        Assert.EndsWith("entermaincn", Scanner.Voice);     // the welcome voice, then the guide hides
        Assert.False(GameObject.Find("GuildCanvas").transform.Find("yindao704OBJ").gameObject.activeSelf);

        // Six seconds at 30 frames each. By then a guide voice ending in no1cn or no2cn is
        // playing.
        EngineHost.RunFrames(30 * 6);
        Assert.Matches("no[12]cn$", Scanner.Voice);
        Scanner.Click(1, "VideoBtn");                       // a tap stops the guide voices
        // A sound the test starts itself. If the guide voices carried on, one of them would
        // replace it within the next 21 seconds.
        SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/mark");
        EngineHost.RunFrames(30 * 21);
        Assert.EndsWith("mark", Scanner.Voice);
    }

    [Fact]
    public void AScannedCoverIsFetchedAndTheBookGoesToThePackageScene() {
        TestApp.Reply(GlobalVars.GETBOOK_URL, Book);
        Scanner.Load();
        // Reports marker B1 as found by the camera.
        VoidARNative.Scan("B1");
        // A single frame is enough for the scene to stop cloud matching, start the mascot's
        // success animation and save the cover as B1.jpg.
        EngineHost.Step();
        Assert.False(VoidARNative.CloudMatching);
        Assert.True(GameObject.Find("Dayanlu").GetComponent<Animation>().IsPlaying(GlobalVars.DAYANLU_SUCCESS));
        Assert.True(File.Exists(Path.Combine(FileManager.CoverPath, "B1.jpg")));
        // The three conditions together show the book reply was parsed and the id kept, not just
        // that the request went out.
        TestApp.RunUntil(() => GlobalVars.bookList != null && GlobalVars.BookId == "B1" && TestApp.Seen(GlobalVars.GETBOOK_URL) != null);
        // Two more frames so the scene change to the package scene is requested.
        EngineHost.RunFrames(2);

        Assert.Equal("1", TestApp.Seen(GlobalVars.GETTASKRESULT_URL).Fields["task_id"]);
        var sent = TestApp.Seen(GlobalVars.GETBOOK_URL).Fields;
        // The request carries the scanned id, the recognition name, and camera "0", with
        // CameraDevice_Idx left at 0 by Fresh.
        Assert.Equal(("B1", "voidar", "0"), (sent["book_id"], sent["recognition"], sent["camera"]));
        Assert.Equal("B1", (string)GlobalVars.bookList[0]["id"]);
        Assert.Equal(2, GlobalVars.BookLayer);
        Assert.EndsWith("success", Scanner.Voice);
        // CurLoadScene holds the scene that was asked for, so this checks the request to change
        // scene, not a finished load.
        Assert.Equal(GlobalVars.PACKAGE_SCENE, GlobalVars.CurLoadScene);
    }

    [Fact]
    public void TheMascotPlaysEachAnimationToItsOwnEndThenTheDefault() {
        Scanner.Load();
        Animation anim = GameObject.Find("Dayanlu").GetComponent<Animation>();
        // Gives the Animation a DAYANLU_NO clip of 2 s, so its end time is known.
        anim.AddClip(new AnimationClip { name = GlobalVars.DAYANLU_NO, length = 2 }, GlobalVars.DAYANLU_NO);
        SingletonMonoBehaviour<Dayanlu>.Instance.Play(GlobalVars.DAYANLU_SUCCESS);    // 1 s
        // 15 frames is half a second into the 1 s success clip.
        EngineHost.RunFrames(15);
        SingletonMonoBehaviour<Dayanlu>.Instance.Play(GlobalVars.DAYANLU_NO);         // 2 s, not cut by the first one's end
        // 45 frames is 1.5 s into the 2 s clip and well past where the 1 s clip ended. The second
        // clip must therefore still be running.
        EngineHost.RunFrames(45);
        Assert.True(anim.IsPlaying(GlobalVars.DAYANLU_NO));
        // 20 more frames bring it to 65 frames, about 2.17 s, past its end, so the default clip
        // has taken over.
        EngineHost.RunFrames(20);
        Assert.True(anim.IsPlaying(GlobalVars.DAYANLU_DEFAULT));
    }

    [Theory]
    [InlineData("{\"errorcode\":0,\"info\":[],\"resultmsg\":\"这本书还没有上架\"}", "这本书还没有上架")]
    [InlineData("<html>oops</html>", "没有查询到这本书阅读资源，换本书试试吧！")]
    [InlineData(null, "绘本下载出错，请重试")]
    public void ABadBookReplyShowsItsMessageAndMatchesAgain(string reply, string message) {
        // With a null reply no file is written, so the book request gets no answer and the
        // download-failure message is expected.
        if (reply != null) TestApp.Reply(GlobalVars.GETBOOK_URL, reply);
        Scanner.Load();
        VoidARNative.Scan("B1");
        TestApp.RunUntil(() => Scanner.Error != null);
        Assert.Equal(message, Scanner.Error);
        // After a failed book the camera is back to cloud matching, which lets the second scan
        // below go through.
        Assert.True(VoidARNative.CloudMatching);
        Assert.NotEqual(GlobalVars.PACKAGE_SCENE, SceneManager.GetActiveScene().name);

        TestApp.Reply(GlobalVars.GETBOOK_URL, Book);        // the next scan goes through
        // Two frames pass before rescanning, so the scene has settled after the error.
        EngineHost.RunFrames(2);
        VoidARNative.Scan("B1");
        TestApp.RunUntil(() => GlobalVars.CurLoadScene == GlobalVars.PACKAGE_SCENE);
    }

    [Theory]
    [InlineData(null, "您已处于断网状态，没有缓存过这本书！")]
    [InlineData(GlobalVars.AUDIOREAD, null)]
    [InlineData("read", "您已处于断网状态，这本书不能离线阅读！")]
    public void OfflineSavedCoversAreMarkersAndOnlyACachedAudioBookOpens(string feature, string message) {
        // The file and cache managers are set up first, so the cover and the cached entry land
        // where the scene looks after Load.
        FileManager.Init();
        CacheManager.Init();
        // A one-byte cover for B7. Offline, saved covers are loaded as AR targets, so this file is
        // what lets B7 be recognised.
        FileManager.SaveFile(Path.Combine(FileManager.CoverPath, "B7.jpg"), new byte[] { 1 });
        if (feature != null) {
            Directory.CreateDirectory(Path.Combine(FileManager.PackagePath, "B7"));
            // Only cases with a feature get a package folder and a cache entry. AUDIOREAD then
            // opens the reader, while "read" is refused with a message.
            CacheManager.CacheBookPackage("B7", "Seven", "", feature, "1", 10);
        }
        // Set before Load so the scene starts offline.
        Application.internetReachability = NetworkReachability.NotReachable;
        Scanner.Load();
        Assert.Contains(Path.Combine(FileManager.CoverPath, "B7.jpg"), VoidARNative.Targets);

        VoidARNative.Scan("B7");
        // Waits until the scan has settled into either the expected message or a request for the
        // reader.
        TestApp.RunUntil(() => GlobalVars.BookId == "B7" && (Scanner.Error == message || GlobalVars.CurLoadScene == "BookReader"));
        // When the book is refused, CurLoadScene keeps the null that Fresh gave it.
        Assert.Equal(message == null ? "BookReader" : null, GlobalVars.CurLoadScene);
        // Offline, no task result is ever requested.
        Assert.Null(TestApp.Seen(GlobalVars.GETTASKRESULT_URL));
    }

    [Fact]
    public void OfflineABookWithoutACacheMayBeScannedAgain() {
        FileManager.Init();
        CacheManager.Init();
        FileManager.SaveFile(Path.Combine(FileManager.CoverPath, "B7.jpg"), new byte[] { 1 });
        Application.internetReachability = NetworkReachability.NotReachable;
        Scanner.Load();
        // The second round checks that, after a refusal, the same cover can be recognised and
        // refused again.
        for (int i = 0; i < 2; i++) {
            VoidARNative.Scan("B7");
            TestApp.RunUntil(() => Scanner.Error == "您已处于断网状态，没有缓存过这本书！");
            // Hides the message panel, so the next round waits for a new message instead of
            // matching the old one.
            ResManager.GetInstance().GetGameObject(999).SetActive(false);
            // The marker is lost before the next scan, as when the camera moves off the cover.
            VoidARNative.LookAway();
            EngineHost.RunFrames(2);
        }
    }

    [Fact]
    public void ATrackedMarkerLeavesTheOtherMarkersSizes() {
        Scanner.Load();
        // Marker a starts with a 5×5 size; b has none set.
        BookMarker[] markers = { new BookMarker("a", null) { Size = new Vector2(5, 5) }, new BookMarker("b", null) };
        foreach (BookMarker m in markers) {
            // Each marker gets a one-byte image file at its path before it is added as a target.
            m.SetPath(Path.Combine(Application.persistentDataPath, m.markerKey + ".jpg"));
            File.WriteAllBytes(m.GetPath(), new byte[] { 1 });
            VoidAR.GetInstance().addTargetNew(m);
        }
        VoidARNative.Scan("b");
        EngineHost.RunFrames(2);
        // Tracking b must leave a's size as it was.
        Assert.Equal(new Vector2(5, 5), markers[0].Size);
    }

    [Fact]
    public void PauseClosesTheCameraResumeReopensItAndTheNativeSpeakCallBackFetchesTheBook() {
        TestApp.Reply(GlobalVars.GETBOOK_URL, Book);
        Scanner.Load();
        GameObject camera = GameObject.Find("ARCamera");
        // SendMessage calls the camera object's pause handler the way the engine does when the app
        // is paused.
        camera.SendMessage("OnApplicationPause", true);
        Assert.False(VoidARNative.CameraOpen);
        camera.SendMessage("OnApplicationPause", false);
        Assert.True(VoidARNative.CameraOpen && VoidARNative.Capturing);

        // The test sets BookId in place of a scan and expects that id as book_id in the book
        // request.
        GlobalVars.BookId = "B1";
        camera.SendMessage("SpeakCallBack");
        TestApp.RunUntil(() => GlobalVars.CurLoadScene == GlobalVars.PACKAGE_SCENE);
        Assert.Equal("B1", TestApp.Seen(GlobalVars.GETBOOK_URL).Fields["book_id"]);
    }

    [Fact]
    public void TheNativeCallbackStillReachesTheSdkAfterAGarbageCollection() {
        Scanner.Load();
        // Cleared so the single message checked below is the one sent now.
        VoidAR.mMessageList.Clear();
        // A full collection, with finalizers run in between. A callback delegate held only by
        // native code would be collected here, and SendNativeMessage would then fail.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Assert.True(VoidARNative.SendNativeMessage("CAMERA_READY", "0"));
        Assert.Equal("CAMERA_READY", VoidAR.mMessageList.Single()[0]);
    }

    [Fact]
    public void SceneWidgetsWithoutCallersMagicWaitGuideAndVideo() {
        Scanner.Load();
        // The widget is built by hand with the LittleIcon and BigIcon Image children it works on.
        var magic = new GameObject("MagicWait", typeof(RectTransform));
        foreach (string n in new[] { "LittleIcon", "BigIcon" }) new GameObject(n, typeof(RectTransform), typeof(Image)).transform.SetParent(magic.transform, false);
        bool done = false;
        magic.AddComponent<MagicWaitManager>().MagicWaitStart(() => done = true);
        // After one second the callback has not run yet. RunUntil then allows up to ten seconds
        // for it.
        EngineHost.RunFrames(30);
        Assert.False(done);
        TestApp.RunUntil(() => done);

        var saomiao = new GameObject("saomiao");
        saomiao.SetActive(false);
        // m_saomiao is given an inactive object, which OnOpenSaoMiao must activate.
        new GameObject("Yindao").AddComponent<YindaoController>().m_saomiao = saomiao;
        GameObject.Find("Yindao").GetComponent<YindaoController>().OnOpenSaoMiao();
        Assert.True(saomiao.activeSelf);

        var video = new GameObject("Video", typeof(RectTransform), typeof(RawImage), typeof(AspectRatioFitter));
        // The RawImage stays disabled until the player reports a ready video.
        video.AddComponent<VideoPlayController>().source = "intro.mp4";
        EngineHost.RunFrames(2);
        Assert.False(video.GetComponent<RawImage>().enabled);
        // A 640×320 video gives the fitter 640 / 320 = 2, and the video's rect is stretched to the
        // screen width.
        Assert.Equal(1, VoidVideoPlayer.SimulateReady(640, 320, 1000));
        Assert.True(video.GetComponent<RawImage>().enabled);
        Assert.Equal(2f, video.GetComponent<AspectRatioFitter>().aspectRatio);
        Assert.Equal(Screen.width, ((RectTransform)video.transform).rect.width);
    }
}
