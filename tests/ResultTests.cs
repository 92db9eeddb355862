/*
 * Exercises the reading-result flow end to end against a scripted server. Each test queues JSON
 * replies with TestApp.Reply, installs a small book through Open and drives the reader by scene
 * steps, taps and direct model calls. It then checks panel texts, the singleton models and the
 * form fields the app posted. The constructor resets global and singleton state before every test,
 * and Dispose restores the models other tests depend on, so the order of tests does not matter.
 * SchoolReportModel is shared by all tests and carries the score, the click counts and the current
 * stage between the reader and the result panels.
 */
using System.IO;
using System.Linq;
using BookReader;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Reading results (issue 12): the score kept while a book is read, the reports, the unit score, the level-up, the
/// stars, and the chain after a finished book (level-up, award, battle info).
/// </summary>
public class ResultTests : System.IDisposable {
    /// <summary>
    /// Folder name under PackagePath and the book_id the app posts, which is why the asserts expect
    /// "rr" in request fields.
    /// </summary>
    const string Id = "rr";
    // a quality book's two stages (its BookMenu), a page each
    const string Staged =
        "BookMenu\n\tNode tag=1-1\n\tNode tag=2-2\n" +
        "#Section id=1 flag=1000\nPages\n\tPage index=1 image=p1.png\n\t\tAudioPlayer src=a.wav flag=1001 timeOut=0\n" +
        "#Section id=2 flag=2000\nPages\n\tPage index=2 image=p2.png\n\t\tAudioPlayer src=a.wav flag=2001 timeOut=0\n";
    // two pages; a unit book's pages each end a chapter
    const string TwoPages = "#Section id=1 flag=1000\nPages\n\tPage index=1 key=p1 image=p1.png{0}\n\t\tPlayAudio src=a.wav\n" +
        "\tPage index=2 key=p2 image=p2.png{1}\n\t\tPlayAudio src=a.wav\n";
    /// <summary>
    /// The {0} and {1} slots of TwoPages take a chapter attribute for Units and nothing for Plain,
    /// so the same two pages serve both a unit book and an ordinary one.
    /// </summary>
    static readonly string Units = string.Format(TwoPages, " chapter=U1|L1|true", " chapter=U2|L1|true");
    static readonly string Plain = string.Format(TwoPages, "", "");

    public ResultTests() {
        TestApp.Fresh();
        // Ends any read a previous test left open, so its events cannot reach this test's reader.
        ARReadController.Instance.EndRead();
        EngineHost.SceneBuilder = Scenes.Build;
        VoidARNative.ResetDevice();
        VoidAR.GetInstance().unloadResource();
        GlobalVars.UserDatas = new UserData();
        // Each test book is neither an English read nor a group package unless a test changes it.
        GlobalVars.IsEnglishRead = GlobalVars.IsGroupPackage = false;
        GlobalVars.CurLoadScene = null;
        Singleton<BuyBookZIPModel>.Instance.bookType = BookType.NormalBook;
        // The stage decides whether answers cost points, so every test starts at stage 0.
        Singleton<SchoolReportModel>.Instance.CurStageIndex = 0;
    }

    // what these tests change in the app's models goes back as the other tests find it
    public void Dispose() {
        // The page-finish test changes IsEnterMap and IsFristEntryMap, so these go back to the
        // values the other tests start from.
        Singleton<BuyBookZIPModel>.Instance.bookType = BookType.NormalBook;
        Singleton<SchoolReportModel>.Instance.CurStageIndex = 0;
        Singleton<MapModel>.Instance.IsEnterMap = true;
        GlobalVars.IsFristEntryMap = false;
    }

