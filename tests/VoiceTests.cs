/*
 * Drives the reader scene for the speaking features. Open writes a package for book "vo" with one
 * node per page, loads BookReader and finds page 1. The tests then wait on clips played through
 * ARPagesController's audio source and on panels appearing. The Android speech engine's answers
 * are simulated by sending OnScore, OnPlayEnd and similar messages to the RecognizeVoice object,
 * and calls into it are counted in EngineHost.AndroidLog. Recorded and DubbedBook bring a book to
 * its recorded or scored state for the later tests. Singletons are reset in the constructor and in
 * Dispose so their state does not leak between tests.
 */
using System.IO;
using System.Linq;
using System.Text;
using BookReader;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Issue 11: the child speaks. Voice (9), AudioRecord (11) and Dubbing (72) pages, the dubbing's end (73/74, the
/// engine's recordings zipped and saved, 77, the share reward), the recordings list (13) and the dubbing list (75/76).
/// The speech engine is the Android side: its answers are sent to their objects as the native code does.
/// </summary>
public class VoiceTests : System.IDisposable {
    /// <summary>
    /// The book id behind the package folder, the recordings path and the book_id request fields.
    /// </summary>
    const string Id = "vo";
    /// <summary>
    /// Node attributes naming the prompt sounds. Each file named here is one of the silent WAVs
    /// Open writes.
    /// </summary>
    const string Sounds = "followAudio=f.wav againAudio=r.wav startAudio=t.wav excellentAudio=x.wav goodAudio=g.wav nogoodAudio=n.wav";
    const string DubSounds = "startPromptAudio=f.wav dubbingPromptAudio=t.wav excellentAudio=x.wav goodAudio=g.wav nogoodAudio=n.wav";

    public VoiceTests() {
        TestApp.Fresh();
        // Ends any read left by an earlier test, since ARReadController is reached through a
        // static Instance.
        ARReadController.Instance.EndRead();
        VoidAR.GetInstance().unloadResource();
        EngineHost.SceneBuilder = Scenes.Build;
        VoidARNative.ResetDevice();
        GlobalVars.UserDatas = new UserData { Name = "Kid", UserGold = 3 };
        GlobalVars.IsHideH5 = false;
        // DubbingModel's init flag and the page completion map are singletons read by the dubbing
        // and recording tests, so both are reset.
        Singleton<DubbingModel>.Instance.IsInit = false;
        Singleton<PageNumModel>.Instance.PageCompleteStateDic.Clear();
    }

    // the record mode the recording panel's Delete turns on outlives the reader (a singleton): later tests start without it
    public void Dispose() {
        Singleton<DubbingManager>.Instance.IsRecordMode = false;
    }


    // installs a book whose pages hold these nodes (page i: pages[i-1], narration s.wav) and opens page 1
    static void Open(string feature, params string[] pages) {
        // The package goes in PackagePath/vo. book.txt has one section with a Page line per
        // argument, each followed by its node on a line indented two tabs. For example,
        // Open("dubbing", A, B) writes pages p1 and p2 holding nodes A and B.
        string dir = Path.Combine(FileManager.PackagePath, Id);
        Directory.CreateDirectory(dir);
        var book = new StringBuilder("#Parallel feature=" + feature + " cover=p1.png isBilingual=false readMode=0\n#Section id=1 flag=1000\nPages\n");
        for (int i = 1; i <= pages.Length; i++) {
            book.Append("\tPage index=" + i + " key=p" + i + " image=p" + i + ".png audio=s.wav\n\t\t" + pages[i - 1] + "\n");
        }
        File.WriteAllText(Path.Combine(dir, "book.txt"), book.ToString());
        // Seven 0.3 s silent WAVs, so every sound named in Sounds and DubSounds, plus the
        // narration s.wav, exists.
        foreach (string s in new[] { "f", "r", "t", "x", "g", "n", "s" }) File.WriteAllBytes(Path.Combine(dir, s + ".wav"), TestApp.Wav(0.3f));
        GlobalVars.BookId = Id;
        // BookId and currReadBook are set before the scene loads, so the reader opens this
        // package.
        GlobalVars.currReadBook = new BookObject(Id);
        SceneManager.LoadScene("BookReader");
        EngineHost.Step();
        // OnFind with key p1 acts as if page 1's marker had been recognised.
        Pages.OnFind("p1");
        EngineHost.RunFrames(2);
    }

