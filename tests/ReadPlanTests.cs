/*
 * Drives the reading-plan screens through a fake server and a stepped engine. Each test queues
 * canned JSON replies with TestApp.Reply, opens a panel by a click or a model call, and runs
 * frames until a condition holds. It then checks which objects are active, which voices played and
 * which fields each request sent. The constructor resets the shared singleton models before
 * Scanner.Load, and Dispose clears the server hook and deletes the sounds written by Sound.
 * OpenTree and OpenMap hold the waits a panel needs before its checks, and Ear records the order
 * of the voices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 14: reading plans over the home screen: the read tree (47), a plan's map (49), the cover (48), the award (65).
public class ReadPlanTests : IDisposable {
    /// <summary>
    /// Resolves a relative name against the fake server's base address; files written into
    /// TestApp.Replies are fetched this way, and a name not written there is not served, which the
    /// download-failure tests rely on.
    /// </summary>
    static string Url(string p) => new Uri(new Uri(TestApp.Server.BaseUrl), p).ToString();
    /// <summary>
    /// Wraps an info body in the success envelope with errorcode 0; info is spliced in raw, so it
    /// must already be JSON text.
    /// </summary>
    static string Ok(string info) => "{\"errorcode\":0,\"msg\":\"ok\",\"info\":" + info + "}";
    /// <summary>
    /// Joins n generated items numbered from 1 into a JSON array: List(2, Leaf) yields the leaves
    /// for B1 and B2, and an n of 0 yields "[]".
    /// </summary>
    static string List(int n, Func<int, string> item) => "[" + string.Join(",", Enumerable.Range(1, n).Select(item)) + "]";
    /// <summary>
    /// Doubled braces are literal braces in the interpolated string; every leaf points at the same
    /// c.png cover the constructor writes.
    /// </summary>
    static string Leaf(int i) => $"{{\"book_id\":\"B{i}\",\"book_cover\":\"{Url("c.png")}\"}}";
    /// <summary>
    /// read_num is how many books of the chest's page are read; in the map test a box_status of 0
    /// is the one shown with BoxClose active.
    /// </summary>
    static string Box(int read, int status = 0, string type = "stage") => $"{{\"read_num\":{read},\"box_status\":{status},\"box_type\":\"{type}\"}}";
    static string Intro(params string[] files) => "[" + string.Join(",", files.Select(f => $"{{\"file_name\":\"{f}\",\"file_url\":\"{Url(f)}\"}}")) + "]";
    /// <summary>
    /// finish 1 marks a book read and stars fills child_star; the plan and book names are fixed so
    /// the cover checks can match "Animals" and "Cat 2".
    /// </summary>
    static string MapBook(int i, int finish, int stars = 0, string intro = "[]", string type = "audio") =>
        $"{{\"book_id\":\"B{i}\",\"book_cover_big\":\"{Url("c.png")}\",\"is_finish\":{finish},\"child_star\":{stars},\"book_intro_type\":\"{type}\",\"book_intro\":{intro},\"plan_name\":\"Animals\",\"book_name\":\"Cat {i}\",\"book_url\":\"http://more/{i}\"}}";
    static string Voice => Scanner.Voice;
    static BuyBookZIPModel Plan => Singleton<BuyBookZIPModel>.Instance;
    static GameObject Find(int panel, string path) => Scanner.Find(panel, path);
    static GameObject Panel(int id) => ResManager.GetInstance().GetGameObject(id);
    static bool On(int panel, string path) => Find(panel, path).activeSelf;
    static void Click(int panel, string path) => Scanner.Click(panel, path);
    /// <summary>
    /// Matches on the path alone, so one counter serves both the endpoint constants and the file
    /// addresses built by Url.
    /// </summary>
    static int Asked(string url) => TestApp.Server.Requests.Count(r => r.Path == new Uri(url).AbsolutePath);
    /// <summary>
    /// Static so that Dispose can delete every file Sound wrote during the test.
    /// </summary>
    static readonly List<string> Sounds = new List<string>();

    // Listens from now on: the names of the voices played, in turn.
    class Ear : MonoBehaviour {
        /// <summary>
        /// LateUpdate runs after the frame's updates and adds Voice only when it differs from the
        /// last entry, so a sound held over many frames counts once, and so does one voice played
        /// twice in a row; tests skip the first entry, which Listen seeds.
        /// </summary>
        public readonly List<string> Heard = new List<string>();
        void LateUpdate() {
            if (Voice != "" && Voice != Heard.LastOrDefault()) Heard.Add(Voice);
        }
        public static Ear Listen() {
            Ear ear = new GameObject("Ear").AddComponent<Ear>();
            ear.Heard.Add(Voice);               // what played before
            return ear;
        }
    }

    public ReadPlanTests() {
        Scanner.Fresh();
        // Stock replies for the two task endpoints, so any request to them during a test gets a
        // parseable envelope.
        TestApp.Reply(GlobalVars.GETTASKRESULT_URL, "{\"errorcode\":0,\"info\":{}}");
        TestApp.Reply(GlobalVars.GETTASK_URL, "{\"errorcode\":0,\"info\":{\"is_task\":0}}");
        // A 33-byte buffer: the listed leading bytes are copied in and the rest stay zero; it is
        // saved as c.png, the cover that every reply below points to.
        byte[] png = new byte[33];
        new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 64, 0, 0, 0, 64, 8, 6 }.CopyTo(png, 0);
        File.WriteAllBytes(Path.Combine(TestApp.Replies, "c.png"), png);
        // the models live as long as the app: a fresh run
        Plan.bookType = BookType.NormalBook;
        Plan.CurPlanBookInfo = null;
        ReadTreeMapModel map = Singleton<ReadTreeMapModel>.Instance;
        map.InitReadTreeId.Clear();
        map.IsMove = map.IsInitShowStar = false;
        map.MoveIndex = 0;
        // Tests later read "-1" here as nothing playing, both after a stop and after a tap that
        // plays nothing.
        map.CurPlayBookId = "-1";
        Singleton<ReadTreeModel>.Instance.IsInMap = false;
        Singleton<ReadTreeModel>.Instance.GiftBoxList.Clear();
        map.GiftBoxList.Clear();
        CoverModel cover = Singleton<CoverModel>.Instance;
        cover.IsMapEnter = cover.IsNewReadPlan = cover.IsReadTreeEnter = false;
        Scanner.Load();
        ResManager.GetInstance().GetCompentForID<MainView>(1).CancleDistinguishListen();   // as opening its entries does
    }

    public void Dispose() {
        // OpenTree and some tests install a request hook; clearing it keeps one test's page
        // handling out of the next.
        TestApp.Server.OnRequest = null;
        foreach (string s in Sounds) File.Delete(s);
        Sounds.Clear();
    }

    // Frames with a little real time between them: the replies asked for arrive.
    static void Idle(int frames = 20) {
        // Each step sleeps 3 ms so the server thread can answer; the default of 20 frames gives at
        // least about 60 ms of real time.
        for (int i = 0; i < frames; i++) { EngineHost.Step(); System.Threading.Thread.Sleep(3); }
    }

    // A shipped sound of that length (Resources), for this test only.
    static void Sound(string path, float seconds) {
        string dir = Environment.GetEnvironmentVariable("APP_RESOURCES_DIR");
        // APP_RESOURCES_DIR, when set, replaces the Resources folder under the base directory, and
        // ".wav" is appended: Sound("Audio/ReadTree/18", 0.5f) writes Audio/ReadTree/18.wav, half
        // a second long.
        string file = Path.Combine(string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Resources") : dir, path + ".wav");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, TestApp.Wav(seconds));
        Sounds.Add(file);
    }


    // The read tree (47) as its entry on the home opens it; the tree list answers by its page field.
    static ReadTreeView OpenTree(string maintain, params string[] pages) {
        // maintain goes into maintaincode: the first test passes "1" and expects panel 66 with
        // voice "8", while the others pass "0"; plan P1 and the video address are what the cover
        // and map checks compare later.
        TestApp.Reply(GlobalVars.NEWRECOMMENDREADPLAN_URL, "{\"errorcode\":0,\"maintaincode\":\"" + maintain + "\",\"maintain_notice\":\"n\",\"maintain_publisher\":\"p\",\"maintain_publish_time\":\"t\",\"info\":{\"plan_id\":\"P1\",\"plan_intro_video\":\"" + Url("v.mp4") + "\",\"plan_cover\":\"" + Url("c.png") + "\"}}");
        string path = new Uri(GlobalVars.READTREELIST_URL).AbsolutePath;
        // The page field is 1-based: page p gets pages[p-1], and any page past the last one given
        // gets "[]", which is how "page 3 holds nothing" comes about with two pages.
        TestApp.Server.OnRequest = r => {
            if (r.Path == path) { int p = int.Parse(r.Fields["page"]); TestApp.Reply(GlobalVars.READTREELIST_URL, Ok(p <= pages.Length ? pages[p - 1] : "[]")); }
        };
        Click(1, "ReadTreeBtn");
        // Waits until the cover is shown and GetReadTreeData(2) is non-null, so the second page's
        // reply is taken in before Idle and the checks.
        TestApp.RunUntil(() => Scanner.Shown(48) && Singleton<ReadTreeModel>.Instance.GetReadTreeData(2) != null);
        Idle();
        return ResManager.GetInstance().GetCompentForID<ReadTreeView>(47);
    }

    // The plan's map (49) as OpenReadTreeMapUI opens it, with these books and chests.
    static ReadTreeMapView OpenMap(int mode, string books, string boxes, string extra = "\"is_diy\":0,\"diy_type\":\"\"") {
        // current_book_page is fixed at 2 here; extra defaults to a non-diy plan, and the
        // map-voice test passes its own is_diy and diy_type.
        TestApp.Reply(GlobalVars.READTREEMAP_URL, "{\"errorcode\":0,\"current_book_page\":2," + extra + ",\"info\":" + books + "}");
        TestApp.Reply(GlobalVars.GETGIFTBOXLISTONMAPURL, Ok(boxes));
        Singleton<ReadTreeMapModel>.Instance.OpenReadTreeMapUI(mode, "P1");
        // In mode 0 the wait also covers the chest list reaching the map model; other modes wait
        // only for the first book's icon.
        TestApp.RunUntil(() => Find(49, "MapBG/Queue1/BookInfo/Book1/Icon").activeSelf && (mode != 0 || Singleton<ReadTreeMapModel>.Instance.GiftBoxList.Count > 0));
        Idle();
        return ResManager.GetInstance().GetCompentForID<ReadTreeMapView>(49);
    }

    /// <summary>
    /// Two leaves and a chest with one book read: the chest must show closed, and maintain "1"
    /// brings up panel 66 with voice "8".
    /// </summary>
    [Fact]
    public void TheTreeShowsTheNoticeThePlanCoverItsLeavesAndItsChest() {
        TestApp.Reply(GlobalVars.GETGIFTBOXLISTONPLANURL, Ok("[" + Box(1) + "]"));
        OpenTree("1", List(2, Leaf));
        TestApp.RunUntil(() => On(47, "TreeBG/TreeBottom/BookInfo/Leaf2/Icon"));
        Assert.True(Scanner.Shown(66) && Voice == "8");
        Assert.True(On(48, "CoverIcon/ReadAll"));
        Assert.Equal(Url("v.mp4"), Singleton<CoverModel>.Instance.VideoURL);
        Assert.False(On(47, "TreeBG/TreeBottom/BookInfo/Leaf3"));
        Assert.False(On(47, "UpBtn") || On(47, "DownBtn"));         // page 2 holds nothing
        Assert.True(On(47, "TreeBG/TreeBottom/BoxClose") && !On(47, "TreeBG/TreeBottom/BoxOpen"));
    }

    /// <summary>
    /// Four leaves, then two: the tree starts on page 1, reaches page 2, and the empty page 3 stops
    /// it there.
    /// </summary>
    [Fact]
    public void TheTreePagesUpToItsLastPageAndDownAndReturnHidesIt() {
        ReadTreeView tree = OpenTree("0", List(4, Leaf), List(2, Leaf));
        // On page 1, Up shows without its state child and Down with it; on the last page the
        // checks below see the reverse.
        Assert.True(On(47, "UpBtn") && !On(47, "UpBtn/state") && On(47, "DownBtn/state"));
        Click(47, "UpBtn");
        // Reaching page 2 asks for page 3, whose empty reply turns on UpBtn/state.
        TestApp.RunUntil(() => On(47, "UpBtn/state"));             // page 3 holds nothing
        EngineHost.RunFrames(40);
        Assert.Equal(2, tree.CurTreeIndex);
        Assert.True(On(47, "TreeBG/Queue1/BookInfo/Leaf2") && !On(47, "TreeBG/Queue1/BookInfo/Leaf3"));
        // Page 2 sits one canvas height lower: TreeBG's y is the negative canvas height.
        Assert.Equal(-SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight(), Find(47, "TreeBG").transform.localPosition.y);

        EngineHost.Drag(Find(47, "TreeBG"), new Vector2(0, -200));    // pulling the tree down: the page above
        EngineHost.RunFrames(40);
        Assert.Equal(2, tree.CurTreeIndex);
        // At the last page neither this click nor the drag before it moves the index.
        Click(47, "UpBtn");
        EngineHost.RunFrames(40);
        Assert.Equal(2, tree.CurTreeIndex);
        Click(47, "DownBtn");
        EngineHost.RunFrames(40);
        // Down returns to page 1, and the drag after it brings page 2 back.
        Assert.Equal(1, tree.CurTreeIndex);
        EngineHost.Drag(Find(47, "TreeBG"), new Vector2(0, -200));
        EngineHost.RunFrames(40);
        Assert.Equal(2, tree.CurTreeIndex);

        // Return hides panel 47 at once, with no frame run between.
        Click(47, "Return");
        Assert.False(Scanner.Shown(47));
    }

    [Fact]
    public void APageAnsweredAfterTheTreeMovedKeepsItsOwnBooks() {
        ReadTreeView tree = OpenTree("0", List(4, Leaf), List(2, Leaf), List(1, Leaf));
        var replies = TestApp.Server.OnRequest;
        // One gate per held page; Wait(5000) bounds how long a request is held if its gate is not
        // set.
        var late = new[] { "2", "3" }.ToDictionary(p => p, p => new System.Threading.ManualResetEventSlim());
        // The OpenTree hook is kept as replies and called after the gate, so held pages still get
        // their normal answers.
        TestApp.Server.OnRequest = r => { if (r.Fields.TryGetValue("page", out string p) && late.ContainsKey(p)) late[p].Wait(5000); replies(r); };
        Click(47, "UpBtn");                                          // page 2 asks for page 3: late
        EngineHost.RunFrames(40);
        Click(47, "UpBtn");                                          // not before page 3 is there
        Assert.Equal(2, tree.CurTreeIndex);
        Click(47, "DownBtn");                                        // page 1 asks for page 2 again: late too
        EngineHost.RunFrames(40);
        late["3"].Set();                                             // page 3's books while page 1 shows
        Idle();
        Click(47, "UpBtn");
        EngineHost.RunFrames(40);
        late["2"].Set();                                             // page 2's while page 2 shows
        Idle();
        Click(47, "UpBtn");
        EngineHost.RunFrames(40);
        // Pages of 4, 2 and 1 leaves: page 3 ends with its single leaf, so each late reply went to
        // the page that asked and not to the page on screen.
        Assert.Equal(3, tree.CurTreeIndex);
        Assert.True(On(47, "TreeBG/Queue1/BookInfo/Leaf1") && !On(47, "TreeBG/Queue1/BookInfo/Leaf2"));
    }

    [Fact]
    public void TheTreesPlanCoverLeadsThroughItsVideoToThePlansMap() {
        // The 64-byte v.mp4 only has to download; SimulateReady is retried until a player exists,
        // and one Step after SimulateEnd lets the end show before the map asks for plan P1.
        File.WriteAllBytes(Path.Combine(TestApp.Replies, "v.mp4"), new byte[64]);
        TestApp.Reply(GlobalVars.READTREEMAP_URL, "{\"errorcode\":0,\"current_book_page\":1,\"is_diy\":0,\"diy_type\":\"\",\"info\":" + List(2, i => MapBook(i, 0)) + "}");
        TestApp.Reply(GlobalVars.GETGIFTBOXLISTONMAPURL, Ok("[" + Box(0) + "]"));
        OpenTree("0", List(1, Leaf));
        Click(48, "CoverIcon/ReadAll/RightBtn");
        TestApp.RunUntil(() => VoidVideoPlayer.SimulateReady(64, 64, 300) > 0);
        VoidVideoPlayer.SimulateEnd();
        EngineHost.Step();
        Click(48, "CoverIcon/VideoEnd/LeftBtn");
        TestApp.RunUntil(() => Scanner.Shown(49) && Find(49, "MapBG/Queue1/BookInfo/Book2/Icon").activeSelf);
        Assert.Equal("P1", TestApp.Seen(GlobalVars.READTREEMAP_URL).Fields["plan_id"]);
        Assert.True(On(49, "MapBG/Queue1/BookInfo/Book2/Play"));
    }

    /// <summary>
    /// Modes 0 and 2 share the paging; six books split into four on page 1 and two on page 2.
    /// </summary>
    [Theory]
    [InlineData(0)]
    [InlineData(2)]
    public void TheMapPagesByFourAndReturnsByItsEntry(int mode) {
        ReadTreeMapView map = OpenMap(mode, List(6, i => MapBook(i, 0)), "[" + Box(0) + "," + Box(0) + "]");
        Assert.True(On(49, "MapBG/Queue1/BookInfo/Book4") && On(49, "UpBtn") && !On(49, "UpBtn/state") && On(49, "DownBtn/state"));
        EngineHost.Drag(Find(49, "MapBG"), new Vector2(0, -200));
        EngineHost.RunFrames(40);
        Assert.Equal(2, map.CurMapIndex);
        // Page 2's queue shows Book2 but not Book3, which leaves the two remaining books.
        Assert.True(On(49, "MapBG/Queue2/BookInfo/Book2") && !On(49, "MapBG/Queue2/BookInfo/Book3"));
        Assert.True(On(49, "UpBtn/state") && !On(49, "DownBtn/state"));
        Click(49, "UpBtn");                                          // the last page
        EngineHost.Drag(Find(49, "MapBG"), new Vector2(0, -200));
        EngineHost.RunFrames(40);
        Assert.Equal(2, map.CurMapIndex);
        Click(49, "DownBtn");
        EngineHost.RunFrames(40);
        Assert.Equal(1, map.CurMapIndex);

        Click(49, "Return");
        // Return depends on the entry: mode 0 removes panel 49 and clears IsInMap, while mode 2
        // switches to SCANNER_SCENE.
        if (mode == 0) {
            Assert.Null(Panel(49));
            Assert.False(Singleton<ReadTreeModel>.Instance.IsInMap);
        } else {
            Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
        }
    }

    /// <summary>
    /// Each row picks the tree or the map chest, a read count out of two books, and the open reply:
    /// null sends none, the errorcode 1 envelope fails, and the coin body is wrapped by Ok.
    /// </summary>
    [Theory]
    [InlineData(false, 1, null)]
    [InlineData(false, 2, "{\"errorcode\":1,\"msg\":\"try later\"}")]
    [InlineData(false, 2, "{\"deer_money\":\"5\",\"user_balance\":30}")]
    [InlineData(true, 1, null)]
    [InlineData(true, 2, "{\"errorcode\":1,\"msg\":\"try later\"}")]
    [InlineData(true, 2, "{\"deer_money\":\"5\",\"user_balance\":30}")]
    public void AChestOpensOnceItsPageIsReadForTheCoinsItGives(bool onMap, int read, string reply) {
        // The open sound is made 20 seconds long, so the award panel, which stays until the sound
        // ends, is still up when it is checked.
        Sound("Audio/ReadTreeMap/openbox", 20);
        int panel = onMap ? 49 : 47;
        string chest = onMap ? "MapBG/Queue1/Box1/" : "TreeBG/TreeBottom/", open = onMap ? GlobalVars.GETOPENGIFTBOXURL : GlobalVars.GETOPENGIFTBOXONPLANURL;
        // Only the coin body starts with {"deer, so only it gets the success envelope; the error
        // reply goes out as written.
        if (reply != null) TestApp.Reply(open, reply.StartsWith("{\"deer") ? Ok(reply) : reply);
        if (onMap) OpenMap(0, List(2, i => MapBook(i, 1)), "[" + Box(read) + "]");
        else {
            TestApp.Reply(GlobalVars.GETGIFTBOXLISTONPLANURL, Ok("[" + Box(read) + "]"));
            OpenTree("0", List(2, Leaf));
        }
        Assert.True(On(panel, chest + "BoxClose") && !On(panel, chest + "BoxOpen"));
        Click(panel, chest + "BoxClose");
        if (reply == null) {                                        // one book of the page's two read
            // The map chest plays "redclick" and the tree chest "click", and no open request is
            // sent.
            Assert.Equal(onMap ? "redclick" : "click", Voice);
            Idle();
            Assert.Equal(0, Asked(open));
            return;
        }
        Assert.Equal("openbox", Voice);
        while (TestApp.Seen(open) == null) System.Threading.Thread.Sleep(1);   // a reply later than the sound leaves 65 open
        if (reply.Contains("try later")) {
            TestApp.RunUntil(() => Scanner.Error == "try later");
            // After a failed open the chest stays closed and the award panel never shows.
            Assert.True(On(panel, chest + "BoxClose") && !On(panel, chest + "BoxOpen") && !Scanner.Shown(65));
            return;
        }
        TestApp.RunUntil(() => Scanner.Shown(65));
        Assert.Equal("+5", Find(65, "Num").GetComponent<Text>().text);
        // UserGold takes user_balance 30 from the reply, while the panel shows deer_money as "+5".
        Assert.Equal(30, GlobalVars.UserDatas.UserGold);
        Assert.True(!On(panel, chest + "BoxClose") && On(panel, chest + "BoxOpen"));
        var sent = TestApp.Seen(open).Fields;
        // Both chests send page_no 1; only the map chest sends plan_id, here P1.
        Assert.Equal(("1", onMap ? "P1" : null), (sent["page_no"], sent.GetValueOrDefault("plan_id")));
        EngineHost.RunFrames(10);
        Assert.True(Scanner.Shown(65));                             // until the sound ends
        TestApp.RunUntil(() => Panel(65) == null);
    }

    /// <summary>
    /// Each row gives a chest's read count and status, a book count, a diy type and the expected
    /// voice pattern, where null means nothing is heard.
    /// </summary>
    [Theory]
    [InlineData("[1,0]", 6, "", "1")]
    [InlineData("[3,0]", 6, "", "23")]
    [InlineData("[4,0]", 6, "", "4")]
    [InlineData("[1,0]", 1, "", "6")]
    [InlineData("[4,1]", 6, "", null)]
    [InlineData("[1,0]", 6, "en", "E1,1")]
    [InlineData("[2,0]", 6, "cn", "C[23],23")]
    public void TheMapShowsItsBooksStarsAndChestThenTheGuideVoice(string box, int books, string diy, string voices) {
        Plan.bookType = BookType.ReadPlanBook;
        int[] b = JArray.Parse(box).Values<int>().ToArray();
        Ear ear = Ear.Listen();
        // Book 1 is read and the others are not, all with two stars; a second chest is added only
        // when there are more than four books.
        OpenMap(0, List(books, i => MapBook(i, i == 1 ? 1 : 0, 2)), "[" + Box(b[0], b[1], "") + (books > 4 ? "," + Box(0) : "") + "]",
            "\"is_diy\":" + (diy == "" ? 0 : 1) + ",\"diy_type\":\"" + diy + "\"");
        var sent = TestApp.Seen(GlobalVars.READTREEMAP_URL).Fields;
        Assert.Equal(("P1", null), (sent["plan_id"], sent.GetValueOrDefault("book_id")));
        Assert.Equal("P1", TestApp.Seen(GlobalVars.GETGIFTBOXLISTONMAPURL).Fields["plan_id"]);
        string book1 = "MapBG/Queue1/BookInfo/Book1/";
        Assert.True(On(49, book1 + "Star/Star2") && !On(49, book1 + "Star/Star3") && !On(49, book1 + "Play"));
        // Book2 shows Play and ReadState exactly when a second book exists.
        Assert.Equal(books > 1, On(49, "MapBG/Queue1/BookInfo/Book2/Play") && On(49, "MapBG/Queue1/BookInfo/Book2/ReadState"));
        Assert.True(On(49, "MapBG/Queue1/Box2") && On(49, "MapBG/Queue1/Box2/BoxClose") == (b[1] == 0));
        Idle();
        // The voices heard after the seeded one, joined by commas, must match the whole pattern:
        // "C[23],23" accepts "C2,23" or "C3,23", and a null pattern accepts only an empty string.
        Assert.Matches("^" + (voices ?? "") + "$", string.Join(",", ear.Heard.Skip(1)));
        // IsMove is expected only when the pattern ends in "6" with one book, or in "4" otherwise:
        // row [4,0] with six books expecting "4" sets it, [1,0] expecting "1" does not, and the
        // one-book row expecting "6" does.
        Assert.Equal(voices != null && voices.EndsWith(books == 1 ? "6" : "4"), Singleton<ReadTreeMapModel>.Instance.IsMove);
    }

    /// <summary>
    /// Audio and video intros of two 0.3 s files for the unread Book2 of a bought plan.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AnUnreadBookOfABoughtPlanPlaysItsIntroFilesInTurnThenItsCover(bool video) {
        Plan.bookType = BookType.ReadPlanBook;
        foreach (string f in new[] { "i1.wav", "i2.wav" }) File.WriteAllBytes(Path.Combine(TestApp.Replies, f), TestApp.Wav(0.3f));
        OpenMap(0, List(2, i => MapBook(i, 0, 0, Intro("i1.wav", "i2.wav"), video ? "video" : "audio")), "[" + Box(0, 1) + "]");
        string book = "MapBG/Queue1/BookInfo/Book2";
        var seen = new List<string>();
        Ear ear = Ear.Listen();
        // Records each new state in order, 46, Playing or 4; for video it drives each player to
        // its end, and the wait ends once the cover is shown.
        Func<bool> play = () => {
            string now = Scanner.Shown(46) ? "46" : On(49, book + "/Playing") ? "Playing" : Scanner.Shown(4) ? "4" : null;
            if (now != null && now != seen.LastOrDefault()) seen.Add(now);
            if (video && Scanner.Shown(4)) {
                Assert.All(VoidVideoPlayer.Players, p => Assert.Matches("^file:///.*/i[12].wav$", p.url));     // the saved file, file:// once
                VoidVideoPlayer.SimulateReady(64, 64, 300); VoidVideoPlayer.SimulateEnd();
            }
            return Scanner.Shown(48);
        };
        Click(49, book);
        TestApp.RunUntil(play);
        Assert.Equal(video ? "46,4" : "46,Playing", string.Join(",", seen));
        // Voices up to the cover's "2": the audio intro plays i1 then i2, and the video intro adds
        // nothing through Voice.
        Assert.Equal(video ? "" : "i1,i2", string.Join(",", ear.Heard.Skip(1).TakeWhile(v => v != "2")));
        Assert.True(On(48, "CoverIcon/VideoEnd") && !On(49, book + "/Playing") && On(49, book + "/Play"));
        // The cover carries the book's id B2 as PlanId, along with the plan and book names from
        // the map reply.
        Assert.Equal(("B2", "Animals", "Cat 2", "2"), (Singleton<CoverModel>.Instance.PlanId, Find(48, "CoverIcon/Info/PlanName").GetComponent<Text>().text, Find(48, "CoverIcon/Info/BookName").GetComponent<Text>().text, Voice));

        Click(48, "CoverIcon/VideoEnd/LeftBtn");                    // again: the files are kept
        seen.Clear();
        Click(49, book);
        TestApp.RunUntil(play);
        // The two files were asked for twice in all across both rounds, so the second round
        // downloaded nothing.
        Assert.Equal(1, Asked(Url("i1.wav")) + Asked(Url("i2.wav")) - 1);
        if (video) return;
        Click(48, "CoverIcon/VideoEnd/LeftBtn");
        Click(49, book);
        TestApp.RunUntil(() => On(49, book + "/Playing"));
        Click(49, book + "/Playing");                               // stops it
        // Stopping also resets CurPlayBookId to "-1".
        Assert.True(!On(49, book + "/Playing") && On(49, book + "/Play") && Singleton<ReadTreeMapModel>.Instance.CurPlayBookId == "-1");
        // Up to half a second passes with no cover: a stopped intro does not lead on to it.
        EngineHost.RunUntil(() => Scanner.Shown(48), 0.5f);
        Assert.False(Scanner.Shown(48));
    }

    /// <summary>
    /// Whichever file is already in ReadAchievementPath is not downloaded and the other one is;
    /// both still play in listed order, and PlayAudioNum counts two.
    /// </summary>
    [Theory]
    [InlineData("i1.wav")]
    [InlineData("i2.wav")]
    public void AnIntroWithOneFileSavedDownloadsTheOtherAndPlaysEachOnce(string saved) {
        Plan.bookType = BookType.ReadPlanBook;
        foreach (string f in new[] { "i1.wav", "i2.wav" }) File.WriteAllBytes(Path.Combine(TestApp.Replies, f), TestApp.Wav(0.3f));
        OpenMap(0, List(2, i => MapBook(i, 0, 0, Intro("i1.wav", "i2.wav"))), "[" + Box(0, 1) + "]");
        Directory.CreateDirectory(FileManager.ReadAchievementPath);
        File.Copy(Path.Combine(TestApp.Replies, saved), Path.Combine(FileManager.ReadAchievementPath, saved));
        Ear ear = Ear.Listen();
        Click(49, "MapBG/Queue1/BookInfo/Book2");
        TestApp.RunUntil(() => Scanner.Shown(48));
        Assert.Equal("i1,i2", string.Join(",", ear.Heard.Skip(1).TakeWhile(v => v != "2")));
        Assert.Equal((0, 2), (Asked(Url(saved)), Singleton<ReadTreeModel>.Instance.PlayAudioNum));    // two files, each once
    }

    [Fact]
    public void AnIntroFileThatFailsToDownloadClosesTheWaitAndSaysSo() {
        Plan.bookType = BookType.ReadPlanBook;
        File.WriteAllBytes(Path.Combine(TestApp.Replies, "i1.wav"), TestApp.Wav(0.3f));     // i2.wav is not served
        OpenMap(0, List(2, i => MapBook(i, 0, 0, Intro("i1.wav", "i2.wav"))), "[" + Box(0, 1) + "]");
        Click(49, "MapBG/Queue1/BookInfo/Book2");
        // The failure is reported through Scanner.Error, and afterwards neither the wait panel 46
        // nor the cover is showing.
        TestApp.RunUntil(() => Scanner.Error != null);
        Assert.Equal("资源下载出错，请重试", Scanner.Error);
        Assert.False(Scanner.Shown(46) || Scanner.Shown(48));
    }

    /// <summary>
    /// With NOBUY the unread book shows neither ReadState nor Play, and a tap on it fetches no
    /// intro and opens nothing.
    /// </summary>
    [Fact]
    public void ANotBoughtPlansUnreadBooksShowNoPlayAndATapPlaysNothing() {
        Plan.bookType = BookType.NOBUY;
        OpenMap(0, List(2, i => MapBook(i, 0, 0, Intro("i1.wav"))), "[" + Box(0, 1) + "]");
        Assert.False(On(49, "MapBG/Queue1/BookInfo/Book1/ReadState") || On(49, "MapBG/Queue1/BookInfo/Book1/Play"));
        Click(49, "MapBG/Queue1/BookInfo/Book1");
        Idle();
        Assert.Equal(0, Asked(Url("i1.wav")));
        Assert.False(Scanner.Shown(46) || Scanner.Shown(48));
        Assert.Equal("-1", Singleton<ReadTreeMapModel>.Instance.CurPlayBookId);
    }

    [Fact]
    public void AReadBookShowsItsCoverWithItsStarsForThreeSeconds() {
        OpenMap(0, List(1, i => MapBook(i, 1, 2)), "[" + Box(1, 1) + "]");
        float tapped = Time.time;
        Click(49, "MapBG/Queue1/BookInfo/Book1");
        TestApp.RunUntil(() => On(48, "CoverIcon"));
        Assert.True(On(48, "CoverIcon/Star") && On(48, "CoverIcon/Star/Star2") && !On(48, "CoverIcon/Star/Star3"));
        TestApp.RunUntil(() => !Scanner.Shown(48));
        // The cover closes on its own between 2.95 and 3.1 seconds of engine time after the tap.
        Assert.InRange(Time.time - tapped, 2.95f, 3.1f);
    }

    /// <summary>
    /// An unfinished plan ends on today's state panel 51, a finished one on the next plan's cover,
    /// and IsHideH5 asks for neither.
    /// </summary>
    [Theory]
    [InlineData(0, false)]
    [InlineData(1, false)]
    [InlineData(0, true)]
    public void AfterReadingTheBooksStarsPopThenTodaysStateOrTheNextPlan(int planDone, bool hideH5) {
        Plan.bookType = BookType.ReadPlanBook;                       // as opening a plan's book sets it
        // before_is_plan_finish, taken from planDone, picks which follow-up the map requests after
        // the stars.
        Plan.CurPlanBookInfo = JObject.Parse("{\"plan_info\":{\"plan_id\":\"P1\"},\"before_info\":{\"before_is_plan_finish\":" + planDone + "}}");
        GlobalVars.BookId = "B5";
        GlobalVars.IsHideH5 = hideH5;
        string c = Url("c.png");
        TestApp.Reply(GlobalVars.TODAYCOMPLETESTATE_URL, Ok($"{{\"now_is_today_task_finish\":1,\"now_is_plan_finish\":0,\"plan_name\":\"Animals\",\"next_book_name\":\"Dog\",\"plan_cover\":\"{c}\",\"next_book_cover_big\":\"{c}\",\"next_book_url\":\"\"}}"));
        TestApp.Reply(GlobalVars.GETRECOMMENDPLANONMAP_URL, Ok($"{{\"plan_id\":\"P2\",\"plan_cover\":\"{c}\",\"plan_intro\":\"\",\"plan_name\":\"Birds\",\"book_name\":\"Owl\",\"book_url\":\"\",\"book_intro_type\":\"video\"}}"));
        // Five read books, with only book 5 at three stars; current_book_page 2 opens the map on
        // its second page, where book 5 stands alone.
        TestApp.Reply(GlobalVars.READTREEMAP_URL, "{\"errorcode\":0,\"current_book_page\":2,\"is_diy\":0,\"diy_type\":\"\",\"info\":" + List(5, i => MapBook(i, 1, i == 5 ? 3 : 1)) + "}");
        TestApp.Reply(GlobalVars.GETGIFTBOXLISTONMAPURL, Ok("[" + Box(4, 1) + "," + Box(1) + "]"));
        Ear ear = Ear.Listen();
        // Mode 1 sends book_id from GlobalVars.BookId along with the plan.
        Singleton<ReadTreeMapModel>.Instance.OpenReadTreeMapUI(1, "P1");
        TestApp.RunUntil(() => hideH5 ? ear.Heard.Contains("6") : Scanner.Shown(planDone == 0 ? 51 : 48));
        Assert.Equal(("P1", "B5"), (TestApp.Seen(GlobalVars.READTREEMAP_URL).Fields["plan_id"], TestApp.Seen(GlobalVars.READTREEMAP_URL).Fields["book_id"]));
        Assert.Equal(2, ResManager.GetInstance().GetCompentForID<ReadTreeMapView>(49).CurMapIndex);
        // Each of book 5's three stars pops with its own voice, Star1 to Star3, before "6".
        Assert.Equal("Star1,Star2,Star3,6", string.Join(",", ear.Heard.Skip(1).Take(4)));
        Assert.True(On(49, "MapBG/Queue1/BookInfo/Book1/Star/Star3") && !On(49, "MapBG/Queue1/BookInfo/Book2"));
        if (hideH5) {
            Idle();
            Assert.Equal(0, Asked(GlobalVars.TODAYCOMPLETESTATE_URL) + Asked(GlobalVars.GETRECOMMENDPLANONMAP_URL));
        } else if (planDone == 0) {
            Assert.Equal("P1", TestApp.Seen(GlobalVars.TODAYCOMPLETESTATE_URL).Fields["plan_id"]);
            Assert.Equal((TodayCompleteView.TODAY_COMPLETE_TEXT, "Dog"), (Find(51, "State").GetComponent<Text>().text, Find(51, "BookName").GetComponent<Text>().text));
        } else {
            Assert.Equal("P1", TestApp.Seen(GlobalVars.GETRECOMMENDPLANONMAP_URL).Fields["plan_id"]);
            Assert.True(On(48, "CoverIcon/ReadAll"));
            Assert.Equal("Birds", Find(48, "CoverIcon/Info/PlanName").GetComponent<Text>().text);
            Click(48, "CoverIcon/ReadAll/LeftBtn");                  // closing it: the next plan's map
            TestApp.RunUntil(() => TestApp.Seen(GlobalVars.READTREEMAP_URL).Fields["plan_id"] == "P2");
            var sent = TestApp.Seen(GlobalVars.READTREEMAP_URL).Fields;
            // The next plan's map is asked for without a book_id, and the view records its entry
            // as 2.
            Assert.Equal(("P2", null, 2), (sent["plan_id"], sent.GetValueOrDefault("book_id"), ResManager.GetInstance().GetCompentForID<ReadTreeMapView>(49).EnterMapMark));
        }
    }

    /// <summary>
    /// The intro video downloads once and is saved as PlanIntro_P1.mp4, and a later watch reuses
    /// it.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ThePlanCoverPlaysTheIntroOnceDownloadedThenAsksIfTheChildWantsIt(bool wantIsCall) {
        File.WriteAllBytes(Path.Combine(TestApp.Replies, "v.mp4"), new byte[64]);
        CoverModel cover = Singleton<CoverModel>.Instance;
        cover.PlanId = "P1"; cover.VideoURL = Url("v.mp4"); cover.IconURL = Url("c.png"); cover.PlanName = "Animals"; cover.MoreURL = "http://more/p";
        Action watch = () => {
            // The last two flags are !wantIsCall and wantIsCall; the asserted button text follows
            // which one is set.
            cover.OpenCoverUI(CoverType.READALL, cover.IconURL, CloseCallType.None, !wantIsCall, wantIsCall);
            Assert.Equal(wantIsCall ? "听一听" : "看一看", Find(48, "CoverIcon/ReadAll/RightBtn/Text").GetComponent<Text>().text);
            Click(48, "CoverIcon/ReadAll/RightBtn");
            // Tapping play removes the cover at once; the cover returns at the video's end with
            // VideoEnd showing.
            Assert.Null(Panel(48));
            TestApp.RunUntil(() => VoidVideoPlayer.SimulateReady(64, 64, 300) > 0);
            VoidVideoPlayer.SimulateEnd();
            EngineHost.Step();
            Assert.True(!Scanner.Shown(4) && On(48, "CoverIcon/VideoEnd"));
        };
        watch();
        Assert.True(File.Exists(Path.Combine(FileManager.ReadAchievementPath, "PlanIntro_P1.mp4")));
        if (wantIsCall) {
            // In the wantIsCall form, VideoEnd's left button leaves for SCANNER_SCENE.
            Click(48, "CoverIcon/VideoEnd/LeftBtn");
            Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
            return;
        }
        Click(48, "CoverIcon/Info/More");
        Assert.StartsWith("http://more/p", UniWebView.LiveViews.Last().Url);
        TestApp.Reply(GlobalVars.WANT_URL, "{\"errorcode\":0,\"msg\":\"Noted!\"}");
        // The right button posts WANT_URL with the plan id; the reply's msg comes through
        // Scanner.Error and the cover closes.
        Click(48, "CoverIcon/VideoEnd/RightBtn");
        TestApp.RunUntil(() => Scanner.Error == "Noted!");
        Assert.Equal("P1", TestApp.Seen(GlobalVars.WANT_URL).Fields["plan_id"]);
        Assert.Null(Panel(48));

        // Opened with the defaults, the left button only closes the cover; watching again uses the
        // saved file, so v.mp4 is requested once in all.
        cover.OpenCoverUI(CoverType.READALL, cover.IconURL);
        Click(48, "CoverIcon/ReadAll/LeftBtn");
        Assert.Null(Panel(48));
        watch();
        Assert.Equal(1, Asked(Url("v.mp4")));
    }

    [Fact]
    public void ThePlanIntroThatFailsToDownloadClosesTheWaitAndSaysSo() {
        CoverModel cover = Singleton<CoverModel>.Instance;
        cover.PlanId = "P1"; cover.VideoURL = Url("v.mp4"); cover.IconURL = Url("c.png");     // v.mp4 is not served
        // v.mp4 is not written here, so the download fails and neither panel 46 nor panel 4 is
        // left showing.
        cover.OpenCoverUI(CoverType.READALL, cover.IconURL, CloseCallType.None, true, false);
        Click(48, "CoverIcon/ReadAll/RightBtn");
        TestApp.RunUntil(() => Scanner.Error != null);
        Assert.Equal("资源下载出错，请重试", Scanner.Error);
        Assert.False(Scanner.Shown(46) || Scanner.Shown(4));
    }

    /// <summary>
    /// Drives cover forms straight from CoverModel: closing timed by audio, the no-complete
    /// recommendation and the award.
    /// </summary>
    [Fact]
    public void TheCoversAudioFormsCloseAtTheSoundsEndAndTheAwardLeadsToTheNextPlan() {
        Sound("Audio/ReadTree/18", 0.5f);
        CoverModel cover = Singleton<CoverModel>.Instance;
        cover.IconURL = Url("c.png");
        var called = new List<string>();
        float start = Time.time;
        // The index form plays voice "18" at once; the path form then plays the 0.5 s file, and
        // its callback runs at the sound's end.
        cover.OpenCoverUI(0, () => called.Add("18"));
        Assert.Equal("18", Voice);
        cover.OpenCoverUI("Audio/ReadTree/18", cover.IconURL, () => called.Add("audio"));
        TestApp.RunUntil(() => called.Count > 0);
        // Only the path form's callback has run when the wait ends, between 0.5 and 0.6 s after
        // start.
        Assert.Equal("audio", called.Single());
        Assert.InRange(Time.time - start, 0.5f, 0.6f);
        Assert.Null(Panel(48));

        cover.OpenCoverUI(CoverType.NOCOMPLETERECOMMED, cover.IconURL);
        // NOCOMPLETERECOMMED plays voice "5", and a tap on BG closes it.
        Assert.True(On(48, "CoverIcon/NoCompleteRecommed") && Voice == "5");
        Click(48, "BG");
        Assert.Null(Panel(48));

        // The award's left button asks for the plan that follows P1, so CurPlanBookInfo supplies
        // P1.
        Plan.CurPlanBookInfo = JObject.Parse("{\"plan_info\":{\"plan_id\":\"P1\"}}");
        TestApp.Reply(GlobalVars.GETRECOMMENDPLANONMAP_URL, Ok($"{{\"plan_id\":\"P2\",\"plan_cover\":\"{cover.IconURL}\",\"plan_intro\":\"\",\"plan_name\":\"Birds\",\"book_name\":\"Owl\",\"book_url\":\"\",\"book_intro_type\":\"audio\"}}"));
        cover.OpenCoverUI(CoverType.AWARD, cover.IconURL);
        // The award opens with its effect and voice "19"; LeftBtn appears only later.
        Assert.True(On(48, "EffectCamera/Effect") && !On(48, "CoverIcon/Award/LeftBtn") && Voice == "19");
        TestApp.RunUntil(() => On(48, "CoverIcon/Award/LeftBtn"));
        Click(48, "CoverIcon/Award/LeftBtn");
        TestApp.RunUntil(() => Scanner.Shown(48) && On(48, "CoverIcon/ReadAll"));
        // The recommendation becomes the cover's plan, P2, and its audio intro type gives the same
        // button text as the wantIsCall case.
        Assert.Equal(("P1", "P2", "听一听"), (TestApp.Seen(GlobalVars.GETRECOMMENDPLANONMAP_URL).Fields["plan_id"], cover.PlanId, Find(48, "CoverIcon/ReadAll/RightBtn/Text").GetComponent<Text>().text));

        // After panel 48 is deleted, the Continue button of a fresh NOCOMPLETERECOMMED cover
        // switches to SCANNER_SCENE.
        Singleton<PanelManager>.Instance.DeletePanel(48);
        cover.OpenCoverUI(CoverType.NOCOMPLETERECOMMED, cover.IconURL);
        Click(48, "CoverIcon/NoCompleteRecommed/Continue");
        Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
    }
}