    // installs the book as PackageController leaves it and opens the reader
    static void Open(string feature, string body) {
        string dir = Path.Combine(FileManager.PackagePath, Id);
        Directory.CreateDirectory(dir);
        // The feature in this header line chooses the reader's behaviour (quality, unit,
        // interact), and the book body follows it.
        File.WriteAllText(Path.Combine(dir, "book.txt"), "#Parallel feature=" + feature + " cover=c.png isBilingual=false readMode=0\n" + body);
        File.WriteAllBytes(Path.Combine(dir, "a.wav"), new byte[0]);
        // This first BookObject is parsed only to learn the page image names, so the image files
        // exist before ConvertMarkers reads them.
        var book = new BookObject(Id);
        foreach (string image in book.pageImagesList) File.WriteAllBytes(Path.Combine(dir, image), new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0 });
        FileManager.ConvertMarkers(book.pageImagesList, dir, null);
        GlobalVars.BookId = Id;
        // A fresh BookObject becomes the current book once all its files are in place.
        GlobalVars.currReadBook = new BookObject(Id);
        // The reader starts with the network marked reachable.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        SceneManager.LoadScene("BookReader");
        // One engine step runs the scene load, so the reader exists when Open returns.
        EngineHost.Step();
    }

    static SchoolReportModel Model => Singleton<SchoolReportModel>.Instance;
    static GameObject Panel(int id) => ResManager.GetInstance().GetGameObject(id);
    /// <summary>
    /// A panel that has not been created yet counts as hidden instead of throwing.
    /// </summary>
    static bool Shown(int id) => Panel(id) != null && Panel(id).activeInHierarchy;
    static string Text(int id, string path) => Panel(id).transform.Find(path).GetComponent<Text>().text;
    static void Click(int id, string path) => Panel(id).transform.Find(path).GetComponent<Button>().onClick.Invoke();
    /// <summary>
    /// Null when the URL was never requested, which lets tests assert that a call did not happen.
    /// </summary>
    static string Field(string url, string name) => TestApp.Seen(url)?.Fields[name];
    /// <summary>
    /// Raises the book-complete event as the reader would after its last page.
    /// </summary>
    static void Finished() => ARReadController.Instance.DispatchEvent(ReadEvent.BOOK_COMPLETE, 0);
    /// <summary>
    /// is_new_record is sent as a string here; the general_record numbers 12, 5 and 3 are the ones
    /// the report's Desc4 to Desc6 lines are expected to show.
    /// </summary>
    static string Record(string isNew, string rec) =>
        "{\"errorcode\":0,\"info\":{\"is_new_record\":\"" + isNew + "\",\"general_record\":{\"zip_word_num\":\"12\",\"zip_sentence_num\":\"5\",\"current_reading_times\":\"3\"},\"new_record\":" + rec + "}}";
    /// <summary>
    /// No level-up, and 4 of 10 stars read.
    /// </summary>
    const string Progress = "{\"errorcode\":0,\"info\":{\"is_upgrade\":0,\"progress_info\":{\"upgrade_star_total_num\":10,\"upgrade_star_read_num\":4}}}";

    [Fact]
    public void QualityBookPassedShowsReportThenReportsProgress() {
        TestApp.Reply(GlobalVars.SAVERECORDSURL, "{\"errorcode\":0,\"info\":{}}");
        TestApp.Reply(GlobalVars.GETNEWREADINGURL, Record("0", "{}"));
        // A maintaincode of "1" in the saveScore reply is what the test expects to bring up
        // NoticeUI later.
        TestApp.Reply(GlobalVars.SAVESCOREURL, "{\"errorcode\":0,\"maintaincode\":\"1\",\"maintain_notice\":\"维护\",\"maintain_publisher\":\"小鹿\",\"maintain_publish_time\":\"10:00\"}");
        TestApp.Reply(GlobalVars.READPROCESS_URL, Progress);
        TestApp.Reply(GlobalVars.BATTLE_URL, "{\"errorcode\":0,\"info\":{\"scene_img_url\":\"\",\"scene_monster\":\"\",\"scene_monster_name\":\"\"}}");
        Open("qualityread", Staged);
        TestApp.RunUntil(() => Shown((int)ModuleID.StageProcessUI));
        // Tapping stage 1's lock icon starts that stage.
        Panel((int)ModuleID.StageProcessUI).transform.Find("StageObj/Stage1/lockIcon").GetComponent<Button>().onClick.Invoke();
        // A score of 30 is below the floor; 1 right of 3 tries gives 33.33%.
        Model.CurScore = 30;     // answers cost points meanwhile
        Model.RightClickNum = 1;
        Model.TotalClickNum = 3;
        TestApp.RunUntil(() => Shown((int)ModuleID.SchoolReportUI), 30);
        // The report shows 40 while SAVERECORDS below receives the raw 30, so the floor applies to
        // what is shown and to saveScore but not to the saved record.
        Assert.Equal("40", Text(53, "Score"));
        Assert.Matches("^练习正确率： 33.33%\n练习总耗时： 0分\\d+秒$", Text(53, "Desc"));
        Assert.Equal(("共学12个单词", "共学5个句子", "第3次完成该绘本"), (Text(53, "Desc4"), Text(53, "Desc5"), Text(53, "Desc6")));
        Assert.Equal(("30", "33.33"), (Field(GlobalVars.SAVERECORDSURL, "score"), Field(GlobalVars.SAVERECORDSURL, "correct_rate")));
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.SAVESCOREURL) != null && Shown((int)ModuleID.NoticeUI));
        Assert.Equal(("rr", "40"), (Field(GlobalVars.SAVESCOREURL, "book_id"), Field(GlobalVars.SAVESCOREURL, "child_score")));
        // The score is saved exactly once even though the flow runs several steps.
        Assert.Single(TestApp.Server.Requests, r => r.Path.EndsWith("saveScore"));
        Click(53, "Confirm");
        Assert.False(Shown(53));
        // Only after Confirm hides the report is the progress sent: the whole book counts as 100%.
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.READPROCESS_URL) != null);
        Assert.Equal("100%", Field(GlobalVars.READPROCESS_URL, "progress"));
    }

    [Fact]
    public void AnswersCostPointsAtStageTwoOfQualityBooksAndInUnitBooks() {
        // a NEWQUALITYREAD3 book's Select counts at any stage: a wrong option, then the right one
        Open(GlobalVars.NEWQUALITYREAD3, "#Section id=1 flag=1000\nPages\n\tPage index=1 key=p1 image=p1.png\n\t\tSelect answer=1 flag=1001\n" +
            "\t\t\tOptionButton src=p1.png tag=1 delay=0 x=100 y=100\n\t\t\tOptionButton src=p2.png tag=2 delay=0 x=300 y=100\n");
        // Simulates the scanner recognising page p1.
        ARPagesController.Instance.OnFind("p1");
        GameObject Option(string tag) => ((ViewNode)ARReadController.Instance.bookTree.GetNodeByTag(tag)).displayObject;
        TestApp.RunUntil(() => Option("2") != null && Option("2").activeInHierarchy);
        EngineHost.Tap(Option("2"));
        // After the wrong tap, option 1 becomes clickable again only after a delay, so the test
        // waits for it.
        TestApp.RunUntil(() => Option("1").GetComponent<Button>().interactable);
        EngineHost.Tap(Option("1"));
        // One wrong Select costs 5: 100 - 5 = 95; 1 right of 2 tries gives 50%.
        Assert.Equal((95f, "50.00%"), (Model.CurScore, Model.GetCorrectRate()));

        // A quality book reopened to call ScoreDeal directly without the page nodes.
        Open("qualityread", Plain);
        Model.CurScore = 100;
        Model.RightClickNum = Model.TotalClickNum = 0;
        // as PerformanceController passes on the nodes' score events: name, seconds, passed, data
        void Deal(string name, bool pass, string data) => Model.ScoreDeal(name, 1f, pass, data);
        Deal("Select", false, "2");                     // stage 1: nothing counts
        Assert.Equal((100f, 0f), (Model.CurScore, Model.TotalClickNum));
        // From here on it is stage 2, where quality-book answers cost points.
        Model.CurStageIndex = 2;
        Deal("Select", false, "2");
        Deal("Question", false, "1");
        Deal("Voice", false, "1,50");                   // under 60: 5
        Deal("Voice", true, "1,82");                    // else (100-82)/5 = 3
        Deal("Select", true, "2");
        Deal("FlipCardGame", false, "3");               // games count in NEWQUALITYREAD3 and UNITREAD books only
        // 100 - 5 (Select) - 5 (Question) - 5 (Voice 50) - 3 (Voice 82) = 82; the passed Select
        // and the game in a qualityread book cost nothing.
        Assert.Equal(82f, Model.CurScore);
        // Five counted tries (two Selects, the Question, two Voices) with 2 passed give 40%; the
        // server form is the same number without the percent sign.
        Assert.Equal(("40.00%", "40.00"), (Model.GetCorrectRate(), Model.GetCorrectRateToServer()));
        for (int i = 0; i < 10; i++) Deal("Select", false, "2");
        Assert.Equal(40f, Model.CurScore);              // the floor of Select, Question and Voice

        // Switching the feature on the loaded book changes the rules without reopening it.
        GlobalVars.currReadBook.feature = GlobalVars.NEWQUALITYREAD3;
        Model.CurStageIndex = 0;
        Model.CurScore = 41;
        Deal("LinkCardGame", false, "3");               // a wrong game try: 2, no floor
        Assert.Equal(39f, Model.CurScore);
        Deal("SpellWord", true, "3");
        Deal("Question", false, "1");
        // SpellWord passed costs nothing; the Question miss from 39 lands on 40, not 34, so the
        // floor lifts a score a game pushed below it.
        Assert.Equal(40f, Model.CurScore);

        GlobalVars.currReadBook.feature = GlobalVars.UNITREAD;
        Model.CurStageIndex = 2;                        // left so by a quality book read before
        Model.CurScore = 100;
        // In a unit book a wrong Select costs 5 whatever the stage, and the stage 2 left over does
        // not add a second deduction.
        Deal("Select", false, "2");
        Assert.Equal(95f, Model.CurScore);              // counted once
    }

    [Fact]
    public void NewRecordCountsUpShowsItsLinesThenGoesOn() {
        TestApp.Reply(GlobalVars.SAVERECORDSURL, "{\"errorcode\":0,\"info\":{}}");
        TestApp.Reply(GlobalVars.GETNEWREADINGURL, Record("1", "{\"last_score\":80,\"current_score\":90,\"zip_word_num\":\"12\",\"zip_sentence_num\":\"5\",\"current_reading_times\":\"3\"}"));
        TestApp.Reply(GlobalVars.READPROCESS_URL, Progress);
        Open(GlobalVars.NEWQUALITYREAD3, Plain);
        Finished();
        TestApp.RunUntil(() => Shown(59));
        Transform view = Panel(59).transform;
        Assert.Equal("80", Text(59, "LastScore"));
        TestApp.RunUntil(() => Text(59, "Score") == "85");      // counting up
        Assert.False(view.Find("DescObj/Desc4").gameObject.activeSelf);
        TestApp.RunUntil(() => view.Find("DescObj/Desc4").gameObject.activeSelf);
        Assert.False(view.Find("DescObj/Desc6").gameObject.activeSelf || view.Find("Confirm").gameObject.activeSelf);
        TestApp.RunUntil(() => view.Find("Confirm").gameObject.activeSelf);
        Assert.Equal("90", Text(59, "Score"));
        Assert.Equal(Vector3.one, view.Find("TitleBG").localScale);   // the title effect's end
        Assert.Equal("Game_win", SingletonMonoBehaviour<AudioManager>.Instance.GetPlayName());
        Assert.Equal(("共学12个单词", "共学5个句子", "第3次完成该绘本"), (Text(59, "DescObj/Desc4"), Text(59, "DescObj/Desc5"), Text(59, "DescObj/Desc6")));
        Model.CurScore = 70;
        EngineHost.RunFrames(30);
        Click(59, "Confirm");
        Assert.Equal(100f, Model.CurScore);
        Assert.True(SingletonMonoBehaviour<PerformanceController>.Instance.endReadTIme() < 0.2f);
        Assert.False(Shown(59));
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.READPROCESS_URL) != null);
        Assert.Equal("100%", Field(GlobalVars.READPROCESS_URL, "progress"));
    }

    /// <summary>
    /// Here is_new_record is a number, not a string as in Record; general_record uses unit_ counts
    /// 8, 4 and 2.
    /// </summary>
    static string UnitRecord(int isNew) => "{\"errorcode\":0,\"info\":{\"is_new_record\":" + isNew +
        ",\"general_record\":{\"unit_word_num\":\"8\",\"unit_sentence_num\":\"4\",\"current_reading_times\":\"2\"}," +
        "\"new_record\":{\"last_score\":70,\"current_score\":75,\"unit_word_num\":\"8\",\"unit_sentence_num\":\"4\",\"current_reading_times\":\"2\"}}}";

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void UnitScoreAfterEachChapterAndTheLastGoesToTheScanner(bool newRecord) {
        TestApp.Reply(GlobalVars.SAVEUNITRECORDS_URL, "{\"errorcode\":0,\"info\":{}}");
        TestApp.Reply(GlobalVars.GETUNITRECORDS_URL, UnitRecord(0));
        Open(GlobalVars.UNITREAD, Units);
        // One wrong and one right Select before the page give 95 points and 50.00%.
        Model.ScoreDeal("Select", 1f, false, "2");
        Model.ScoreDeal("Select", 1f, true, "2");
        // Page p1 ends chapter U1, so finding it saves the unit record and shows panel 83.
        ARPagesController.Instance.OnFind("p1");
        TestApp.RunUntil(() => Shown(83));
        Assert.Equal(("U1", "95", "50.00"), (Field(GlobalVars.SAVEUNITRECORDS_URL, "unit"), Field(GlobalVars.SAVEUNITRECORDS_URL, "score"), Field(GlobalVars.SAVEUNITRECORDS_URL, "correct_rate")));
        Assert.Equal("95", Text(83, "Score"));
        Assert.Matches("^练习正确率： 50.00%\n练习总耗时： 0'\\d+''$", Text(83, "Desc"));
        Assert.Equal(("8", "4", "2"), (Text(83, "Desc4/num"), Text(83, "Desc5/num"), Text(83, "Desc6/num")));
        Transform view = Panel(83).transform;
        // Chapter U1 is not the last, so Continue and Exit show and End stays hidden.
        Assert.Equal((true, true, false), (view.Find("Continue").gameObject.activeSelf, view.Find("Exit").gameObject.activeSelf, view.Find("End").gameObject.activeSelf));
        // Continue resets the score to 100 for the next chapter and loads no scene.
        Click(83, "Continue");
        Assert.Equal(100f, Model.CurScore);
        Assert.False(Shown(83));
        Assert.Null(GlobalVars.CurLoadScene);

        // the last chapter
        TestApp.Reply(GlobalVars.GETUNITRECORDS_URL, UnitRecord(newRecord ? 1 : 0));
        // Cleared so Seen returns only the last chapter's requests.
        TestApp.Server.ClearRequests();
        ARPagesController.Instance.ReadPage(2, true);
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.GETUNITRECORDS_URL) != null);
        Assert.Equal("U2", Field(GlobalVars.GETUNITRECORDS_URL, "unit"));
        // A new record shows panel 59 in place of 83; otherwise 83 shows with End only.
        if (newRecord) {
            TestApp.RunUntil(() => Shown(59) && Panel(59).transform.Find("Confirm").gameObject.activeSelf);
            Assert.Equal(("75", "共学4个句子"), (Text(59, "Score"), Text(59, "DescObj/Desc5")));
            Assert.False(Shown(83));
            Click(59, "Confirm");
        } else {
            TestApp.RunUntil(() => Shown(83));
            Assert.Equal((false, false, true), (view.Find("Continue").gameObject.activeSelf, view.Find("Exit").gameObject.activeSelf, view.Find("End").gameObject.activeSelf));
            Click(83, "End");
        }
        // Both paths leave the reader for the scanner scene.
        Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
    }

    const string Upgrade = "{\"child_level\":5,\"total_read_zip_num\":20,\"total_read_min\":100,\"is_pass_all_level\":0}";

    [Theory]
    [InlineData(BookType.NormalBook, 0)]
    [InlineData(BookType.ReadPlanBook, 0)]
    [InlineData(BookType.ReadPlanBook, 1)]
    public void ReadCompleteLevelsUpThenAwardThenBattleInfo(BookType type, int awardError) {
        // A level-up reply: upgrade_info carries the level, progress_info 5 of 12 stars.
        TestApp.Reply(GlobalVars.READPROCESS_URL, "{\"errorcode\":0,\"info\":{\"is_upgrade\":1,\"upgrade_info\":" + Upgrade + ",\"progress_info\":{\"upgrade_star_total_num\":12,\"upgrade_star_read_num\":5}}}");
        // awardError decides whether the award reply succeeds; maintaincode "1" is what the test
        // expects to show NoticeUI when the award applies.
        TestApp.Reply(GlobalVars.READENDAWARD_URL, "{\"errorcode\":" + awardError + ",\"maintaincode\":\"1\",\"maintain_notice\":\"维护\",\"maintain_publisher\":\"小鹿\",\"maintain_publish_time\":\"10:00\"," +
            "\"info\":{\"book_reward\":{\"book_cover\":\"http://x/c.png\"},\"now_user_money\":150}}");
        TestApp.Reply(GlobalVars.BATTLE_URL, "{\"errorcode\":0,\"info\":{\"scene_img_url\":\"s.png\",\"scene_monster\":\"m\",\"scene_monster_name\":\"怪\"}}");
        Singleton<BuyBookZIPModel>.Instance.bookType = type;
        // Gold 7 and no icon are the values that must stay when no award applies.
        GlobalVars.UserDatas.UserGold = 7;
        Singleton<CoverModel>.Instance.IconURL = null;
        TestApp.Reply(GlobalVars.SAVERECORDSURL, "{\"errorcode\":0,\"info\":{}}");
        TestApp.Reply(GlobalVars.GETNEWREADINGURL, Record("0", "{}"));
        Open("interactread", Plain);
        Finished();
        TestApp.RunUntil(() => Shown(53));                                 // the report, whose Confirm completes the book
        Click(53, "Confirm");
        TestApp.RunUntil(() => Shown(40));
        // The camera object is hidden while the level-up panel shows.
        Assert.False(SingletonMonoBehaviour<PerformanceController>.Instance.CameraObj.activeSelf);
        // Level 5 comes from upgrade_info, 12 and 5 from progress_info.
        Assert.Equal((5, 12, 5), (GlobalVars.UserDatas.UserLevel, GlobalVars.UserDatas.UserTotalProcess, GlobalVars.UserDatas.UserCurProcess));
        Click(40, "Close");
        TestApp.RunUntil(() => Shown((int)ModuleID.ReadCompleteUI));        // BookFinish, after the battle info
        // masterUrl takes scene_monster from the battle reply.
        Assert.Equal("m", Singleton<NetManagerModel>.Instance.masterUrl);
        // Only non-normal books ask for an award; it applies only on errorcode 0, replacing the
        // gold with now_user_money 150, setting the cover icon and showing the notice.
        bool award = type != BookType.NormalBook;
        Assert.Equal(award ? "rr" : null, Field(GlobalVars.READENDAWARD_URL, "book_id"));
        bool got = award && awardError == 0;
        Assert.Equal((got ? 150 : 7, got ? "http://x/c.png" : null, got), (GlobalVars.UserDatas.UserGold, Singleton<CoverModel>.Instance.IconURL, Shown((int)ModuleID.NoticeUI)));
    }

    [Fact]
    public void LevelUpShowsItsLinesThenClosesAndCallsBack() {
        Open("interactread", Plain);
        int called = 0;
        // Opens the level-up view and feeds it the Upgrade reply with a callback that counts its
        // calls.
        void Show() {
            Singleton<PanelManager>.Instance.OpenPanel(UIPanelType.UpgradeView, false, true);
            ResManager.GetInstance().GetCompentForID<UpgradeView>(40).SetInfo(JObject.Parse(Upgrade), () => called++);
        }
        Show();
        // SetInfo alone sets the user level from child_level.
        Assert.Equal(5, GlobalVars.UserDatas.UserLevel);
        Click(40, "Share");                             // nothing
        TestApp.RunUntil(() => Text(40, "ContentBG/Text").Contains("学习了"));
        Assert.Equal(("Lv 5", "等级达到了5级\n共阅读20本绘本\n学习了100分钟\n"), (Text(40, "level"), Text(40, "ContentBG/Text")));
        Assert.Equal("Game_win", SingletonMonoBehaviour<AudioManager>.Instance.GetPlayName());
        Assert.Equal(0, called);
        // The panel closes by itself after its lines have shown and then calls back once.
        TestApp.RunUntil(() => !Shown(40));            // 3 s later
        Assert.Equal(1, called);
        // A second show closed early by Close: it hides the panel and stops the audio, and 200
        // frames later the callback has run only once more, so the timer does not call it again.
        Show();
        EngineHost.RunFrames(60);
        Click(40, "Close");
        Assert.False(Shown(40) || SingletonMonoBehaviour<AudioManager>.Instance.IsPlaying());
        EngineHost.RunFrames(200);
        Assert.Equal(2, called);
    }

    [Fact]
    public void QuitAtHalfShowsStarsLeftGoesOnRightCloses() {
        TestApp.Reply(GlobalVars.SAVERECORDSURL, "{\"errorcode\":0,\"info\":{}}");
        TestApp.Reply(GlobalVars.READPROCESS_URL, Progress);
        TestApp.Reply(GlobalVars.BATTLE_URL, "{\"errorcode\":0,\"info\":{\"scene_img_url\":\"\",\"scene_monster\":\"\",\"scene_monster_name\":\"\"}}");
        Open("interactread", Plain);
        ARPagesController.Instance.OnFind("p1");
        // Page 1 of 2 must be complete before quitting so the progress is half.
        TestApp.RunUntil(() => Singleton<PageNumModel>.Instance.CompleteState(1));
        Button back = GameObject.Find("Canvas").transform.Find("Return").GetComponent<Button>();
        // First pass takes the right button, second the left, breaking before the frame wait so
        // the code after the loop checks the left path.
        for (int i = 0; i < 2; i++) {
            back.onClick.Invoke();
            Click(32, "LeftBtn");                       // 是
            TestApp.RunUntil(() => Shown(50));
            // One of two pages read is sent as 50%.
            Assert.Equal("50%", Field(GlobalVars.READPROCESS_URL, "progress"));
            // Exactly one of the three star states is lit.
            Assert.Equal(1, Enumerable.Range(0, 3).Count(s => Panel(50).transform.Find("Star").GetChild(s).Find("state").gameObject.activeSelf));
            Click(50, i == 0 ? "RightBtn" : "LeftBtn");
            Assert.False(Shown(50));
            if (i == 1) break;
            EngineHost.RunFrames(30);
            Assert.Null(TestApp.Seen(GlobalVars.BATTLE_URL));       // right: only closed
        }
        TestApp.RunUntil(() => Shown((int)ModuleID.ReadCompleteUI));      // left: battle info, then BookFinish
        Assert.NotNull(TestApp.Seen(GlobalVars.BATTLE_URL));
    }

    [Fact]
    public void PageFinishReplySetsTheMapLevelOrReadAndTheScene() {
        Open("interactread", Plain);
        var net = Singleton<NetManagerModel>.Instance;
        var map = Singleton<MapModel>.Instance;
        // The reader being open marks the app as in a read.
        Assert.True(net.IsInRead);
        int replies = 0;
        void Finish(string reply) {
            TestApp.Reply(GlobalVars.PAGEFINISH, reply);
            // The callback counts replies and hands the text to the model as the app does.
            NetManager.Instance.GetPageReadFinishInfo("2", "2", text => { replies++; net.GetPageFinishDataCall(text); });
            // Waits for this call's reply, not an earlier one.
            int before = replies;
            TestApp.RunUntil(() => replies > before);
        }
        Finish("{\"errorcode\":0,\"info\":{\"action\":\"game\",\"game_info\":{\"game_id\":\"g1\",\"before_level_no\":\"1\",\"after_level_no\":\"2\",\"upgrade_tips\":\"升级\"," +
            "\"after_level_icon\":\"i.png\",\"game_pass\":1,\"first_entry\":1,\"open_box\":0,\"is_upgrade\":1},\"scene_info\":{\"scene_img_url\":\"s.png\",\"scene_monster\":\"m\",\"scene_monster_name\":\"怪\"}}}");
        // A game action copies game_info into the map model: game id, both levels, prompt and
        // icon.
        Assert.Equal(("g1", "1", "2", "升级", "i.png"), (map.CurGameId, map.LastLevelId, map.CurLevelId, map.LevelPrompt, map.CurLevelIcon));
        Assert.Equal((true, false, true, true, false, true), (map.IsEnterMap, map.IsLevelEntermMap, map.IsLevelAllComplete, GlobalVars.IsFristEntryMap, map.IsEntryGame, map.IsUpgrade));
        // scene_info fills the scene image, monster and its name.
        Assert.Equal(("s.png", "m", "怪"), (net.url, net.masterUrl, net.masterName));
        // A read action turns map entry off; with scene_info null the monster from the game reply
        // stays.
        Finish("{\"errorcode\":0,\"info\":{\"action\":\"read\",\"scene_info\":null}}");
        Assert.False(map.IsEnterMap);
        Assert.Equal("m", net.masterUrl);
        // An error reply shows its msg text in panel 999.
        Finish("{\"errorcode\":3,\"msg\":\"稍后再试\",\"info\":{}}");
        Assert.Equal("稍后再试", Text(999, "Text"));
        // Leaving for the scanner scene ends the in-read state.
        SceneManager.LoadScene(GlobalVars.SCANNER_SCENE);
        EngineHost.Step();
        Assert.False(net.IsInRead);
    }
}
