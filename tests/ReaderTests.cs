/*
 * Runs the reader end to end. Each test writes a book script and its wav clips into the package
 * folder, turns the page images into markers, and loads the "BookReader" scene. It then acts as
 * the user or the AR camera through marker scans, button clicks, taps and drags, stepping frames
 * until a condition holds. Server replies are queued with TestApp.Reply before the reader starts,
 * and the requests it sends are checked through TestApp.Seen and Field. The constructor resets the
 * controller, the AR device and its resources, and GlobalVars flags, because these statics outlive
 * each test. The feature value in the header decides which panels and buttons the reader shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BookReader;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The reader (issue 8): a book installed as PackageController leaves it, the "BookReader" scene opened, its pages
/// read, the book finished or left.
/// </summary>
public class ReaderTests {
    /// <summary>
    /// Package folder and BookId shared by every test here.
    /// </summary>
    const string Id = "rb";
    /// <summary>
    /// {0} takes the feature and {1} the lowercase "true" or "false" that Open formats in.
    /// </summary>
    const string Head = "#Parallel feature={0} cover=c.png isBilingual={1} readMode=0\n";
    // two pages narrated by 1 s clips: page 1 has a marker, page 2 none
    const string TwoPages =
        "#Section id=1 flag=1000\nPages\n" +
        "\tPage index=1 key=p1 image=p1.png\n\t\tPlayAudio src=p1.wav cnsrc=cn1.wav\n" +
        "\tPage index=2 image=p2.png\n\t\tPlayAudio src=p2.wav cnsrc=cn1.wav\n";

    public ReaderTests() {
        TestApp.Fresh();
        // The reader's end-of-read teardown has to run here because the previous reader never
        // reached its OnDestroy.
        ARReadController.Instance.EndRead();    // the last test's reader went without its OnDestroy (EngineHost.Reset)
        // Gives the engine host the builder it uses when Open calls
        // SceneManager.LoadScene("BookReader").
        EngineHost.SceneBuilder = Scenes.Build;
        VoidARNative.ResetDevice();
        VoidAR.GetInstance().unloadResource();  // nor the AR camera's (its page markers)
        // Fresh user data and cleared language, group and scene flags. Later assertions, such as
        // UserLevel and CurLoadScene, read these values back.
        GlobalVars.UserDatas = new UserData();
        GlobalVars.IsEnglishRead = GlobalVars.IsGroupPackage = false;
        GlobalVars.CurLoadScene = null;
    }


    // installs the book as PackageController does, then opens the reader as its ToReader does
    static void Open(string feature, string body, bool bilingual = false, bool offline = false) {
        string dir = Path.Combine(FileManager.PackagePath, Id);
        Directory.CreateDirectory(dir);
        // Example: Open("audioread", TwoPages) writes the header with feature=audioread and
        // isBilingual=false, followed by TwoPages.
        File.WriteAllText(Path.Combine(dir, "book.txt"), string.Format(Head, feature, bilingual ? "true" : "false") + body);
        // Every clip, including a.wav used by the staged books, is written one second long.
        foreach (string wav in new[] { "p1.wav", "p2.wav", "cn1.wav", "a.wav" }) File.WriteAllBytes(Path.Combine(dir, wav), TestApp.Wav(1));
        // This first BookObject only supplies pageImagesList so that each page image file can be
        // written before markers are made.
        var book = new BookObject(Id);      // the page pictures become markers (<book>/Markers/<image>)
        foreach (string image in book.pageImagesList) File.WriteAllBytes(Path.Combine(dir, image), new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0 });
        // Builds the marker files from the page images. The page-2 marker is later absent from the
        // carousel because page 2 has no key.
        FileManager.ConvertMarkers(book.pageImagesList, dir, null);
        GlobalVars.BookId = Id;
        // Offline leaves currReadBook null, so the reader has to build the book from BookId
        // itself.
        GlobalVars.currReadBook = offline ? null : new BookObject(Id);
        Application.internetReachability = offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        SceneManager.LoadScene("BookReader");
        // One step lets the freshly loaded scene run before any assertion.
        EngineHost.Step();
    }

    static GameObject Panel(int id) => ResManager.GetInstance().GetGameObject(id);
    /// <summary>
    /// A panel counts as shown only if it exists and is active in the hierarchy; Panel returns null
    /// for a panel never created.
    /// </summary>
    static bool Shown(int id) => Panel(id) != null && Panel(id).activeInHierarchy;
    // an object by path from its (active) root, active or not
    static GameObject Find(string path) {
        int cut = path.IndexOf('/');
        return cut < 0 ? GameObject.Find(path) : GameObject.Find(path.Substring(0, cut)).transform.Find(path.Substring(cut + 1)).gameObject;
    }
    static ARPagesController Pages => ARPagesController.Instance;
    static bool Read(int page) => Singleton<PageNumModel>.Instance.CompleteState(page);
    /// <summary>
    /// Null when no request to the url has been seen, since the ?. stops before the field lookup.
    /// </summary>
    static string Field(string url, string name) => TestApp.Seen(url)?.Fields[name];

    [Fact]
    public void OpenShowsBarCarouselLanguageAndCameraByType() {
        Open("qualityread", TwoPages, bilingual: true);
        // Two pages give the short page-number bar; the 80-page book below gets PageNumMoreUI
        // instead.
        Assert.True(Shown((int)ModuleID.PageNumUI));
        Assert.False(Shown((int)ModuleID.PageNumMoreUI));
        Transform carousel = Panel((int)ModuleID.PageSliderUI).transform.Find("PageObj");
        Assert.Equal(1, carousel.childCount);      // page 2 has no marker
        // Bilingual books start in Chinese because the constructor cleared IsEnglishRead.
        Assert.True(Find("CNAndEN/BG/CN").activeSelf);
        Assert.False(Find("CNAndEN/BG/EN").activeSelf);
        Assert.True(Find("CanvasBG/RealCameraStateBtn").activeSelf);
        // Return stays hidden until the page content is tapped, as the quit test shows.
        Assert.False(Find("Canvas/Return").activeSelf);

        // offline, a cached audio book is built from BookId; 80 pages: the long bar; audio: no camera buttons
        TestApp.Fresh();
        // The second book in the same test repeats the constructor's reset before opening again.
        ARReadController.Instance.EndRead();
        var many = new StringBuilder("#Section id=1 flag=1000\nPages\n");
        for (int i = 1; i <= 80; i++) many.Append("\tPage index=" + i + " key=k" + i + " image=i" + i + ".png\n");
        Open("videoread", many.ToString(), offline: true);
        Assert.Equal(80, GlobalVars.currReadBook.GetBookPageCount());
        Assert.True(Shown((int)ModuleID.PageNumMoreUI));
        Assert.Null(Panel((int)ModuleID.PageSliderUI));
        Assert.False(Find("CanvasBG/RealCameraStateBtn").activeSelf);
        Assert.False(Find("CNAndEN/BG/CN").activeSelf);
    }

    [Fact]
    public void ScriptLinesTakeDoubledSpacesAndAValueWithASpace() {
        // The leading tabs are dropped. "Hi there" stays one value despite its single space, the
        // doubled space ends it, and the trailing space is ignored, giving text="Hi there" and
        // x="5".
        NodeDesc node = ReaderParse3.Parse("\t\tUIText text=Hi there  x=5 ")[0];
        Assert.Equal(("UIText", "Hi there", "5"), (node.typeName, node.attributes["text"], node.attributes["x"]));
    }

    [Fact]
    public void ScannedPageRunsAndIsReadOnce() {
        Open("qualityread", TwoPages);
        int completes = 0;
        // Counts PAGE_COMPLETE events so that a repeated read can be shown not to raise a second
        // one.
        ARReadController.Instance.OnReadEvent += (e, d) => { if (e == ReadEvent.PAGE_COMPLETE) completes++; };
        Assert.Contains("tracked", VoidARNative.Scan("p1"));    // the Player's `scan p1`: the camera sees page 1's marker
        TestApp.RunUntil(() => Pages.currPageIndex == 1);
        Assert.Equal(1, Pages.CurrSection.id);
        TestApp.RunUntil(() => Read(1));
        // Extra frames give any late duplicate event time to arrive before the count is checked.
        EngineHost.RunFrames(5);
        Assert.Equal(1, completes);
        // Page 1's read mark in the page-number bar is switched on.
        Assert.True(Panel((int)ModuleID.PageNumUI).transform.Find("ScrollView/Viewport/Content/Group1/PageNumObj/Page1/state").gameObject.activeSelf);
        VoidARNative.LookAway();
        // One step lets the lost tracking take effect before the marker is seen again.
        EngineHost.Step();
        VoidARNative.Scan("p1");    // seen again: read again, no second PAGE_COMPLETE
        TestApp.RunUntil(() => Pages.GetAudioSource().isPlaying);
        EngineHost.RunFrames(50);
        Assert.Equal(1, completes);
        Pages.OnFind("nokey");  // an unknown marker changes nothing
        Assert.Equal(1, Pages.currPageIndex);
    }

    [Fact]
    public void PagesNotFreeAreReadInTurn() {
        // isFree=false makes pages go in order: a page can be read only in its turn.
        Open("qualityread", TwoPages.Replace("Pages\n", "Pages isFree=false\n"));
        TestApp.RunUntil(() => Pages.currPageIndex == 1);    // the first page's turn
        // Page 2 requested while page 1's turn is open leaves the index at 1.
        Pages.ReadPage(2, true);                            // not its turn
        Assert.Equal(1, Pages.currPageIndex);
        Pages.OnFind("p1");
        TestApp.RunUntil(() => Read(1) && Pages.currPageIndex == 2);
        // Once page 1 is read and the turn has moved on, page 2 can be read.
        Pages.ReadPage(2, true);
        TestApp.RunUntil(() => Read(2));
    }

    [Fact]
    public void CarouselLanguageAndCameraButtons() {
        Open("qualityread", TwoPages, bilingual: true);
        GameObject thumb = Panel((int)ModuleID.PageSliderUI).transform.Find("PageObj").GetChild(0).gameObject;
        thumb.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(2, Pages.currPageIndex);
        TestApp.RunUntil(() => Pages.GetAudioSource().isPlaying);
        EngineHost.RunFrames(10);
        // The clip's position after some frames. A second click on the current page must not
        // restart it, so time cannot go back.
        float played = Pages.GetAudioSource().time;
        thumb.GetComponent<Button>().onClick.Invoke();      // the page read now: nothing
        Assert.True(Pages.GetAudioSource().time >= played);

        // CN/EN: the page is read again in the other language (bilingual: Chinese plays cnsrc)
        Pages.OnFind("p1");
        TestApp.RunUntil(() => Pages.GetAudioSource().clip != null && Pages.GetAudioSource().clip.name.Contains("cn1"));
        // The language button flips IsEnglishRead and shows EN. The page is then read again with
        // src p1.wav in place of cnsrc cn1.wav.
        Find("CNAndEN/BG").GetComponent<Button>().onClick.Invoke();
        Assert.True(GlobalVars.IsEnglishRead);
        Assert.True(Find("CNAndEN/BG/EN").activeSelf);
        TestApp.RunUntil(() => Pages.GetAudioSource().clip.name.Contains("p1"));

        // The camera state button shows the second camera plane and RealCameraBtn, and
        // RealCameraBtn hides the plane again.
        Find("CanvasBG/RealCameraStateBtn").GetComponent<Button>().onClick.Invoke();
        Assert.True(Find("CanvasBG/CameraPlane (1)").activeSelf);
        Assert.True(Find("CanvasBG/RealCameraBtn").activeSelf);
        Find("CanvasBG/RealCameraBtn").GetComponent<Button>().onClick.Invoke();
        Assert.False(Find("CanvasBG/CameraPlane (1)").activeSelf);
    }

    /// <summary>
    /// Queues successful replies, each with errorcode 0, for the four requests a finished book
    /// sends, so the finishing flow can go through to ReadCompleteUI.
    /// </summary>
    static void ReplyFinish() {
        TestApp.Reply(GlobalVars.READPROCESS_URL, "{\"errorcode\":0,\"info\":{\"is_upgrade\":0,\"progress_info\":{\"upgrade_star_total_num\":10,\"upgrade_star_read_num\":3}}}");
        TestApp.Reply(GlobalVars.BATTLE_URL, "{\"errorcode\":0,\"info\":{\"scene_img_url\":\"\",\"scene_monster\":\"\",\"scene_monster_name\":\"\"}}");
        TestApp.Reply(GlobalVars.SAVERECORDSURL, "{\"errorcode\":0,\"info\":{}}");
        TestApp.Reply(GlobalVars.GETNEWREADINGURL, "{\"errorcode\":0,\"info\":{\"is_new_record\":\"0\",\"general_record\":{\"zip_word_num\":\"1\",\"zip_sentence_num\":\"1\",\"current_reading_times\":\"1\"}}}");
    }

    // the book's end: its reading report (53), whose Confirm completes the book
    static void ConfirmReport() {
        TestApp.RunUntil(() => Shown(53));
        // Progress is not reported while the report is showing; the request goes out only after
        // Confirm.
        Assert.Null(TestApp.Seen(GlobalVars.READPROCESS_URL));
        Panel(53).transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// Counts how many of the first three Star children have their "state" object active: 3 after
    /// the full finish below, 2 in the dubbing book.
    /// </summary>
    static int Stars(int panel) => Enumerable.Range(0, 3).Count(i => Panel(panel).transform.Find("Star").GetChild(i).Find("state").gameObject.activeSelf);

    [Fact]
    public void FinishReportsProgressThenThreeStarsThenScanner() {
        ReplyFinish();
        Open("interactread", TwoPages);
        Pages.OnFind("p1");
        TestApp.RunUntil(() => Read(1));
        // Page 1 is read by scanning, and page 2 is opened directly, which ends the book.
        Pages.ReadPage(2, true);
        ConfirmReport();
        TestApp.RunUntil(() => Shown((int)ModuleID.ReadCompleteUI));
        // Both pages read gives progress "100%", and the record is saved with score "0".
        Assert.Equal("100%", Field(GlobalVars.READPROCESS_URL, "progress"));
        Assert.NotNull(TestApp.Seen(GlobalVars.BATTLE_URL));
        Assert.Equal("0", Field(GlobalVars.SAVERECORDSURL, "score"));
        Assert.Equal(3, Stars((int)ModuleID.ReadCompleteUI));
        Panel((int)ModuleID.ReadCompleteUI).transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
        // Confirming on ReadCompleteUI leads to the scanner scene.
        Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void GroupPackageGoesBackToItsBookList(bool found) {
        ReplyFinish();
        // Only the found case queues a GETBOOK reply listing g1; otherwise that request gets no
        // reply from this list.
        if (found) TestApp.Reply(GlobalVars.GETBOOK_URL, "{\"errorcode\":0,\"info\":[{\"book_id\":\"g1\"}]}");
        // Set before Open so the reader treats the book as part of group g1.
        GlobalVars.IsGroupPackage = true;
        GlobalVars.GroupBookId = "g1";
        Open("interactread", TwoPages);
        Pages.OnFind("p1");
        TestApp.RunUntil(() => Read(1));
        Pages.ReadPage(2, true);
        ConfirmReport();
        TestApp.RunUntil(() => Shown((int)ModuleID.ReadCompleteUI));
        Panel((int)ModuleID.ReadCompleteUI).transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.GETBOOK_URL) != null);
        // The book list request names the group's book id.
        Assert.Equal("g1", Field(GlobalVars.GETBOOK_URL, "book_id"));
        // When g1 is found the reader goes to the package scene; otherwise panel 999 is shown.
        if (found) TestApp.RunUntil(() => GlobalVars.CurLoadScene == GlobalVars.PACKAGE_SCENE);
        else TestApp.RunUntil(() => Shown(999));
    }

    [Fact]
    public void AudioBookPlaysOnItsBarAndEndsWhenAllPlayed() {
        ReplyFinish();
        Open("audioread", TwoPages);
        int books = 0;
        // Counts BOOK_COMPLETE, which the audio book raises at the end of its play bar.
        ARReadController.Instance.OnReadEvent += (e, d) => { if (e == ReadEvent.BOOK_COMPLETE) books++; };
        Pages.OnFind("p1");
        TestApp.RunUntil(() => Shown((int)ModuleID.PlayProcessUI));
        Transform bar = Panel((int)ModuleID.PlayProcessUI).transform;
        // A one-second clip shows a total time of "0'1''".
        TestApp.RunUntil(() => bar.Find("Slider/TotalTime").GetComponent<Text>().text == "0'1''");
        // Pause stops the audio and brings up Play, which resumes it.
        bar.Find("Pause").GetComponent<Button>().onClick.Invoke();
        Assert.False(Pages.GetAudioSource().isPlaying);
        Assert.True(bar.Find("Play").gameObject.activeSelf);
        bar.Find("Play").GetComponent<Button>().onClick.Invoke();
        TestApp.RunUntil(() => Read(1));
        Pages.ReadPage(2, true);
        TestApp.RunUntil(() => books == 1);     // at the bar's end, not at the last page's PAGE_COMPLETE
        ConfirmReport();
        TestApp.RunUntil(() => Shown((int)ModuleID.ReadCompleteUI));
        // Each of the four finishing requests is sent exactly once.
        foreach (string sent in new[] { "saveRecords", "getNewReading", "readProcess", "battle" })
            Assert.Single(TestApp.Server.Requests, r => r.Path.EndsWith(sent));
    }

    [Fact]
    public void DraggingTheAudioBarSeeksThereAndPlaysOn() {
        Open("audioread", TwoPages);
        Pages.OnFind("p1");
        TestApp.RunUntil(() => Shown((int)ModuleID.PlayProcessUI));
        Transform bar = Panel((int)ModuleID.PlayProcessUI).transform;
        TestApp.RunUntil(() => bar.Find("Slider/TotalTime").GetComponent<Text>().text == "0'1''");
        EngineHost.Drag(bar.Find("Slider").gameObject, new Vector2(30, 0));     // pressed at its middle, let go at 0.8 of the 1 s page
        // Compared to two decimal places.
        Assert.Equal(0.8f, Pages.GetAudioSource().time, 2);
        Assert.True(Pages.GetAudioSource().isPlaying);
    }

    /// <summary>
    /// BookMenu's two child nodes become the two stages on StageProcessUI. Each section's
    /// AudioPlayer carries its own flag and timeOut=0.
    /// </summary>
    const string Staged =
        "BookMenu\n\tNode tag=1-1\n\tNode tag=2-2\n" +
        "#Section id=1 flag=1000\nPages\n\tPage index=1 image=p1.png\n\t\tAudioPlayer src=a.wav flag=1001 timeOut=0\n" +
        "#Section id=2 flag=2000\nPages\n\tPage index=2 image=p2.png\n\t\tAudioPlayer src=a.wav flag=2001 timeOut=0\n";

    /// <summary>
    /// Reads stage i's progress text in the form "done/total".
    /// </summary>
    static string StageText(int i) => Panel((int)ModuleID.StageProcessUI).transform.Find("StageObj").GetChild(i).Find("Text/process").GetComponent<Text>().text;

    [Fact]
    public void BookMenuFillsStagesAndPassedBookSavesScoreAndStages() {
        ReplyFinish();
        Open("qualityread", Staged);
        TestApp.RunUntil(() => Shown((int)ModuleID.StageProcessUI));
        // Both stages start at 0 of 1 with read step 0.
        Assert.Equal(("0/1", "0/1"), (StageText(0), StageText(1)));
        Assert.Equal(0, ARReadController.Instance.GetReadStep());
        // a tapped stage goes to its first section
        Panel((int)ModuleID.StageProcessUI).transform.Find("StageObj/Stage1/lockIcon").GetComponent<Button>().onClick.Invoke();
        TestApp.RunUntil(() => Pages.currPageIndex == 1);
        TestApp.RunUntil(() => StageText(0) == "1/1");                  // STEP_COMPLETE fills it
        // With stage 1 full, the reader moves on to the next stage's section, page 2.
        TestApp.RunUntil(() => Pages.currPageIndex == 2, 20);          // full: the next stage's section
        Assert.Equal(1, ARReadController.Instance.GetReadStep());
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.SAVESTAGEBOOK_URL2) != null);
        // The save reports total_stage "2" once both stages are full.
        Assert.Equal("2", Field(GlobalVars.SAVESTAGEBOOK_URL2, "total_stage"));     // both stages full
        Assert.True(ARReadController.Instance.StagesPass());
        TestApp.RunUntil(() => ARReadController.Instance.GetReadStep() == 2);     // its last section read: STAGE_CHANGE
        // No progress report has been sent by this point.
        Assert.Null(TestApp.Seen(GlobalVars.READPROCESS_URL));
    }

    [Fact]
    public void AStageReadToItsEndIsFullWithoutSteps() {
        ReplyFinish();
        Open("qualityread", Staged.Replace("AudioPlayer src=a.wav flag=2001 timeOut=0", "PlayAudio src=a.wav"));     // stage 2: no step to count
        TestApp.RunUntil(() => Shown((int)ModuleID.StageProcessUI));
        Panel((int)ModuleID.StageProcessUI).transform.Find("StageObj/Stage1/lockIcon").GetComponent<Button>().onClick.Invoke();
        TestApp.RunUntil(() => ARReadController.Instance.GetReadStep() == 2, 20);   // its section read: STAGE_CHANGE fills it
        // Both stages pass even though stage 2 had no step to count.
        Assert.True(ARReadController.Instance.StagesPass());
    }

    [Fact]
    public void BookMenuStartedAgainCountsAStepOnce() {
        Open("newqualityread3", Staged);
        TestApp.RunUntil(() => Shown((int)ModuleID.StageProcessUI));
        // Starting the menu again and then sending section 1's step flag 1001 must raise stage 1
        // to 1/1 and no further.
        ARReadController.Instance.bookMenu.Reset();
        EngineHost.Step();
        ARReadController.Instance.DispatchEvent(ReadEvent.STEP_COMPLETE, 1001);
        TestApp.RunUntil(() => StageText(0) != "0/1");
        EngineHost.RunFrames(60);                                       // the progress effect played out
        // Still 1/1 after the effect has finished, so the step counted once.
        Assert.Equal("1/1", StageText(0));
    }

    [Fact]
    public void QuitAsksThenReportsProgress() {
        // The child_level of 2 in the progress reply is what sets UserLevel, as asserted below.
        TestApp.Reply(GlobalVars.SAVERECORDSURL, "{\"errorcode\":0,\"info\":{}}");
        TestApp.Reply(GlobalVars.READPROCESS_URL, "{\"errorcode\":0,\"info\":{\"is_upgrade\":0,\"child_level\":2,\"progress_info\":{}}}");
        Open("interactread", TwoPages);
        // Tapping the page content brings up Return.
        EngineHost.Tap(Find("Canvas/PageContent"));
        EngineHost.RunFrames(2);
        GameObject back = Find("Canvas/Return");
        Assert.True(back.activeSelf);
        EngineHost.RunFrames(100);
        Assert.False(back.activeSelf);              // gone after 3 s
        // Tapped again so that Return is visible before it is pressed.
        EngineHost.Tap(Find("Canvas/PageContent"));
        EngineHost.RunFrames(2);
        back.GetComponent<Button>().onClick.Invoke();
        // Panel 32 is the quit prompt, and its Desc text is checked word for word.
        Transform prompt = Panel(32).transform;
        Assert.Equal("是否退出当前阅读", prompt.Find("Desc").GetComponent<Text>().text);
        prompt.Find("RightBtn").GetComponent<Button>().onClick.Invoke();       // 否
        // Declining sends nothing.
        Assert.Null(TestApp.Seen(GlobalVars.SAVERECORDSURL));
        back.GetComponent<Button>().onClick.Invoke();
        Panel(32).transform.Find("LeftBtn").GetComponent<Button>().onClick.Invoke();   // 是
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.SAVERECORDSURL) != null && TestApp.Seen(GlobalVars.READPROCESS_URL) != null);
        // Accepting saves the record with is_quit "1" and reports "0%", since no page was read.
        Assert.Equal("1", Field(GlobalVars.SAVERECORDSURL, "is_quit"));
        Assert.Equal("0%", Field(GlobalVars.READPROCESS_URL, "progress"));
        TestApp.RunUntil(() => Shown((int)ModuleID.ReadNoCompleteUI));     // under half read: no stars
        Assert.Equal(2, GlobalVars.UserDatas.UserLevel);
        Panel((int)ModuleID.ReadNoCompleteUI).transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
    }

    [Fact]
    public void UnitBookShowsChapterAndSavesItsLastPage() {
        TestApp.Reply(GlobalVars.SAVEUNITRECORDS_URL, "{\"errorcode\":0,\"info\":{}}");
        TestApp.Reply(GlobalVars.GETUNITRECORDS_URL, "{\"errorcode\":0,\"info\":{\"is_new_record\":0,\"general_record\":{}}}");
        // Gives page 1 a chapter in the form "Unit&nbsp;1|Lesson&nbsp;1|true".
        Open("unitread", TwoPages.Replace("image=p1.png", "image=p1.png chapter=Unit&nbsp;1|Lesson&nbsp;1|true"));
        Pages.OnFind("p1");
        Transform unit = Panel((int)ModuleID.UnitUI).transform;
        // ChapterText shows "Unit 1", while LessonText keeps "Lesson&nbsp;1" as written.
        Assert.Equal(("Unit 1", "Lesson&nbsp;1"), (unit.Find("ChapterText").GetComponent<Text>().text, unit.Find("LessonText").GetComponent<Text>().text));
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.GETUNITRECORDS_URL) != null);
        // Once the unit records are fetched, the save request is expected to carry unit "Unit 1".
        Assert.Equal("Unit 1", Field(GlobalVars.SAVEUNITRECORDS_URL, "unit"));
    }

    [Fact]
    public void GroupReadsItsPageOnceAllInputsReport() {
        // Page 1's Group mode=0 waits for nodes a and b; page 2's Group has no children.
        Open("qualityread", "#Section id=1 flag=1000\nPages\n\tPage index=1 key=p1 image=p1.png\n\t\tGroup mode=0\n\t\t\tNode tag=a\n\t\t\tNode tag=b\n" +
            "\tPage index=2 key=p2 image=p2.png\n\t\tGroup mode=0\n");
        Pages.OnFind("p1");
        EngineHost.Step();
        // After the scan, the page tree's root is page 1's Group.
        var group = (Group)Pages.pageTree.rootNode;
        group.OnComplete("a");
        // Page 1 is marked read as soon as both tags report, with no further frame stepped between
        // the calls and the checks.
        Assert.False(Read(1));
        group.OnComplete("b");
        Assert.True(Read(1));
        // A second completion of the same page returns false.
        Assert.False(Pages.OnPageReadComplete(false));     // once per page
    }

    [Fact]
    public void DubbingBookAllReadShowsItsPredictedStars() {
        // The predicted star count of 2 in this reply is what the stars on ReadCompleteUI show.
        TestApp.Reply(GlobalVars.PREDICTBOOKSTAR_URL, "{\"errorcode\":0,\"info\":2}");
        Open("dubbing", TwoPages);
        Pages.OnFind("p1");
        // The pages are completed directly, without waiting for their audio.
        Pages.OnPageReadComplete(false);
        Pages.ReadPage(2, true);
        Pages.OnPageReadComplete(false);
        TestApp.RunUntil(() => Shown((int)ModuleID.ReadCompleteUI));
        Assert.Equal(2, Stars((int)ModuleID.ReadCompleteUI));
        // RunUntil returns false when its condition does not hold within the limit of 1, so
        // predictBookStar is not requested a second time.
        Assert.False(EngineHost.RunUntil(() => TestApp.Server.Requests.Count(r => r.Path.EndsWith("predictBookStar")) > 1, 1));   // the book ends once
    }
}
