/*
 * Drives the package scene that opens after a scan: its edition list, book details, buying gate,
 * download and install, shelf and category panels. Each test fills GlobalVars.bookList with
 * server-shaped editions and loads the scene, then works the panels by their numeric ids and the
 * paths of their children. ServeBook writes a real book zip where the test server serves it and
 * returns the zip's MD5. Tests put that hash into book_zip_hash so the download passes its check.
 * Where a scene is left, the test reads the result from GlobalVars.CurLoadScene.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Issue 7: the package scene after a scan: editions (84, 85), entitlement (34), download and install (2), shelf (3), categories (23).
public class BookTests {
    /// <summary>
    /// This runs before each test and sets the state that login and the cover scan would leave
    /// behind.
    /// </summary>
    public BookTests() {
        TestApp.Fresh();
        EngineHost.SceneBuilder = Scenes.Build;
        // logged in (LoginController) and after a scan (CoverScanController)
        GlobalVars.UserDatas = new UserData { UserGold = 5, NetworkState = "wifi-only" };
        FileManager.Init();
        CacheManager.Init();
        GlobalVars.FileInit = true;
        GlobalVars.IsShowBookList = true;
        GlobalVars.IsOpenMagic = false;
        GlobalVars.IsPlayListSockAudio = false;
        GlobalVars.IsAppDebug = false;
        GlobalVars.CurLoadScene = null;
        GlobalVars.BookId = "b1";
        // A local-area network counts as Wi-Fi, so downloads start without the mobile-data prompt.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    static string Url(string path) => TestApp.Server.BaseUrl + path;
    static GameObject Panel(int id) => ResManager.GetInstance().GetGameObject(id);
    /// <summary>
    /// A panel counts as shown only if it has been built and is active in the hierarchy.
    /// </summary>
    static bool Shown(int id) => Panel(id) != null && Panel(id).activeInHierarchy;
    static GameObject Child(int id, string path) => Panel(id).transform.Find(path).gameObject;
    static string Text(int id, string path) => Child(id, path).GetComponent<Text>().text;
    static void Tap(int id, string path) => EngineHost.Tap(Child(id, path));
    /// <summary>
    /// Edition slots are numbered from 1 under the list's scroll content.
    /// </summary>
    static string Slot(int i) => "Scroll View/Viewport/Content/Item" + i;

    // A book package as the server gives it (book.txt, a page picture, its voice); returns its MD5.
    static string ServeBook(string id, string feature = "audioread") {
        // The zip goes under books/ in the reply folder, which is where Edition's book_zip URL
        // points.
        string zip = Path.Combine(TestApp.Replies, "books", id + ".zip");
        Directory.CreateDirectory(Path.GetDirectoryName(zip));
        // The archive has to be disposed before the hash is taken, because only then is the zip
        // file complete.
        using (ZipArchive z = ZipFile.Open(zip, ZipArchiveMode.Create)) {
            Add(z, "book.txt", Encoding.UTF8.GetBytes("#Parallel feature=" + feature + " cover=p1.png isBilingual=false readMode=0\n"
                + "#Section id=1 flag=1000\nPages\n\tPage index=1 key=p1 image=p1.png audio=p1.wav\n\t\tPlayAudio src=p1.wav\n"));
            Add(z, "p1.png", Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
            Add(z, "p1.wav", TestApp.Wav(1));
        }
        using (MD5 md5 = MD5.Create()) {
            // The hash covers the whole zip file, written as lowercase hex with two characters per
            // byte.
            return string.Concat(md5.ComputeHash(File.ReadAllBytes(zip)).Select(b => b.ToString("x2")));
        }
    }

    static void Add(ZipArchive z, string name, byte[] data) {
        using (Stream s = z.CreateEntry(name).Open()) s.Write(data, 0, data.Length);
    }

    // An edition as GETBOOK_URL lists it: free, not cached; extra fields override.
    static JObject Edition(string id, object extra = null) {
        // The defaults describe a free edition with no price and no VIP, code or channel gate.
        // book_zip_hash "0" never equals a real MD5, so a download only passes when a test
        // supplies the hash.
        var book = JObject.FromObject(new {
            book_id = id, book_name = "Book " + id, book_short_name = "B" + id, book_version = "1", book_feature = "audioread",
            book_zip = Url("books/" + id + ".zip"), book_zip_hash = "0", book_thumb = Url("thumbs/" + id + ".png"),
            book_star = 0, book_download_num = "7", book_from = "Deer Press", book_size = "3", book_make_time = "1500000000",
            quality_union_lock = 0, quality_union_id = 0, book_price = 0, only_vip = 0, only_active_code = 0, only_channel = 0,
            sale_by_package = 0, book_buy = 1, book_active = 1, book_channel = 1, vipfree = 1, book_bunch_name = "Deer Tales",
        });
        // Merge replaces any default with the same name and adds new fields.
        if (extra != null) book.Merge(JObject.FromObject(extra));
        return book;
    }

    static void OpenPackage(params JObject[] editions) {
        // The list has to be set before the load because the scene reads it at start. Two frames
        // let its panels build.
        GlobalVars.bookList = new JArray(editions);
        SceneManager.LoadScene(GlobalVars.PACKAGE_SCENE);
        EngineHost.RunFrames(2);
    }

    static bool Prompt(string desc) => Shown(32) && Text(32, "Desc") == desc;

    [Fact]
    public void ABookWithEditionsShowsItsSlotsAndReturnGoesToTheScanner() {
        // Star 2 shows two stars. The quality lock puts the QLock sprite on slot 2.
        OpenPackage(Edition("b1", new { book_star = 2 }), Edition("b2", new { quality_union_lock = 1, book_feature = GlobalVars.QUALITYREAD }));
        Assert.True(Shown(84));
        Assert.Equal("Deer Tales", Text(84, "TitleBG/Title"));
        Assert.Equal("Bb1", Text(84, Slot(1) + "/Name"));
        Assert.Equal("阅读人数：7", Text(84, Slot(1) + "/ReadCount"));
        Assert.True(Child(84, Slot(1) + "/ShowStar/Star2").activeSelf);
        Assert.False(Child(84, Slot(1) + "/ShowStar/Star3").activeSelf);
        Assert.True(Child(84, Slot(1) + "/DownloadIcon").activeSelf);
        Assert.False(Child(84, Slot(1) + "/Lock").activeSelf);
        Assert.True(Child(84, Slot(2) + "/Lock").activeSelf);
        Assert.Equal("QLock", Child(84, Slot(2) + "/Lock").GetComponent<Image>().sprite.name);
        // With two editions, the third slot stays hidden.
        Assert.False(Child(84, Slot(3)).activeSelf);

        // Neither tapping the locked slot nor its Details button opens the progress or details
        // panel.
        Tap(84, Slot(2));
        Tap(84, Slot(2) + "/Details");
        Assert.False(Shown(2));
        Assert.False(Shown(85));

        Tap(84, "Return");
        Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
    }

    [Fact]
    public void AFullListShownAgainAfterAShortOneGetsItsWholeHeightBack() {
        JObject[] six = Enumerable.Range(1, 6).Select(i => Edition("b" + i)).ToArray();
        OpenPackage(six);
        RectTransform content = (RectTransform)Child(84, "Scroll View/Viewport/Content").transform;
        float full = content.sizeDelta.y;
        // Showing a short list and then the full list again must bring back the content's full
        // height.
        foreach (JObject[] list in new[] { six.Take(2).ToArray(), six }) {
            Singleton<PanelManager>.Instance.ClosePanel(84);
            GlobalVars.bookList = new JArray(list);
            Singleton<PanelManager>.Instance.OpenPanel(84, false, false, false);
        }
        Assert.Equal(full, content.sizeDelta.y);
    }

    [Fact]
    public void AFreeEditionIsDownloadedInstalledAndReadAndOnceCachedNotDownloadedAgain() {
        string md5 = ServeBook("b1");
        OpenPackage(Edition("b1", new { book_zip_hash = md5, book_star = 1 }), Edition("b2"));
        Assert.True(Child(84, Slot(1) + "/DownloadIcon").activeSelf);
        Tap(84, Slot(1));
        Assert.True(Shown(2));
        Text progress = Child(2, "ProcessBG/Process").GetComponent<Text>();
        Image bar = Child(2, "ProcessBG/ProcessIcon").GetComponent<Image>();
        // The wait covers download, hash check, unzip and the choice of the next scene.
        TestApp.RunUntil(() => GlobalVars.CurLoadScene != null);

        Assert.Equal("BookReader", GlobalVars.CurLoadScene);
        Assert.Equal("100%", progress.text);
        Assert.Equal(1f, bar.fillAmount);
        Assert.NotNull(TestApp.Seen("books/b1.zip"));
        string dir = Path.Combine(FileManager.PackagePath, "b1");
        Assert.True(File.Exists(Path.Combine(dir, "book.txt")));
        // The page picture is installed under Markers, and the downloaded zip is removed from the
        // temp folder.
        Assert.True(File.Exists(Path.Combine(dir, "Markers", "p1.png")));
        Assert.False(File.Exists(Path.Combine(FileManager.TempPath, "b1.zip")));
        Assert.False(CacheManager.isNewBookPackage("b1", "1"));
        Assert.Equal("b1", GlobalVars.currReadBook.bookID);

        // the same version again: no download
        TestApp.Server.ClearRequests();
        GlobalVars.CurLoadScene = null;
        OpenPackage(Edition("b1", new { book_zip_hash = md5, book_star = 1 }), Edition("b2"));
        Assert.False(Child(84, Slot(1) + "/DownloadIcon").activeSelf);
        Tap(84, Slot(1));
        TestApp.RunUntil(() => GlobalVars.CurLoadScene != null);
        Assert.Equal("BookReader", GlobalVars.CurLoadScene);
        Assert.Null(TestApp.Seen("books/b1.zip"));
    }

    [Fact]
    public void ATextBookOpensItsOwnScene() {
        // The text-read feature in book.txt and the edition's hash lead to the text-read scene.
        string md5 = ServeBook("b1", GlobalVars.TEXTREAD);
        OpenPackage(Edition("b1", new { book_zip_hash = md5 }), Edition("b2"));
        Tap(84, Slot(1));
        TestApp.RunUntil(() => GlobalVars.CurLoadScene != null);
        Assert.Equal(GlobalVars.TextRead_SCENE, GlobalVars.CurLoadScene);
    }

    [Fact]
    public void AFailedDownloadIsRetriedTwiceThenTheAppAsksForARestart() {
        // No zip is served for b1, so its download fails.
        OpenPackage(Edition("b1"), Edition("b2"));
        Tap(84, Slot(1));
        TestApp.RunUntil(() => Prompt("下载异常，请重试"));
        // the waiting voice comes back every 10 s while the prompt waits
        EngineHost.RunFrames(11 * 30);
        // The waiting voice is one of "1cn" to "7cn".
        Assert.Matches(@"^[1-7]cn$", SingletonMonoBehaviour<AudioManager>.Instance.GetPlayName());

        Tap(32, "CenterBtn");
        TestApp.RunUntil(() => Prompt("下载异常，请重试"));
        ServeBook("b1"); // served now, but its MD5 is not book_zip_hash
        Tap(32, "CenterBtn");
        TestApp.RunUntil(() => Prompt("多次下载异常，请重启APP再次尝试"));
        // Three requests: the first try and the two retries.
        Assert.Equal(3, TestApp.Server.Requests.Count(r => r.Path == "/books/b1.zip"));
        Assert.Equal("立即重启", Text(32, "CenterBtn/Text"));
        // Failed tries leave no package folder behind.
        Assert.False(Directory.Exists(Path.Combine(FileManager.PackagePath, "b1")));
        Tap(32, "CenterBtn");
        // The restart button quits the app and loads no scene.
        Assert.True(EngineHost.QuitRequested);
        Assert.Null(GlobalVars.CurLoadScene);
    }

    [Fact]
    public void AFailedInstallAsksForARetryAndTheRetryThatInstallsReadsTheBook() {
        string md5 = ServeBook("b1");
        string dir = Path.Combine(FileManager.PackagePath, "b1");
        File.WriteAllText(dir, "");                         // a file where the book's folder goes: the unzip throws
        OpenPackage(Edition("b1", new { book_zip_hash = md5 }), Edition("b2"));
        Tap(84, Slot(1));
        TestApp.RunUntil(() => Prompt("下载异常，请重试"));
        // The progress text shows why the install failed.
        Assert.Equal("资源安装失败 原因：安装失败", Text(2, "ProcessBG/Process"));
        File.Delete(dir);
        Tap(32, "CenterBtn");
        TestApp.RunUntil(() => GlobalVars.CurLoadScene != null);
        Assert.Equal("BookReader", GlobalVars.CurLoadScene);
    }

    [Fact]
    public void TheAIsBookRetriedAfterAFailedDownloadStillGoesBackToTheScanner() {
        string md5 = ServeBook("b2"), zip = Path.Combine(TestApp.Replies, "books", "b2.zip");
        File.Move(zip, zip + ".off");                       // not served at first
        // With the list turned off, the scanned book b2 starts downloading straight away.
        GlobalVars.IsShowBookList = false;
        GlobalVars.BookId = "b2";
        OpenPackage(Edition("b1"), Edition("b2", new { book_zip_hash = md5 }));
        TestApp.RunUntil(() => Prompt("下载异常，请重试"));
        File.Move(zip + ".off", zip);
        Tap(32, "CenterBtn");
        TestApp.RunUntil(() => GlobalVars.CurLoadScene != null);
        // That book returns to the scanner, not to the reader.
        Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
    }

    [Fact]
    public void DetailsShowTheBookAndDownloadStartsItReturnCloses() {
        OpenPackage(Edition("b1", new { book_star = 3 }), Edition("b2"));
        Tap(84, Slot(1) + "/Details");
        Assert.True(Shown(85));
        Assert.Equal("Bb1", Text(85, "TitleBG/Title"));
        Assert.Equal("Deer Press", Text(85, "BookInfo/BookName"));
        Assert.Equal("阅读人数：7", Text(85, "BookInfo/ReadNum"));
        // The size field "3" is shown in megabytes.
        Assert.Equal("安装包：3M", Text(85, "BookInfo/PackageSize"));
        Assert.Equal("免费阅读", Text(85, "BookInfo/VIP"));
        Assert.True(Child(85, "StarObj/Star3").activeSelf);
        Assert.False(Child(85, "Buy").activeSelf);

        Tap(85, "Return");
        Assert.False(Shown(85));
        Tap(84, Slot(1) + "/Details");
        Tap(85, "Download");
        Assert.True(Shown(2));
        TestApp.RunUntil(() => TestApp.Seen("books/b1.zip") != null);
    }

    // What the details offer, and what the gate then does, for a user who is not VIP.
    [Theory]
    [InlineData("{only_vip:1}", "VIP会员免费阅读", true)]
    [InlineData("{book_price:5}", "VIP会员免费阅读", true)]
    [InlineData("{book_price:5,book_buy:0}", "已购买", false)]
    [InlineData("{only_active_code:1}", "激活码授权阅读", true)]
    [InlineData("{only_active_code:1,book_active:0}", "已授权阅读", false)]
    [InlineData("{only_channel:1}", "合作码授权阅读", true)]
    public void DetailsOfferBuyWhereTheGateAsksForIt(string fields, string access, bool buy) {
        // The unquoted names in each row are accepted by JObject.Parse. Each row overrides fields
        // of a free edition.
        OpenPackage(Edition("b1", JObject.Parse(fields)), Edition("b2"));
        Tap(84, Slot(1) + "/Details");
        Assert.Equal(access, Text(85, "BookInfo/VIP"));
        Assert.Equal(buy, Child(85, "Buy").activeSelf);
        Assert.Equal(!buy, Child(85, "Download").activeSelf);
        Tap(84, Slot(1));
        // A book that needs buying opens the buy panel (34). Otherwise the download panel (2)
        // opens.
        Assert.Equal(buy, Shown(34));
        Assert.Equal(!buy, Shown(2));
    }

    [Fact]
    public void TheOnlyEditionIsCheckedWithTheServerThenDownloaded() {
        string md5 = ServeBook("b1");
        TestApp.Reply(GlobalVars.CHECKDOWNLOADBOOK_URL, "{\"errorcode\":0,\"msg\":\"\"}");
        // The scanned id matches no edition, yet a single edition skips the list and downloads
        // directly.
        GlobalVars.BookId = "cover1";
        OpenPackage(Edition("b1", new { book_zip_hash = md5 }));
        Assert.False(Shown(84));
        Assert.True(Shown(2));
        TestApp.RunUntil(() => GlobalVars.CurLoadScene != null);
        // The server is asked about b1 before its zip is fetched.
        Assert.Equal("b1", TestApp.Seen(GlobalVars.CHECKDOWNLOADBOOK_URL).Fields["book_id"]);
        Assert.Equal("BookReader", GlobalVars.CurLoadScene);
    }

    [Fact]
    public void OnMobileDataThePromptComesFirstAndARefusedCheckDownloadsNothing() {
        // Mobile data combined with "wifi-only" brings up prompt 32 before any request is made.
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        TestApp.Reply(GlobalVars.CHECKDOWNLOADBOOK_URL, "{\"errorcode\":3,\"msg\":\"下载次数已用完\"}");
        OpenPackage(Edition("b1"));
        Assert.True(Shown(32));
        Assert.Null(TestApp.Seen(GlobalVars.CHECKDOWNLOADBOOK_URL));
        Tap(32, "RightBtn");
        // After the prompt is accepted, the refused check shows its message and no zip is fetched.
        TestApp.RunUntil(() => Shown(999));
        Assert.Equal("下载次数已用完", Text(999, "Text"));
        EngineHost.RunFrames(10);
        Assert.Null(TestApp.Seen("books/b1.zip"));

        // the parents allowed mobile data: no prompt
        GlobalVars.UserDatas.NetworkState = "wifi-mobile";
        OpenPackage(Edition("b1"));
        Assert.False(Shown(32));
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.CHECKDOWNLOADBOOK_URL) != null);
    }

    [Fact]
    public void APricedBookIsBoughtWithCoinsThenDownloaded() {
        TestApp.Reply(GlobalVars.CHECKDOWNLOADBOOK_URL, "{\"errorcode\":0}");
        // The first purchase is refused, and its message is shown.
        TestApp.Reply(GlobalVars.DEERMONEY_URL, "{\"errorcode\":1,\"msg\":\"鹿币不足\"}");
        OpenPackage(Edition("b1", new { book_price = 5 }));
        Assert.True(Shown(34));
        Assert.False(Shown(2));
        Assert.Equal("购买此资源需要5个鹿币，是否购买？", Text(34, "Desc"));
        Assert.True(Child(34, "OpenMember").activeSelf);
        Assert.False(Child(34, "ActiveBtn").activeSelf);

        Tap(34, "BuyBtn");
        TestApp.RunUntil(() => Shown(999));
        Assert.Equal("鹿币不足", Text(999, "Text"));
        var buy = TestApp.Seen(GlobalVars.DEERMONEY_URL);
        // The purchase sends the price, the book and the single-book option.
        Assert.Equal(("5", "b1", "single"), (buy.Fields["book_price"], buy.Fields["book_id"], buy.Fields["buy_option"]));
        EngineHost.RunFrames(10);
        Assert.Null(TestApp.Seen(GlobalVars.CHECKDOWNLOADBOOK_URL));

        // The second purchase succeeds and takes 5 coins from the 5 the user has, leaving 0.
        TestApp.Reply(GlobalVars.DEERMONEY_URL, "{\"errorcode\":0,\"info\":0,\"msg\":\"购买成功\"}");
        Tap(34, "BuyBtn");
        TestApp.RunUntil(() => TestApp.Seen("books/b1.zip") != null);
        Assert.Equal(0, GlobalVars.UserDatas.UserGold);
        Assert.Equal("购买成功", Text(999, "Text"));
        Assert.False(Shown(34));
        Assert.True(Shown(2));
    }

    [Fact]
    public void AnActivationCodeUnlocksTheBookAndCloseGoesBack() {
        TestApp.Reply(GlobalVars.CHECKDOWNLOADBOOK_URL, "{\"errorcode\":0}");
        TestApp.Reply(GlobalVars.EXCHANGEACTIVECODE_URL, "{\"errorcode\":0,\"msg\":\"激活成功\"}");
        OpenPackage(Edition("b1", new { only_active_code = 1 }));
        Assert.True(Child(34, "ActiveBtn").activeSelf);
        Tap(34, "ActiveBtn");
        // An empty code only shows a toast and sends no exchange request.
        Assert.Equal("请输入激活码！", Text(999, "Text"));
        Assert.Null(TestApp.Seen(GlobalVars.EXCHANGEACTIVECODE_URL));

        Child(34, "InputField").GetComponent<InputField>().text = "ABC123";
        Tap(34, "ActiveBtn");
        TestApp.RunUntil(() => TestApp.Seen("books/b1.zip") != null);
        Assert.Equal("ABC123", TestApp.Seen(GlobalVars.EXCHANGEACTIVECODE_URL).Fields["active_code"]);
        Assert.Equal("激活成功", Text(999, "Text"));

        OpenPackage(Edition("b1", new { only_vip = 1 }));
        // BG1 closes the buy panel and returns to the scanner.
        Tap(34, "BG1");
        Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
    }

    [Fact]
    public void OpenMembershipFromTheBuyPanelOpensTheFamilyCentre() {
        OpenPackage(Edition("b1", new { only_vip = 1 }));
        Tap(34, "OpenMember");
        Assert.False(Shown(34));
        Assert.True(Shown(31));
    }

    /// <summary>
    /// A series is an edition whose book_series holds n nested editions, s1-1 to s1-n.
    /// </summary>
    static JObject Series(int n) => Edition("s1", new {
        book_name = "Deer Series", book_series = new JArray(Enumerable.Range(1, n).Select(i => Edition("s1-" + i))) });

    [Fact]
    public void TheShelfPagesFourBooksOpensASeriesAndDownloadsABook() {
        string md5 = ServeBook("b3");
        TestApp.Reply(GlobalVars.CHECKDOWNLOADBOOK_URL, "{\"errorcode\":0}");
        // Five entries give the shelf two pages of four cards.
        OpenPackage(Series(5), Edition("b1", new { book_price = 5, vipfree = 0 }), Edition("b2", new { quality_union_lock = 1 }),
            Edition("b3", new { book_zip_hash = md5 }), Edition("b4", new { only_active_code = 1, book_active = 0 }));
        // The shelf is opened by hand on top of the package controller.
        Singleton<PanelManager>.Instance.ClosePanel(84);
        Singleton<PanelManager>.Instance.OpenPanel(3, false, false, false);
        BookListView shelf = ResManager.GetInstance().GetCompentForID<BookListView>(3);
        shelf.SetInfo(PackageController.Instance);
        string page1 = "BookObj/BookPage1/", card = page1 + "BooksData/Book";

        Assert.Equal(4, Enumerable.Range(1, 4).Count(i => Child(3, card + i).activeSelf));
        Assert.Equal("共5本", Text(3, card + "1/BookNum"));
        Assert.True(Child(3, card + "2/Member").activeSelf);
        Assert.Equal("5", Text(3, card + "2/Gold/num"));
        Assert.True(Child(3, card + "3/lock").activeSelf);
        Assert.True(Child(3, card + "4/Free").activeSelf);
        // The coin count shows UserGold, which is 5.
        Assert.Equal("5", Text(3, page1 + "GoldBG/num"));
        Assert.True(Child(3, page1 + "RightBtn").activeSelf);

        // The second page holds only b4, shown as activated.
        Tap(3, page1 + "RightBtn");
        Assert.Equal("已激活", Text(3, card + "1/Actived"));
        Assert.Equal("Bb4", Text(3, card + "1/BookName"));
        Assert.False(Child(3, card + "2").activeSelf);
        Tap(3, page1 + "RightBtn");                     // the last page: it stays
        Assert.Equal("Bb4", Text(3, card + "1/BookName"));
        Tap(3, page1 + "LeftBtn");
        Tap(3, page1 + "LeftBtn");                      // the first page: it stays
        Assert.True(Child(3, card + "4").activeSelf);

        // Tapping the series opens page 2 with its nested books.
        Tap(3, card + "1");
        Assert.True(Child(3, "BookObj/BookPage2").activeSelf);
        Assert.Equal("Deer Series", Text(3, "BookObj/BookPage2/Icon/Name"));
        Assert.Equal("共5本", Text(3, "BookObj/BookPage2/Icon/num"));
        Assert.Equal("Bs1-1", Text(3, "BookObj/BookPage2/BooksData/Book1/BookName"));
        Tap(3, "BookObj/BookPage2/ReturnBtn");

        Tap(3, card + "3"); // locked
        Tap(3, card + "2"); // priced: the buy panel
        Assert.True(Shown(34));
        Singleton<PanelManager>.Instance.ClosePanel(34);
        // Closing the buy panel starts no download.
        Assert.False(Shown(2));
        // Tapping the free book downloads it and sets it as BookId.
        Tap(3, card + "4");
        TestApp.RunUntil(() => GlobalVars.CurLoadScene != null);
        Assert.Equal("BookReader", GlobalVars.CurLoadScene);
        Assert.Equal("b3", GlobalVars.BookId);
    }

    [Fact]
    public void TheShelfVoiceRepeatsReturnGoesToTheScannerCoinsOpenTheFamilyCentre() {
        OpenPackage(Edition("b1"), Edition("b2"));
        Singleton<PanelManager>.Instance.OpenPanel(3, false, false, false);
        ResManager.GetInstance().GetCompentForID<BookListView>(3).SetInfo(PackageController.Instance);
        // With the audio stopped, the shelf voice plays again within 6 s.
        SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
        EngineHost.RunFrames(6 * 30);
        Assert.Equal("selectbookreadcn", SingletonMonoBehaviour<AudioManager>.Instance.GetPlayName());

        Tap(3, "BookObj/BookPage1/GoldBG");
        Assert.True(Shown(31));
        Tap(3, "BookObj/BookPage1/ReturnBtn");
        Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
    }

    [Fact]
    public void ACategoryTappedListsItsBooksOnTheShelf() {
        OpenPackage(Edition("b1"), Edition("b2"));
        var categories = JArray.FromObject(new[] {
            new { category_id = "7", category_name = "Animals", category_thumb = Url("thumbs/c7.png") },
            new { category_id = "8", category_name = "Stars", category_thumb = Url("thumbs/c8.png") } });
        // The category panel reads its entries from bookList.
        GlobalVars.bookList = categories;
        Singleton<PanelManager>.Instance.OpenPanel(23, false, false, false);
        ResManager.GetInstance().GetCompentForID<BookClassifiyView>(23).ShowBookListInfo(categories);
        Transform grid = Panel(23).GetComponentInChildren<UILoopGrid>().transform;
        Assert.Equal(2, grid.childCount);
        Assert.Equal("Stars", grid.GetChild(1).Find("Text").GetComponent<Text>().text);

        // A failed book request shows the server's message and keeps the category panel open.
        TestApp.Reply(GlobalVars.GETBOOK_URL, "{\"errorcode\":2,\"msg\":\"分类已下架\"}");
        EngineHost.Tap(grid.GetChild(1).gameObject);
        TestApp.RunUntil(() => Shown(999));
        Assert.Equal("分类已下架", Text(999, "Text"));
        Assert.Equal("8", TestApp.Seen(GlobalVars.GETBOOK_URL).Fields["category_id"]);
        Assert.True(Shown(23));

        // A successful request replaces bookList and switches to the shelf.
        TestApp.Reply(GlobalVars.GETBOOK_URL, new JObject { ["errorcode"] = 0, ["info"] = new JArray(Edition("b5")) }.ToString());
        EngineHost.Tap(grid.GetChild(0).gameObject);
        TestApp.RunUntil(() => Shown(3));
        Assert.False(Shown(23));
        Assert.Equal("b5", GlobalVars.bookList[0].Value<string>("book_id"));
    }

    [Fact]
    public void TheAIsBookIsInstalledThenTheScannerAgainAndMagicPutsARontheCamera() {
        string md5 = ServeBook("b2");
        GlobalVars.IsShowBookList = false;
        GlobalVars.IsOpenMagic = true;
        GlobalVars.BookId = "b2";
        GlobalVars.bookList = new JArray(Edition("b1"), Edition("b2", new { book_zip_hash = md5 }));
        // Each request waits 200 ms, so the install runs on past the first frame.
        TestApp.Server.OnRequest = r => System.Threading.Thread.Sleep(200);   // the install may not end the first frame
        SceneManager.LoadScene(GlobalVars.PACKAGE_SCENE);
        // One frame is enough for the AR behaviour and the magic-stick controller to be in place,
        // before the install ends.
        EngineHost.Step();
        Assert.NotNull(GameObject.Find("ARCamera").GetComponent<VoidARBehaviour>());
        Assert.True(SingletonMonoBehaviour<MagicStrickController>.Instance.Active);
        Assert.False(SingletonMonoBehaviour<MagicStrickController>.Instance.SearchNodeEnable);
        TestApp.RunUntil(() => GlobalVars.CurLoadScene != null);
        Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
        // The installed version is recorded, so b2 version "1" no longer counts as a new package.
        Assert.False(CacheManager.isNewBookPackage("b2", "1"));
    }
}