    static ARPagesController Pages => ARPagesController.Instance;
    /// <summary>
    /// A prefix match, so "s" matches the narration clip loaded from s.wav.
    /// </summary>
    static bool Playing(string clip) => Pages.GetAudioSource().isPlaying && Pages.GetAudioSource().clip.name.StartsWith(clip);
    static GameObject Panel(int id) => ResManager.GetInstance().GetGameObject(id);
    static bool Shown(int id) => Panel(id) != null && Panel(id).activeInHierarchy;
    static GameObject Find(int id, string path) => Panel(id).transform.Find(path).gameObject;
    static string Text(int id, string path) => Find(id, path).GetComponent<Text>().text;
    static void Click(int id, string path) => Find(id, path).GetComponent<Button>().onClick.Invoke();
    static string Error => Shown(999) ? Text(999, "Text") : null;
    /// <summary>
    /// Counts Android log lines containing ".method(". Names are matched as they are spelled in the
    /// calls, such as StarRecord and StopRrecord.
    /// </summary>
    static int Calls(string method) => EngineHost.AndroidLog.Count(l => l.Contains("." + method + "("));
    // the speech engine answers its object as the native code does
    static void Engine(string method, string arg = "") => GameObject.Find("RecognizeVoice").SendMessage(method, arg);
    static string Record(int page) => Path.Combine(FileManager.RecordPath, Id, page + ".mp3");

    [Fact]
    public void VoiceScoresTheSentenceAndTellsItsStep() {
        var scores = new System.Collections.Generic.List<string>();
        int step = 0;
        // The &nbsp; in the answer reaches the engine as a space, and flag=7 becomes the completed
        // step number.
        Open("qualityread", "Voice answer=hi&nbsp;there audio=s.wav flag=7 " + Sounds);
        ARReadController.Instance.OnPlayScoreEvent += (n, t, p, d) => scores.Add(n + ":" + p + ":" + d);
        ARReadController.Instance.OnReadEvent += (e, d) => { if (e == ReadEvent.STEP_COMPLETE) step = d; };
        // The prompts come in order: follow f, narration s, start t. Then panel 9 shows with the
        // engine recording.
        foreach (string clip in new[] { "f", "s", "t" }) TestApp.RunUntil(() => Playing(clip));
        TestApp.RunUntil(() => Shown(9));
        Assert.Contains(EngineHost.AndroidLog, l => l.EndsWith(".StarRecord(1, hi there, 1, RecognizeVoice)"));
        // Tapping the microphone stops the engine exactly once.
        EngineHost.Tap(Find(9, "VoiceBG/VoiceIcon"));       // the child taps the microphone: the engine stops
        Assert.Equal(1, Calls("StopRrecord"));
        // The engine reports 85, and the replay icon appears before playback ends.
        Engine("OnScore", "85");
        Assert.True(Find(9, "PlayVoiceIcon").activeSelf);
        Engine("OnPlayEnd");
        TestApp.RunUntil(() => Find(9, "VoiceBG/VoiceIcon/ScoreBG").activeSelf);
        Assert.Equal("85", Text(9, "VoiceBG/VoiceIcon/ScoreBG/Score"));
        // With 85 the good sound g plays, and then the step completes.
        TestApp.RunUntil(() => Playing("g"));
        TestApp.RunUntil(() => step == 7);
        // One score event: node name, pass true, then data "1,85", which is the try number and the
        // score.
        Assert.Equal(new[] { "Voice:True:1,85" }, scores);
        Assert.False(Shown(9));
    }

