/*
 * Tests the level list, loading bar, map, level panels, level-up tip, map scene and a book's stage
 * strip against a fake server. `Png` writes header-only images into `TestApp.Replies` under the
 * same relative paths that `Url` turns into server addresses, so downloads yield textures of known
 * size. The constructor resets the scanner, sets default replies and clears the shared `MapModel`
 * singleton's dictionaries and flags, which otherwise carry over between tests. Helpers
 * (`OpenList`, `OpenMap`, `MapScene`, `Stages`) bring up a screen and wait for it. Tests then
 * check panel contents, fields sent, positions derived from the map reply, and timings at 30
 * frames a second.
 */
using System;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Issue 13: the level list (7), the loading bar (0), the map (8) and the panels a level opens (25, 24, 19), the
// level-up tip (21), the map scene, and a book's stage strip (52).
public class MapTests {
    /// <summary>
    /// Resolves a relative path against the server's base URL. For example, "img/l1.png" becomes
    /// the base URL plus img/l1.png.
    /// </summary>
    static string Url(string path) => new Uri(new Uri(TestApp.Server.BaseUrl), path).ToString();
    /// <summary>
    /// Looks up a panel's root by its numeric id through ResManager.
    /// </summary>
    static Transform Panel(int id) => ResManager.GetInstance().GetGameObject(id).transform;
    /// <summary>
    /// Levels are 1-based here but their children are 0-based: `Level(1)` is level_0.
    /// </summary>
    static Transform Level(int n) => Panel(8).Find("Map/Levels/level_" + (n - 1));
    /// <summary>
    /// A process-wide singleton, which is why the constructor clears its state before each test.
    /// </summary>
    static MapModel Model => Singleton<MapModel>.Instance;

    // A PNG header is all a texture's size needs.
    static void Png(string path, int w, int h) {
        // 33 bytes: the fixed header followed by the header chunk's fields. Bytes not set stay
        // zero.
        byte[] png = new byte[33];
        new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
        // Width and height are written high byte first into the last two bytes of their four-byte
        // fields, at offsets 18–19 and 22–23. For example, 600 becomes 2 and 88, and 1000 becomes
        // 3 and 232. Sizes above 65535 would lose their high bits.
        png[16 + 2] = (byte)(w >> 8); png[16 + 3] = (byte)w; png[20 + 2] = (byte)(h >> 8); png[20 + 3] = (byte)h; png[24] = 8; png[25] = 6;
        // Stored under `TestApp.Replies` with the same relative path that `Url` gives the server
        // address, which is how the fake server finds the file.
        string file = Path.Combine(TestApp.Replies, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, png);
    }

    /// <summary>
    /// One level entry with its map position and an icon at img/l{n}.png. `isNew` fills
    /// `new_status`, and only level 3 sets it.
    /// </summary>
    static string Lv(int n, int x, int y, int isNew = 0) =>
        $"{{\"level_no\":{n},\"level_x\":{x},\"level_y\":{y},\"level_icon\":\"{Url("img/l" + n + ".png")}\",\"new_status\":{isNew}}}";

    // The GETMAP_URL reply: three levels (the child on level 2 when entered from the list), one other child, a hat.
    static readonly string MapReply = "{\"errorcode\":0,\"maintaincode\":\"0\",\"info\":{\"map_url\":\"" + Url("img/map.png")
        + "\",\"current_level_no\":\"2\",\"game_pass\":0,\"level_info\":[" + Lv(1, 100, 900) + "," + Lv(2, 300, 700) + "," + Lv(3, 200, 500, 1)
        + "],\"other_user\":[{\"userLevel\":\"3\",\"user_nickname\":\"Mia\",\"userheadurl\":\"" + Url("img/h.png") + "\"}]"
        + ",\"user_dress\":[{\"body_part\":\"hat\",\"spine_name\":\"hat_red\"}]}}";

    public MapTests() {
        Scanner.Fresh();
        TestApp.Reply(GlobalVars.GETTASKRESULT_URL, "{\"errorcode\":0,\"info\":{}}");
        TestApp.Reply(GlobalVars.GETTASK_URL, "{\"errorcode\":0,\"info\":{\"is_task\":0}}");
        TestApp.Reply(GlobalVars.APPDEBUG, "{\"errorcode\":0,\"info\":{\"status\":0}}");
        TestApp.Reply(GlobalVars.GETMAP_URL, MapReply);
        // Sizes matter for the checks below: the 600×1000 map sets the map's size and height,
        // cur.png's 90 px width is checked after a level-up, and the other images are 80×80.
        Png("img/map.png", 600, 1000);
        Png("img/cur.png", 90, 90);
        foreach (string p in new[] { "img/l1.png", "img/l2.png", "img/l3.png", "img/h.png", "img/c.png", "img/t.png" }) Png(p, 80, 80);
        MapModel m = Model;
        // Cleared so that an earlier test's cached map sprites and levels are not reused.
        m.MapDic.Clear();
        m.MapLevelDic.Clear();
        m.IsUpgrade = m.IsLevelAllComplete = m.IsClickEnterRecommon = false;
        m.IsLevelEntermMap = m.IsEnterMap = true;
    }

    /// <summary>
    /// A maintaincode of "1" makes the list open the notice panel as well, as the first test
    /// checks.
    /// </summary>
    static void List(string maps, string maintain = "0") =>
        TestApp.Reply(GlobalVars.GETLEVELLIST_URL, "{\"errorcode\":0,\"maintaincode\":\"" + maintain + "\",\"maintain_notice\":\"n\",\"maintain_publisher\":\"p\",\"maintain_publish_time\":\"t\",\"info\":" + maps + "}");
    /// <summary>
    /// `game_book_all` is always 4, so `finished` 1 gives a progress value of 1/4 = 0.25.
    /// </summary>
    static string Game(string id, int locked, int finished, int buy) =>
        $"{{\"game_id\":\"{id}\",\"game_img\":\"{Url("img/c.png")}\",\"game_user_all\":\"12\",\"lock_status\":{locked},\"game_book_finished\":{finished},\"game_book_all\":4,\"buy_status\":{buy}}}";