    [Theory]
    [InlineData(30)]
    [InlineData(75)]
    public void AFailedVoiceTriesAgainAndTheSecondTryIsScoredAFailLiftedToAPass(int second) {
        var scores = new System.Collections.Generic.List<string>();
        Open("qualityread", "Voice answer=hi audio=s.wav " + Sounds);
        ARReadController.Instance.OnPlayScoreEvent += (n, t, p, d) => scores.Add(p + ":" + d);
        TestApp.RunUntil(() => Shown(9));
        // A first score of 40 counts as a fail. The nogood sound plays, then again, follow,
        // narration and start, and the engine records a second time.
        Engine("OnScore", "40");
        Engine("OnPlayEnd");
        TestApp.RunUntil(() => Playing("n"));                 // nogood, then again, the sentence once more
        foreach (string clip in new[] { "r", "f", "s", "t" }) TestApp.RunUntil(() => Playing(clip));
        TestApp.RunUntil(() => Shown(9));
        Assert.Equal(2, Calls("StarRecord"));
        Engine("OnScore", second.ToString());
        Engine("OnPlayEnd");
        TestApp.RunUntil(() => Find(9, "VoiceBG/VoiceIcon/ScoreBG").activeSelf);
        int shown = int.Parse(Text(9, "VoiceBG/VoiceIcon/ScoreBG/Score"));
        // A second try of 30 is shown as 60 to 69 and counted as a pass. A second try of 75 is
        // shown between 60 and 75.
        Assert.InRange(shown, 60, second < 60 ? 69 : second);
        Assert.Equal(new[] { "False:1,40", "True:2," + shown }, scores);
    }