    // Panel 7 over the scanner with these maps, every item filled.
    static Transform OpenList(string maps, string maintain = "0") {
        List(maps, maintain);
        Scanner.Load();
        // Opens the level list, which then requests GETLEVELLIST and fills one grid item per map.
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.LevelUI);
        Transform grid = Panel(7).Find("Scroll View/Viewport/Content");
        // Waits for both the parsed book list and every item's cover icon, so the checks never see
        // half-filled items.
        TestApp.RunUntil(() => GlobalVars.levelBookList != null && grid.Cast<Transform>().All(item => item.Find("Icon").gameObject.activeSelf));
        return grid;
    }

    // As LevelInfoItem's tap on an open map: the loading bar, then the map.
    static void OpenMap() {
        Scanner.Load();
        // Sets game G1 and entry from the list, then opens loading panel 0. The wait lasts until
        // the map (8) shows and level 3's icon has loaded, the last of the pictures.
        Model.IsUpgrade = false;
        Model.CurGameId = "G1";
        Model.IsLevelEntermMap = true;
        Singleton<PanelManager>.Instance.OpenPanel(0);
        TestApp.RunUntil(() => Scanner.Shown(8) && Level(3) != null && Level(3).GetComponent<Image>().sprite != null);
    }

    [Fact]
    public void TheLevelListShowsEachMapsCoverJoinedLockOrProgressAndBuyBadgeAndTheNotice() {
        // The first map is locked and still to be bought; the second is open with one of four
        // books finished.
        Transform grid = OpenList("[" + Game("G1", 1, 0, 1) + "," + Game("G2", 0, 1, 0) + "]", "1");
        Transform locked = grid.GetChild(0), open = grid.GetChild(1);
        Assert.Equal(2, grid.childCount);
        // The joined count comes from `game_user_all` ("12").
        Assert.Equal("已参加12人", locked.Find("Text").GetComponent<Text>().text);
        Assert.True(locked.Find("SockIcon").gameObject.activeSelf && locked.Find("BuyIcon").gameObject.activeSelf);
        Assert.False(locked.Find("Slider").gameObject.activeSelf);
        Assert.False(open.Find("SockIcon").gameObject.activeSelf || open.Find("BuyIcon").gameObject.activeSelf);
        // Progress is 1 finished of 4, giving 0.25.
        Assert.Equal(0.25f, open.Find("Slider").GetComponent<Slider>().value);
        Assert.True(open.Find("Slider/FillArea").gameObject.activeSelf);
        Assert.NotNull(open.Find("Icon").GetComponent<Image>().sprite);
        Assert.True(Scanner.Shown((int)ModuleID.NoticeUI));

        // Matching and the main camera are turned off first, so the check after Return proves that
        // Return restores them.
        SingletonMonoBehaviour<MethodManager>.Instance.CloseAI();                   // as the list's opener leaves the camera
        SingletonMonoBehaviour<MethodManager>.Instance.MainCameraState(false);
        Scanner.Click(7, "ReturnBtn");
        Assert.False(Scanner.Shown(7));
        Assert.True(VoidARNative.CloudMatching && GlobalVars.CameraIsShow && Scanner.Controller.CameraPlane.activeSelf);
    }

    [Fact]
    public void ALockedLevelSaysSoAndLoadsNothing() {
        Transform grid = OpenList("[" + Game("G1", 1, 0, 0) + "]");
        // Tapping a locked level shows an error and opens neither the bar nor a map request.
        grid.GetChild(0).GetComponent<Button>().onClick.Invoke();
        Assert.Equal("未解锁关卡", Scanner.Error);
        EngineHost.RunFrames(10);
        Assert.False(Scanner.Shown(0));
        Assert.Null(TestApp.Seen(GlobalVars.GETMAP_URL));
    }

    [Fact]
    public void AnOpenLevelRunsTheBarAndShowsItsMapLevelsStarsAvatarAndOthers() {
        Transform grid = OpenList("[" + Game("G2", 0, 1, 0) + "]");
        // Holds the map picture's download for up to 5 s so the bar can be seen mid-way. The
        // `finally` block releases it so the server is not left blocked for later tests.
        var slowPicture = new System.Threading.ManualResetEventSlim();
        TestApp.Server.OnRequest = r => { if (r.Path.EndsWith("map.png")) slowPicture.Wait(5000); };
        try {
            grid.GetChild(0).GetComponent<Button>().onClick.Invoke();
            Assert.True(Scanner.Shown(0));
            EngineHost.RunFrames(30);
            // After 30 frames (1 s) the bar reads 0.3, checked to 2 decimals, and the text ends in
            // "30%".
            Assert.Equal(0.3f, Panel(0).Find("Slider").GetComponent<Slider>().value, 2);
            Assert.Equal("资源正在为您加载，请稍后...30%", Panel(0).Find("LoadText").GetComponent<Text>().text);
        } finally {
            slowPicture.Set();
            TestApp.Server.OnRequest = null;
        }
        TestApp.RunUntil(() => Scanner.Shown(8));
        Assert.False(Scanner.Shown(0));
        var sent = TestApp.Seen(GlobalVars.GETMAP_URL).Fields;
        // From the list, the request carries `from` "level" and `is_upgrade` "0".
        Assert.Equal(("G2", "level", "0"), (sent["game_id"], sent["from"], sent["is_upgrade"]));

        // The map height is the picture's height (1000), and the map Image takes the picture's
        // full 600×1000 size.
        Assert.Equal(1000f, ResManager.GetInstance().GetCompentForID<MapView>(8).MapHeight);
        Assert.Equal(new Vector2(600, 1000), Panel(8).Find("Map").GetComponent<Image>().rectTransform.sizeDelta);
        Assert.Equal("2", Model.CurLevelId);
        Assert.NotNull(Level(3).Find("num_3"));
        // Level 1 is below current level 2 and gets three Star children; the current level gets
        // none.
        Assert.Equal(3, Level(1).GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("Star")));   // below the current one
        Assert.DoesNotContain(Level(2).GetComponentsInChildren<Transform>(), t => t.name.StartsWith("Star"));
        RectTransform avatar = (RectTransform)Panel(8).Find("Map/Users/UserSpine");
        // Avatar at level 2 (300, 700): x is 300−47 = 253 and y is −700−94+1000 = 206, with y
        // flipped against the map height.
        Assert.Equal(new Vector3(300 - 47, -700 - 94 + 1000, 0), avatar.anchoredPosition3D);
        // The hat slot takes the `spine_name` from `user_dress`.
        Assert.Equal("hat_red", avatar.GetComponent<SkeletonGraphic>().Skeleton.GetAttachment("hat"));
        TestApp.RunUntil(() => Panel(8).Find("Map/Users").GetComponentInChildren<OtherSpineItem>() != null);
        Transform mia = Panel(8).Find("Map/Users").GetComponentInChildren<OtherSpineItem>().transform;
        Assert.Equal("Mia", mia.Find("Text").GetComponent<Text>().text);
        // The other user on level 3 (200, 500) is placed at 200+136 = 336 and −500−40+1000 = 460.
        Assert.Equal(new Vector3(200 + 136, -500 - 40 + 1000, 0), ((RectTransform)mia).anchoredPosition3D);

        Panel(8).Find("ReturnBtn").GetComponent<Button>().onClick.Invoke();     // back to the list
        Assert.False(Scanner.Shown(8));
        Assert.True(Scanner.Shown(7));
    }

    [Fact]
    public void ACachedMapWhoseReplyComesAfterTheBarStoppedAt90PercentStillOpens() {
        Scanner.Load();
        Model.CurGameId = "G1";
        Model.AddMapDic(Sprite.Create(new Texture2D(600, 1000), new Rect(0, 0, 600, 1000), new Vector2(.5f, .5f)));
        var slowReply = new System.Threading.ManualResetEventSlim();
        TestApp.Server.OnRequest = r => { if (r.Path == new Uri(GlobalVars.GETMAP_URL).AbsolutePath) slowReply.Wait(5000); };
        try {
            Singleton<PanelManager>.Instance.OpenPanel(0);
            // After 4 s of a held reply the bar sits at 0.9, checked to 1 decimal.
            EngineHost.RunFrames(30 * 4);
            Assert.Equal(0.9f, Panel(0).Find("Slider").GetComponent<Slider>().value, 1);
        } finally {
            slowReply.Set();
            TestApp.Server.OnRequest = null;
        }
        // Once the reply is released, the map still opens and the bar closes.
        TestApp.RunUntil(() => Scanner.Shown(8));
        Assert.False(Scanner.Shown(0));
    }

    [Fact]
    public void AMapWithAnErrorShowsTheMessageAndNoMap() {
        // A non-zero errorcode shows the reply's `msg`, and no map appears even 5 s later.
        TestApp.Reply(GlobalVars.GETMAP_URL, "{\"errorcode\":3,\"msg\":\"地图不存在\"}");
        Scanner.Load();
        Model.CurGameId = "G9";
        Singleton<PanelManager>.Instance.OpenPanel(0);
        TestApp.RunUntil(() => Scanner.Error != null);
        Assert.Equal("地图不存在", Scanner.Error);
        EngineHost.RunFrames(30 * 5);
        Assert.False(Scanner.Shown(8));
    }

    /// <summary>
    /// `tab_name` picks the panel: "pass" opens 25, "unpass_box" opens 24 and "unpass_common" opens
    /// 19.
    /// </summary>
    static void Tab(string name, string body) =>
        TestApp.Reply(GlobalVars.GETMAPPANEL, "{\"errorcode\":0,\"info\":{\"tab_name\":\"" + name + "\",\"tab_body\":" + body + "}}");

    [Fact]
    public void AMapLevelOpensItsPassedBooksItsPropsOrTheRecommendation() {
        OpenMap();
        // A `page_no` of 12 is shown as "12页". A `page_no` of 0 hides the Page text, as the Cat
        // item checks.
        Tab("pass", "[{\"book_name\":\"Frog\",\"thumb\":\"" + Url("img/t.png") + "\",\"page_no\":12},{\"book_name\":\"Cat\",\"thumb\":\"" + Url("img/t.png") + "\",\"page_no\":0}]");
        Level(1).GetComponent<Button>().onClick.Invoke();
        TestApp.RunUntil(() => Scanner.Shown(25));
        var sent = TestApp.Seen(GlobalVars.GETMAPPANEL).Fields;
        // The panel request carries the map's game id and the tapped level's number as a string.
        Assert.Equal(("G1", "1"), (sent["game_id"], sent["level_no"]));
        Transform books = Panel(25).Find("Scroll View/Viewport/Content");
        TestApp.RunUntil(() => books.GetChild(1).Find("Icon").GetComponent<Image>().sprite != null);
        Assert.Equal(("Frog", "12页"), (books.GetChild(0).Find("Name").GetComponent<Text>().text, books.GetChild(0).Find("Page").GetComponent<Text>().text));
        Assert.Equal("Cat", books.GetChild(1).Find("Name").GetComponent<Text>().text);
        Assert.False(books.GetChild(1).Find("Page").gameObject.activeSelf);
        Scanner.Click(25, "ContinueBtn");
        Assert.False(Scanner.Shown(25));

        Tab("unpass_box", "[{\"prop_icon\":\"" + Url("img/t.png") + "\"},{\"prop_icon\":\"" + Url("img/t.png") + "\"}]");
        Level(2).GetComponent<Button>().onClick.Invoke();
        // Two props fill Item1 and Item2 and leave Item3 hidden.
        TestApp.RunUntil(() => Scanner.Shown(24) && Panel(24).Find("Grid/Item2").GetComponent<Image>().sprite != null);
        Assert.False(Panel(24).Find("Grid/Item3").gameObject.activeSelf);
        Scanner.Click(24, "ContinueBtn");
        Assert.False(Scanner.Shown(24));

        Tab("unpass_common", "[]");
        Level(3).GetComponent<Button>().onClick.Invoke();
        TestApp.RunUntil(() => Scanner.Shown(19));
        Scanner.Click(19, "ContinueBtn");
        // Continue on 19 closes it, keeps the map open and leaves `IsClickEnterRecommon` false.
        Assert.False(Scanner.Shown(19) || Model.IsClickEnterRecommon);
        Assert.True(Scanner.Shown(8));
        Level(3).GetComponent<Button>().onClick.Invoke();                            // unanswered, it closes after 5 s
        TestApp.RunUntil(() => Scanner.Shown(19));
        // 5 s plus two frames, enough for the unanswered panel's timeout.
        EngineHost.RunFrames(30 * 5 + 2);
        Assert.False(Scanner.Shown(19));
        Assert.True(Scanner.Shown(8));
    }

    [Fact]
    public void APassedBooksLateThumbnailLeavesTheNextLevelsOne() {
        OpenMap();
        Png("img/t2.png", 40, 40);
        var slowThumb = new System.Threading.ManualResetEventSlim();
        TestApp.Server.OnRequest = r => { if (r.Path.EndsWith("/t.png")) slowThumb.Wait(5000); };
        // Opens the passed-books panel directly and feeds it twice. The first list's thumbnail is
        // held by the server, and the second uses a local 40×40 file.
        Singleton<PanelManager>.Instance.OpenPanel(PanelType.MapPass, true);
        MapPassView view = ResManager.GetInstance().GetCompentForID<MapPassView>(PanelType.MapPass);
        Image icon = Panel(25).Find("Scroll View/Viewport/Content").GetChild(0).Find("Icon").GetComponent<Image>();
        try {
            view.ShowPassInfo(Newtonsoft.Json.Linq.JArray.Parse("[{\"book_name\":\"Frog\",\"thumb\":\"" + Url("img/t.png") + "\",\"page_no\":12}]"));
            view.ShowPassInfo(Newtonsoft.Json.Linq.JArray.Parse("[{\"book_name\":\"Cat\",\"thumb\":\"file://" + Path.Combine(TestApp.Replies, "img/t2.png") + "\",\"page_no\":3}]"));
            TestApp.RunUntil(() => icon.sprite != null);
        } finally {
            slowThumb.Set();
            TestApp.Server.OnRequest = null;
        }
        // A condition that is never true just runs the engine for 0.5 s, giving the held download
        // time to finish.
        EngineHost.RunUntil(() => false, 0.5f);                                       // the first level's picture comes late
        // The icon keeps the second list's 40×40 size after the first list's picture arrives.
        Assert.Equal(new Vector2(40, 40), icon.rectTransform.sizeDelta);
    }

    [Fact]
    public void ABoxWithMorePropsThanSlotsShowsThemAll() {
        OpenMap();
        // Five props are sent. All five must end up active with a sprite, counted over every child
        // of Grid.
        Tab("unpass_box", "[" + string.Join(",", Enumerable.Repeat("{\"prop_icon\":\"" + Url("img/t.png") + "\"}", 5)) + "]");
        Level(2).GetComponent<Button>().onClick.Invoke();
        TestApp.RunUntil(() => Scanner.Shown(24) && Panel(24).Find("Grid").Cast<Transform>().Count(t => t.gameObject.activeSelf && t.GetComponent<Image>().sprite != null) == 5);
    }

    /// <summary>
    /// The page-finish reply moves the level from 2 to 3 when `upgrade` is 1 and stays at 2
    /// otherwise. `pass` fills `game_pass`, and the new level's icon is the 90-px cur.png.
    /// </summary>
    static string PageFinish(string action, int upgrade = 0, int pass = 0) =>
        "{\"errorcode\":0,\"info\":{\"action\":\"" + action + "\",\"game_info\":{\"game_id\":\"G1\",\"before_level_no\":\"2\",\"after_level_no\":\"" + (upgrade == 1 ? "3" : "2")
        + "\",\"upgrade_tips\":\"你升到了第3关！\",\"after_level_icon\":\"" + Url("img/cur.png") + "\",\"game_pass\":" + pass + ",\"first_entry\":0,\"open_box\":0,\"is_upgrade\":" + upgrade + "},"
        + "\"scene_info\":{\"scene_img_url\":\"\",\"scene_monster\":\"\",\"scene_monster_name\":\"\"}}}";

    [Theory]
    [InlineData("game", "CloseBtn")]
    [InlineData("game", "KnowBtn")]
    [InlineData("read", "KnowBtn")]
    public void TheLevelUpTipShowsTheTipAndGoesToTheMapOrBackToScanning(string action, string button) {
        Scanner.Load();
        // Feeds the reply straight to the model before opening tip panel 21, which reads it when
        // it opens.
        Singleton<NetManagerModel>.Instance.GetPageFinishDataCall(PageFinish(action, 1));
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.LevelPromptUI);
        if (action == "game") Assert.Equal("你升到了第3关！", Scanner.Find(21, "Desc").GetComponent<Text>().text);
        Scanner.Click(21, button);
        // Either button goes through the loading scene. "game" targets the map scene, and "read"
        // targets the scanner scene.
        Assert.Equal(GlobalVars.LOADING_SCENE, SceneManager.GetActiveScene().name);
        Assert.Equal(action == "game" ? GlobalVars.MAP_SCENE : GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
    }

    // After a reading: the page-finish reply, then the map scene through the loading scene, as the level-up tip loads it.
    static void MapScene(int upgrade, int pass) {
        Singleton<NetManagerModel>.Instance.GetPageFinishDataCall(PageFinish("game", upgrade, pass));
        // Loads the map scene through the loading scene, then waits for that scene and map panel
        // 8.
        SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.MAP_SCENE);
        TestApp.RunUntil(() => SceneManager.GetActiveScene().name == GlobalVars.MAP_SCENE && Scanner.Shown(8));
        var sent = TestApp.Seen(GlobalVars.GETMAP_URL).Fields;
        // From a reading, the map request carries `from` "game" and the `upgrade` flag.
        Assert.Equal(("G1", "game", upgrade.ToString()), (sent["game_id"], sent["from"], sent["is_upgrade"]));
    }

    [Fact]
    public void WithoutALevelUpTheMapSceneShowsTheReachedLevelThenRecommendsAndReturnsToScanning() {
        MapScene(0, 0);
        // With no level-up the avatar stays at level 2, at (253, 206).
        Assert.Equal(new Vector3(300 - 47, -700 - 94 + 1000, 0), ((RectTransform)Panel(8).Find("Map/Users/UserSpine")).anchoredPosition3D);
        // Level 2's icon is resized to cur.png's 90 px width once it downloads.
        TestApp.RunUntil(() => Level(2).GetComponent<RectTransform>().sizeDelta.x == 90);          // after_level_icon
        Assert.False(ResManager.GetInstance().GetCompentForID<MapView>(8).NewImage.gameObject.activeInHierarchy || Scanner.Shown(19));   // not a new level
        TestApp.RunUntil(() => Scanner.Shown(19));                                                  // 3 s on
        // About 3 s after the map appears, recommendation panel 19 opens with the read29 voice.
        Assert.EndsWith("read29", Scanner.Voice);
        EngineHost.RunFrames(30 * 5 + 2);                                                           // 19 goes on by itself
        Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
        Assert.Equal(GlobalVars.LOADING_SCENE, SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void AfterALevelUpThePassedLevelsStarsPopThenTheAvatarWalksToTheNewLevel(int allPassed) {
        MapScene(1, allPassed);
        MapView view = ResManager.GetInstance().GetCompentForID<MapView>(8);
        RectTransform avatar = (RectTransform)Panel(8).Find("Map/Users/UserSpine");
        // `last` is level 2 (300, 700) and `next` is level 3 (200, 500), each offset by (−47, −94)
        // and flipped against height 1000: (253, 206) and (153, 406).
        Vector3 last = new Vector3(300 - 47, -700 - 94 + 1000, 0), next = new Vector3(200 - 47, -500 - 94 + 1000, 0);
        Assert.Equal(allPassed == 1 ? next : last, avatar.anchoredPosition3D);
        TestApp.RunUntil(() => Scanner.Voice == "Star3");                                        // 2 s on, one star after another
        // Three stars on the passed level: level 2, or level 3 when all levels are passed.
        Assert.Equal(3, Level(allPassed == 1 ? 3 : 2).GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("Star")));
        TestApp.RunUntil(() => avatar.anchoredPosition3D == next && view.NewImage.gameObject.activeInHierarchy);
        // The new-level marker is placed under level 3.
        Assert.Same(Level(3), view.NewImage.parent);
        TestApp.RunUntil(() => Scanner.Shown(19) || Panel(8).Find("CompleteEffect").gameObject.activeSelf);
        Assert.Equal(allPassed == 1, Panel(8).Find("CompleteEffect").gameObject.activeSelf);
    }

    static void Stages() {
        GlobalVars.BookId = "B1";
        // Stage s1 has one star, s2 is current, and s3 is closed, so the strip uses three slots
        // and leaves the fourth hidden.
        TestApp.Reply(GlobalVars.GETSTAGEBOOK_URL, "{\"errorcode\":0,\"info\":{\"current_stage_id\":\"s2\",\"stage_info\":["
            + "{\"stage_id\":\"s1\",\"stage_star\":1,\"is_open\":1},{\"stage_id\":\"s2\",\"stage_star\":0,\"is_open\":1},{\"stage_id\":\"s3\",\"stage_star\":0,\"is_open\":0}]}}");
        Scanner.Load();
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.StageUI);
        // Waits for the third slot, the last one filled.
        TestApp.RunUntil(() => Panel(52).Find("StageObj/Stage3").gameObject.activeSelf);
    }
    /// <summary>
    /// Whether the named part inside stage slot `dot` (1-based) is active.
    /// </summary>
    static bool On(int dot, string part) => Panel(52).Find("StageObj/Stage" + dot + "/" + part).gameObject.activeSelf;

    [Fact]
    public void TheStageStripShowsStarsLocksAndTheCurrentStageAndPicksOnlyOpenOnes() {
        Stages();
        Assert.Equal("B1", TestApp.Seen(GlobalVars.GETSTAGEBOOK_URL).Fields["book_id"]);
        // Only three stages are given, so Stage4 is hidden. The direction marker sits on the
        // current stage (2) only.
        Assert.False(Panel(52).Find("StageObj/Stage4").gameObject.activeSelf || On(1, "direction"));
        Assert.True(On(1, "star") && On(2, "direction") && !On(2, "star"));
        Assert.True(On(3, "lockIcon") && !On(3, "unlockIcon") && On(1, "unlockIcon"));
        Assert.True(On(2, "selectstate") && !On(1, "selectstate"));
        string picked = null;
        StageView view = ResManager.GetInstance().GetCompentForID<StageView>(52);
        // The callback receives the id of each stage picked by tapping.
        view.OnSelectCallback = id => picked = id;
        Scanner.Click(52, "StageObj/Stage1/unlockIcon");
        Assert.Equal("s1", picked);
        Assert.True(On(1, "selectstate") && !On(2, "selectstate"));
        // A closed stage shows an error and leaves the last pick (s1) unchanged.
        Scanner.Click(52, "StageObj/Stage3/lockIcon");
        Assert.Equal("不要着急，你还没有学到这里哦", Scanner.Error);
        Assert.Equal("s1", picked);
    }

    [Fact]
    public void TheBKeyCompletesNoStageOnThePhone() {
        Stages();
        EngineHost.PressKey(KeyCode.B);
        // `RunUntil` returns false when the condition is not met within 1 s, meaning no save
        // request was sent.
        Assert.False(EngineHost.RunUntil(() => TestApp.Seen(GlobalVars.SAVESTAGEBOOK_URL) != null, 1));   // a debug key, in the editor only
    }

    [Fact]
    public void ACompletedStageIsSavedItsStarFliesInAndTheNextStageOpens() {
        Stages();
        // A maintaincode of "1" in the save reply makes the strip open the notice panel at the
        // end.
        TestApp.Reply(GlobalVars.SAVESTAGEBOOK_URL, "{\"errorcode\":0,\"maintaincode\":\"1\",\"maintain_notice\":\"n\",\"maintain_publisher\":\"p\",\"maintain_publish_time\":\"t\"}");
        // Completing stage 2 makes its star appear with the Star3 voice. Stage 3 unlocks only
        // later, together with the save request for B1/s2.
        ResManager.GetInstance().GetCompentForID<StageView>(52).ShowStageComplete(2);
        TestApp.RunUntil(() => On(2, "star"));
        Assert.Equal("Star3", Scanner.Voice);
        Assert.False(On(3, "unlockIcon"));
        TestApp.RunUntil(() => On(3, "unlockIcon") && !On(3, "lockIcon") && TestApp.Seen(GlobalVars.SAVESTAGEBOOK_URL) != null);
        Assert.Equal(("B1", "s2"), (TestApp.Seen(GlobalVars.SAVESTAGEBOOK_URL).Fields["book_id"], TestApp.Seen(GlobalVars.SAVESTAGEBOOK_URL).Fields["stage_id"]));
        TestApp.RunUntil(() => Scanner.Shown((int)ModuleID.NoticeUI));
    }
}