    // the narration, then panel 11 records; Stop saves, uploads and reads the page
    static void Recorded(int pages = 1) {
        // The upload answer's info is the link the later ShareURL call uses.
        TestApp.Reply(GlobalVars.UPLOAD_AUDIO_URL, "{\"errorcode\":0,\"info\":\"http://share.test/r1\"}");
        // Each page holds one AudioRecord node that reads s.wav.
        Open("qualityread", Enumerable.Repeat("AudioRecord src=s.wav", pages).ToArray());
        TestApp.RunUntil(() => Shown(11) && Find(11, "StopRecord").activeSelf);
        // 40 frames of recording before Stop is pressed.
        EngineHost.RunFrames(40);
        Click(11, "StopRecord");
        // Waits for both the upload and page 1's completion.
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.UPLOAD_AUDIO_URL) != null && Singleton<PageNumModel>.Instance.CompleteState(1));
    }

    [Fact]
    public void AudioRecordSavesTheRecordingAsMp3AndUploadsIt() {
        Recorded();
        byte[] mp3 = File.ReadAllBytes(Record(1));
        // 0xFF is the first byte of an MPEG frame header.
        Assert.Equal((byte)0xFF, mp3[0]);
        Assert.Equal(100f, AudioClip.FromFileData(mp3, "r").length, 0);    // the 100 s microphone clip
        StubRequest up = TestApp.Seen(GlobalVars.UPLOAD_AUDIO_URL);
        Assert.Equal(("vo", "1"), (up.Fields["book_id"], up.Fields["page_no"]));
        // The share button appears only once every page is recorded.
        Assert.True(Find(11, "ShareRecord").activeSelf);              // every page read
        Assert.True(Playing("Microphone"));                            // the recording plays back
    }

    [Fact]
    public void ReRecordAndTheMicrophoneRecordAnew() {
        Recorded();
        // Kept to compare with the clip of the next recording.
        AudioClip first = Pages.GetAudioSource().clip;
        Click(11, "ResetRecord");
        Assert.True(Microphone.IsRecording(null));
        Click(11, "StopRecord");
        Assert.NotSame(first, Pages.GetAudioSource().clip);           // the new recording saved and played back
        // Tapping the voice icon also starts the microphone.
        Click(11, "VoiceBG/VoiceIcon");
        Assert.True(Microphone.IsRecording(null));
    }

    [Fact]
    public void ReRecordStopsItselfAtTheTimeLimit() {
        Recorded();
        Click(11, "ResetRecord");
        // Waits up to VOICE_TIMEOUT seconds for ResetRecord to come back, which happens once
        // recording has stopped by itself.
        TestApp.RunUntil(() => Find(11, "ResetRecord").activeSelf, GlobalVars.VOICE_TIMEOUT);
        Assert.False(Microphone.IsRecording(null));
    }

    [Fact]
    public void DeletingARecordingRemovesItAndRecordsAgainAndExitAsksWhilePagesAreUnrecorded() {
        TestApp.Reply(GlobalVars.DELETEAUDIO, "{\"errorcode\":0,\"msg\":\"deleted\"}");
        // Two pages, so after page 1 is recorded the share button stays hidden.
        Recorded(2);
        Assert.False(Find(11, "ShareRecord").activeSelf);             // page 2 not read yet
        // Delete removes page 1's mp3 at once, and the server's msg is then shown through the
        // error panel.
        Click(11, "DeleteRecord");
        Assert.False(File.Exists(Record(1)));
        TestApp.RunUntil(() => Error == "deleted");
        Assert.Equal("1", TestApp.Seen(GlobalVars.DELETEAUDIO).Fields["page_no"]);
        // After Delete the reader is in record mode: the narration plays again and recording
        // restarts.
        Assert.True(Singleton<DubbingManager>.Instance.IsRecordMode);
        TestApp.RunUntil(() => Find(11, "StopRecord").activeSelf);     // the narration again, then it records
        Click(11, "Exit");
        // With a page left unrecorded, Exit asks first instead of leaving.
        Assert.True(Find(11, "ExitBG").activeSelf);
    }

    [Fact]
    public void SharingARecordingNeedsTheNetwork() {
        Recorded();
        Click(11, "ShareRecord");
        Click(11, "ShareObj/Friends");
        // The upload reply's link, with 0 for the friends target.
        Assert.Contains(EngineHost.AndroidLog, l => l.EndsWith(".ShareURL(http://share.test/r1, 0)"));
        // Offline, the share button only shows the network message.
        Application.internetReachability = NetworkReachability.NotReachable;
        Click(11, "ShareRecord");
        Assert.Equal("当前网络已经断开，不能分享!", Error);
    }

    // a dubbing page: the prompts, the original (text green), the prompt to dub, then the engine records
    static void Dub(string score) {
        // Waits for panel 72 and a recording start, answers with the given score, then waits for
        // the score to show.
        TestApp.RunUntil(() => Shown(72) && Calls("StarRecord") > 0);
        Engine("OnScore", score);
        TestApp.RunUntil(() => Find(72, "PromptTone/Score").activeSelf);
    }

    [Fact]
    public void DubbingShowsTheScoreKeepsItForThePageAndCanBeRedone() {
        // Page 2 is plain text, so the book has a page after the dubbing one.
        Open("dubbing", "Dubbing answer=I&nbsp;am audio=s.wav " + DubSounds, "UIText text=two");
        TestApp.RunUntil(() => Playing("s"));
        // The answer's &nbsp; reads as a space, and the text is green while the page audio plays.
        Assert.Equal(("I am", Color.green), (Text(72, "DescBG/Content"), Find(72, "DescBG/Content").GetComponent<Text>().color));
        Dub("80");
        Assert.Equal("80", Text(72, "PromptTone/Score"));
        // ScoreList keeps one score per dubbed page.
        Assert.Equal(new[] { 80 }, Singleton<DubbingModel>.Instance.ScoreList);
        Assert.True(Singleton<PageNumModel>.Instance.CompleteState(1));
        // The engine is asked for the recording name vo_1, which is the book id and the page
        // number.
        Assert.Contains(EngineHost.AndroidLog, l => l.EndsWith(".GetAudioName(vo_1)"));
        // State plays the child's recording through the engine's StartPlay.
        Click(72, "PromptTone/State");
        Assert.Equal(1, Calls("StartPlay"));
        Click(72, "Play");                                             // the original again
        TestApp.RunUntil(() => Playing("s"));
        Click(72, "Microphone");                                       // dub again: no score yet, the prompt again
        TestApp.RunUntil(() => Playing("t"));
        TestApp.RunUntil(() => Find(72, "Microphone/VoiceBG").activeSelf);
        // With no score from the engine, after VOICE_TIMEOUT the page is scored 0, which replaces
        // the 80.
        TestApp.RunUntil(() => Find(72, "PromptTone/Score").activeSelf, GlobalVars.VOICE_TIMEOUT + 5);   // no answer: 0
        Assert.Equal(new[] { 0 }, Singleton<DubbingModel>.Instance.ScoreList);
    }

    // a one-page dubbing book dubbed with 80 (no stars: straight to the score)
    void DubbedBook(int before) {
        TestApp.Reply(GlobalVars.PREDICTBOOKSTAR_URL, "{\"errorcode\":0,\"info\":0}");
        // before_max_score is the earlier best. The score sent in this request is checked below.
        TestApp.Reply(GlobalVars.GETTABINFO_URL, "{\"errorcode\":0,\"info\":{\"before_max_score\":" + before + ",\"over_rate\":\"75\"}}");
        Open("dubbing", "Dubbing answer=hi audio=s.wav " + DubSounds);
        Dub("80");
        TestApp.RunUntil(() => Shown(73) || Shown(74));
        Assert.Equal("80", TestApp.Seen(GlobalVars.GETTABINFO_URL).Fields["score"]);
    }

    [Theory]
    [InlineData(0, 73)]
    [InlineData(90, 73)]
    [InlineData(50, 74)]
    public void TheLastDubbedPageShowsTheScoreOrTheNewBest(int before, int panel) {
        DubbedBook(before);
        Assert.True(Shown(panel));
        // NeedAudioPath asks the engine for its recordings.
        Assert.True(Calls("NeedAudioPath") > 0);
        if (panel == 74) {
            Assert.Equal("50", Text(74, "LastScore"));
            // Panel 74 counts up to the new score 80 and then shows its Desc.
            TestApp.RunUntil(() => Text(74, "CurScore") == "80" && Find(74, "Desc").activeSelf);
        } else {
            Assert.Equal(("80", "Kid"), (Text(73, "Score"), Text(73, "Name")));
        }
        Click(panel, "Close");
        // Close from either panel returns to the scanner.
        Assert.Equal(GlobalVars.SCANNER_SCENE, GlobalVars.CurLoadScene);
    }

    [Fact]
    public void TheEnginesRecordingsAreZippedAndSavedThenTheSharePanelOpens() {
        DubbedBook(0);
        // The engine's recordings folder vo_rec, filled by hand with one mp3 and one wav.
        string folder = Path.Combine(FileManager.DubbingMp3Path, "vo_rec");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, "1.mp3"), new byte[] { 1, 2, 3 });
        File.WriteAllBytes(Path.Combine(folder, "1.wav"), TestApp.Wav(0.1f));
        TestApp.Reply(GlobalVars.SAVEZIP_URL, "{\"errorcode\":0,\"info\":{\"is_upload\":1,\"voice_id\":9}}");
        // GetAudioPath is the engine's answer naming that folder.
        GameObject.Find("DubbingAudioManager").SendMessage("GetAudioPath", "vo_rec");
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.SAVEZIP_URL) != null);
        StubRequest save = TestApp.Seen(GlobalVars.SAVEZIP_URL);
        Assert.Equal(("vo", "80"), (save.Fields["book_id"], save.Fields["score"]));
        Assert.StartsWith("PK", save.Fields["zip"]);                    // the zip's bytes, as made (the .wav left out)
        // The zip is also kept locally as vo.zip in DubbingAudioZIPPath, holding only 1.mp3.
        using (var zip = new ZipFile(Path.Combine(FileManager.DubbingAudioZIPPath, "vo.zip"))) {
            Assert.Equal(new[] { "1.mp3" }, zip.Cast<ZipEntry>().Select(e => e.Name));
        }
        // The save reply's voice_id 9 becomes ZIPSuccessId. Panel 77 replaces 73, and the dubbing
        // share is requested for id 9.
        TestApp.RunUntil(() => Shown(77));
        Assert.False(Shown(73));
        Assert.Equal(9, Singleton<DubbingModel>.Instance.ZIPSuccessId);
        TestApp.RunUntil(() => TestApp.Seen(GlobalVars.DUBBINGSHARE_URL) != null);
        Assert.Equal("9", TestApp.Seen(GlobalVars.DUBBINGSHARE_URL).Fields["voice_id"]);
    }

    [Fact]
    public void TheDubbingShareSharesAndTheShareAnswerClaimsTheReward() {
        TestApp.Reply(GlobalVars.DUBBINGSHARE_URL, "{\"errorcode\":0,\"info\":{\"link\":\"http://share.test/d9\",\"title\":\"T\",\"desc\":\"D\",\"img\":\"I\"}}");
        TestApp.Reply(GlobalVars.SHAREAWARD_URL, "{\"errorcode\":0,\"info\":{\"is_reward\":1,\"deer_money\":15,\"notice\":\"+12\"}}");
        Singleton<DubbingModel>.Instance.ZIPSuccessId = 9;
        SceneManager.LoadScene("Empty");
        GlobalVars.IsHideH5 = true;                                    // the review switch hides the share buttons
        Singleton<PanelManager>.Instance.OpenPanel(77, true, false, false);
        Assert.False(Find(77, "WXCricle").activeSelf || Find(77, "WXFriend").activeSelf);
        // Deleted, with a Step run, so that reopening rebuilds the panel with the buttons shown.
        Singleton<PanelManager>.Instance.DeletePanel(77);
        EngineHost.Step();
        GlobalVars.IsHideH5 = false;
        // Cleared so the requests seen from here on belong to the reopened panel.
        TestApp.Server.ClearRequests();
        Singleton<PanelManager>.Instance.OpenPanel(77, true, false, false);
        // The click is repeated each frame until the share reply has arrived and ShareLinkUrl is
        // called.
        TestApp.RunUntil(() => { Click(77, "WXFriend"); return Calls("ShareLinkUrl") > 0; });   // once the share's link came
        // ShareLinkUrl gets target 3 and the reply's link, title, desc and img.
        Assert.Contains(EngineHost.AndroidLog, l => l.EndsWith(".ShareLinkUrl(3, http://share.test/d9, T, D, I)"));
        new GameObject("ShareCallManager", typeof(ShareCallManager)).SendMessage("ShareCallBack");   // WeChat's answer
        // The reward's deer_money 15 becomes the user's gold, replacing 3.
        TestApp.RunUntil(() => GlobalVars.UserDatas.UserGold == 15);
        // The reward request names voice 9 and target 2.
        Assert.Equal(("9", "2"), (TestApp.Seen(GlobalVars.SHAREAWARD_URL).Fields["id"], TestApp.Seen(GlobalVars.SHAREAWARD_URL).Fields["target"]));
        Assert.Equal("+12", Error);
        // Within 6 s the panel goes back to the scanner.
        TestApp.RunUntil(() => GlobalVars.CurLoadScene == GlobalVars.SCANNER_SCENE, 6);
    }

    [Fact]
    public void TheRecordingsListPlaysDeletesAndReturnsToTheCamera() {
        Scanner.Fresh();
        Scanner.Load();
        // BookId names another book, so the delete below must use the row's book id.
        GlobalVars.BookId = "other";
        // The server's audio for b2 is a file served from the replies folder.
        File.WriteAllBytes(Path.Combine(TestApp.Replies, "b2.wav"), TestApp.Wav(0.3f));
        TestApp.Reply(GlobalVars.GETUSERRECORDAUDIO, "{\"errorcode\":0,\"info\":[{\"book_id\":\"b1\",\"book_name\":\"One\",\"book_audio\":[]}," +
            "{\"book_id\":\"b2\",\"book_name\":\"Two\",\"book_audio\":[{\"audio_url\":\"" + TestApp.Server.BaseUrl + "b2.wav\"}]}]}");
        TestApp.Reply(GlobalVars.DELETEAUDIO, "{\"errorcode\":0,\"msg\":\"gone\"}");
        Directory.CreateDirectory(Path.Combine(FileManager.RecordPath, "b1"));
        // Book b1 has a local mp3 made from a 1 s silent clip. b2 has none and plays from the
        // server.
        File.WriteAllBytes(Path.Combine(FileManager.RecordPath, "b1", "1.mp3"), ReaderUtils.ConvertAudioClipToMp3(AudioClip.Create("m", 8000, 1, 8000, false)));
        Singleton<PanelManager>.Instance.OpenPanel(13);
        // Two rows, and the second, RecordItem1, is active once filled.
        TestApp.RunUntil(() => Find(13, "Grid").transform.childCount == 2 && Find(13, "Grid/RecordItem1").activeSelf);
        // Row numbers are two digits, and the second row shows its book name.
        Assert.Equal(("01", "Two"), (Text(13, "Grid/RecordItem/Num"), Text(13, "Grid/RecordItem1/Name")));
        AudioManager audio = SingletonMonoBehaviour<AudioManager>.Instance;
        Click(13, "Grid/RecordItem/PlayBtn");                         // the local recording
        // The local recording plays under its file name "1".
        TestApp.RunUntil(() => audio.IsPlaying() && audio.GetPlayName() == "1");
        Click(13, "Grid/RecordItem/StopBtn");
        Assert.False(audio.IsPlaying());
        Click(13, "Grid/RecordItem1/PlayBtn");                        // no local folder: the server's audio
        TestApp.RunUntil(() => audio.IsPlaying() && audio.GetPlayName() == "b2");
        Click(13, "Grid/RecordItem/DeleteBtn");
        Assert.False(Directory.Exists(Path.Combine(FileManager.RecordPath, "b1")));
        TestApp.RunUntil(() => Error == "gone");
        Assert.Equal("b1", TestApp.Seen(GlobalVars.DELETEAUDIO).Fields["book_id"]);     // the row's book (not the scanned one)
        CoverScanController scanner = Object.FindObjectOfType<CoverScanController>();
        // CloseAI and CameraIsShow = false take the camera down, so ReturnBtn must bring back
        // CameraIsShow, the camera plane and the AR behaviour.
        SingletonMonoBehaviour<MethodManager>.Instance.CloseAI();
        GlobalVars.CameraIsShow = false;
        Click(13, "ReturnBtn");
        Assert.True(GlobalVars.CameraIsShow && scanner.CameraPlane.activeSelf && Object.FindObjectOfType<VoidARBehaviour>().enabled);
        Assert.False(Shown(13));
    }

    [Fact]
    public void AStoppedRecordingWaitsAndPlayOnGoesToTheNext() {
        Scanner.Fresh();
        Scanner.Load();
        TestApp.Reply(GlobalVars.GETUSERRECORDAUDIO, "{\"errorcode\":0,\"info\":[{\"book_id\":\"b1\",\"book_name\":\"One\",\"book_audio\":[]}]}");
        Directory.CreateDirectory(Path.Combine(FileManager.RecordPath, "b1"));
        // Two 1 s local recordings in one book, played in order.
        foreach (string n in new[] { "1", "2" })
            File.WriteAllBytes(Path.Combine(FileManager.RecordPath, "b1", n + ".mp3"), ReaderUtils.ConvertAudioClipToMp3(AudioClip.Create("m", 8000, 1, 8000, false)));
        Singleton<PanelManager>.Instance.OpenPanel(13);
        TestApp.RunUntil(() => Find(13, "Grid/RecordItem").activeSelf);
        AudioManager audio = SingletonMonoBehaviour<AudioManager>.Instance;
        Click(13, "Grid/RecordItem/PlayBtn");
        TestApp.RunUntil(() => audio.IsPlaying());
        string first = audio.GetPlayName();
        Click(13, "Grid/RecordItem/StopBtn");
        // 60 frames (2 s) outlast the 1 s recording. A stopped recording stays loaded and paused
        // instead of moving on.
        EngineHost.RunFrames(60);                                      // past the 1 s recording's end: it waits, paused
        Assert.True(audio.GetAudioPlay() && !audio.IsPlaying() && audio.GetPlayName() == first);
        // Play again moves on to the next recording.
        Click(13, "Grid/RecordItem/PlayBtn");
        TestApp.RunUntil(() => audio.IsPlaying() && audio.GetPlayName() != first);
    }

    [Fact]
    public void MyDubbingsListOpensDetailsAndDeletesARow() {
        // Two rows: Deer with id 5 and Fox with id 6.
        TestApp.Reply(GlobalVars.GETDUBBINGLIST_URL, "{\"errorcode\":0,\"info\":[" + Row(5, "Deer") + "," + Row(6, "Fox") + "]}");
        TestApp.Reply(GlobalVars.GETDETAILSINFO_URL, "{\"errorcode\":0,\"info\":[{\"page\":1}]}");
        TestApp.Reply(GlobalVars.DELETEDUBBING_URL, "{\"errorcode\":0,\"msg\":\"\"}");
        Singleton<PanelManager>.Instance.OpenPanel(75);                // the family centre's MyDubbing
        string rows = "ScrollView/Viewport/Content";
        TestApp.RunUntil(() => Find(75, rows).GetComponentsInChildren<DubbingItemInfo>().Length == 2);
        DubbingItemInfo fox = Find(75, rows).GetComponentsInChildren<DubbingItemInfo>()[1];
        Assert.Equal("Fox", fox.transform.Find("Content/Name").GetComponent<Text>().text);
        // Tapping a row's BG asks for its details by id.
        fox.transform.Find("Content/BG").GetComponent<Button>().onClick.Invoke();
        TestApp.RunUntil(() => Shown(76));
        Assert.Equal("6", TestApp.Seen(GlobalVars.GETDETAILSINFO_URL).Fields["id"]);
        // Star 2 lights Star2 but not Star3.
        Assert.Equal(("Fox", "T6", "77", true, false), (Text(76, "Name"), Text(76, "Title"), Text(76, "Score"),
            Find(76, "StarObj/Star2").activeSelf, Find(76, "StarObj/Star3").activeSelf));
        Click(76, "Close");
        fox.transform.Find("Content/Delete").GetComponent<Button>().onClick.Invoke();
        // LeftBtn on prompt panel 32 confirms the delete.
        Click(32, "LeftBtn");                                          // yes
        TestApp.RunUntil(() => Find(75, rows).GetComponentsInChildren<DubbingItemInfo>().Length == 1);
        Assert.Equal("6", TestApp.Seen(GlobalVars.DELETEDUBBING_URL).Fields["id"]);
        // The row leaves the model's list as well as the view.
        Assert.Equal(new[] { 5 }, Singleton<DubbingListModel>.Instance.DubbingInfoList.Select(r => (int)r["id"]));
        Assert.Equal("Deer", Find(75, rows).GetComponentInChildren<DubbingItemInfo>().transform.Find("Content/Name").GetComponent<Text>().text);
    }

    /// <summary>
    /// A dubbing row with the given id and name, score "77", title "T" plus the id, and star 2.
    /// </summary>
    static string Row(int id, string name) => "{\"id\":" + id + ",\"book_id\":\"b" + id + "\",\"book_name\":\"" + name + "\",\"score\":\"77\",\"book_dubbing\":\"T" + id +
        "\",\"book_provider\":\"P\",\"time\":\"2020-01-0" + id + "\",\"book_cover\":\"\",\"star\":2}";

    [Fact]
    public void TheMp3IsAStreamOfSilentFramesAsLongAsTheClip() {
        // Three seconds of silence at 48 kHz mono.
        byte[] mp3 = ReaderUtils.ConvertAudioClipToMp3(AudioClip.Create("c", 48000 * 3, 1, 48000, false));
        AudioClip back = AudioClip.FromFileData(mp3, "c");
        Assert.Equal((48000, 1), (back.frequency, back.channels));
        // An MPEG-1 Layer III frame holds 1152 samples, so 1152 × 32000 / 8 / 48000 = 96 bytes.
        // Three seconds is 144000 / 1152 = 125 frames, or 12000 bytes.
        Assert.Equal(3f, back.length, 1);
        Assert.Equal(0, mp3.Length % 96);                              // 32 kbit/s at 48 kHz: 96-byte frames, no padding
    }
}
