/*
 * Drives the AI chat scene through the messages the speech SDK would send, and checks both the SDK
 * calls it logs and the requests it makes. The constructor resets the app and sets canned replies
 * for the category list, the score endpoint and the pictures, so every test starts from the same
 * server state. Open loads the scene and signals that the SDK is ready, and Mode then presses a
 * mode button and waits for both of its requests. The helpers find the two scene components by
 * object name and read the Android call log. The iOS cases build their components by hand and
 * never start them.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Issue 17: the AI chat scene (MainScript on "Ucamera", MainScoreResult on "Canvas") driven by the speech SDK's events.
public class AIChatTests {
    /// <summary>
    /// The request helpers join this path to BASE_URL. Asked compares it with a leading slash
    /// against the server's request paths, which carry no host.
    /// </summary>
    const string Ai = "api/V3/ai/";
    /// <summary>
    /// Each logged SDK call is this prefix followed by the method name and its arguments in
    /// parentheses, e.g. "getGenduStr(apple,banana)".
    /// </summary>
    const string Sdk = "cn.voidar.plugin.edu.XianShengSDK.";
    /// <summary>
    /// The list holds two categories: order 1 is unlocked and order 2 is locked. The picture tests
    /// swap the fruit image text for their own URL by plain string replacement, so that text must
    /// stay exactly as it is.
    /// </summary>
    const string List = "{\"errorcode\":0,\"info\":[{\"cat_order\":1,\"cat_type\":1,\"category_id\":11,\"is_unlocked\":1,\"cat_name_cn\":\"水果\",\"cat_name_en\":\"Fruit\",\"category_image\":\"{server}img/fruit.png\"},"
        + "{\"cat_order\":2,\"cat_type\":1,\"category_id\":12,\"is_unlocked\":0,\"cat_name_cn\":\"动物\",\"cat_name_en\":\"Animals\",\"category_image\":\"{server}img/animals.png\"}]}";

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every case and no canned
    /// reply carries over from one test to the next.
    /// </summary>
    public AIChatTests() {
        TestApp.Fresh();
        EngineHost.SceneBuilder = Scenes.Build;
        // Every picture answers with a body that is not image data. The tests therefore check that
        // a picture was requested, cached and its Image shown, never its pixels.
        foreach (string png in new[] { "fruit", "animals", "apple", "banana", "cat" }) TestApp.Reply("img/" + png + ".png", "not-a-png");
        TestApp.Reply(GlobalVars.BASE_URL + Ai + "getCategoryList2", List);
        TestApp.Reply(GlobalVars.SETSCORE_URL, "{\"errorcode\":0}");
    }

    // a category reply: words (cat_type 1) or dialogues ("q:a")
    static string Category(int id, int order, string name, params string[] items) {
        // Only the first item decides the kind: a colon in it marks "question:answer" dialogues.
        // An empty items array throws here.
        bool words = !items[0].Contains(':');
        // resource_id is id * 10 + index, so category 11 gives 110 and 111. The score test expects
        // exactly those ids back.
        string resources = string.Join(",", items.Select((w, i) => words
            ? "{\"resource_id\":" + (id * 10 + i) + ",\"word_name\":\"" + w + "\",\"word_image\":\"{server}img/" + w + ".png\"}"
            : "{\"resource_id\":" + (id * 10 + i) + ",\"dialogue_question\":\"" + w.Split(':')[0] + "\",\"dialogue_answer\":\"" + w.Split(':')[1] + "\"}"));
        // cat_type is written as a JSON string, "1" or "2", which is how the tests compare it with
        // Main.currentCategoryType.
        return "{\"errorcode\":0,\"info\":{\"category_id\":" + id + ",\"cat_order\":" + order + ",\"cat_type\":\"" + (words ? 1 : 2) + "\",\"category_name\":\"" + name
            + "\",\"resource_num\":" + items.Length + ",\"category_image\":\"{server}img/fruit.png\",\"resources\":[" + resources + "]}}";
    }

    /// <summary>
    /// Both are looked up by object name on every use, so after a scene reload they return the new
    /// scene's components.
    /// </summary>
    static MainScript Main => GameObject.Find("Ucamera").GetComponent<MainScript>();
    static MainScoreResult Ui => GameObject.Find("Canvas").GetComponent<MainScoreResult>();
    /// <summary>
    /// SendMessage is how the SDK bridge calls into the scene. The argument is optional for
    /// messages that take none.
    /// </summary>
    static void Send(string obj, string method, object arg = null) => GameObject.Find(obj).SendMessage(method, arg);
    /// <summary>
    /// This matches the full call text, parentheses included, so "Init()" only matches an Init with
    /// no arguments.
    /// </summary>
    static bool Called(string call) => EngineHost.AndroidLog.Contains(Sdk + call);
    /// <summary>
    /// The "(" after the name keeps a method from matching a longer name that starts with the same
    /// letters. The result is null when no such call is logged.
    /// </summary>
    static string Last(string method) => EngineHost.AndroidLog.LastOrDefault(c => c.StartsWith(Sdk + method + "("));
    static StubRequest Seen(string api) => TestApp.Seen(GlobalVars.BASE_URL + Ai + api);
    /// <summary>
    /// This counts repeated requests to one path, which Seen cannot do because it gives back a
    /// single request.
    /// </summary>
    static int Asked(string api) => TestApp.Server.Requests.Count(r => r.Path == "/" + Ai + api);
    static void Reply(string api, string body) => TestApp.Reply(GlobalVars.BASE_URL + Ai + api, body);

    // the scene as loaded, the SDK initialised and ready (hideDowning)
    static void Open() {
        SceneManager.LoadScene(GlobalVars.AI_SCENE);
        // Two frames let the scene's start-up run and call the SDK's Init. hideDowning is the
        // SDK's message that it is ready.
        EngineHost.RunFrames(2);
        Send("Ucamera", "hideDowning");
    }

    // a mode button, then its category and the category order arrive
    static void Mode(Button button, string reply, string position) {
        // The reply must be in place before the click, because the click itself sends the request.
        Reply("getResourseForIndex2", reply);
        // The count is taken first so the wait below needs a new category-list request, not one
        // left over from an earlier mode. It also waits for the two orders from List to fill
        // orderIndexArray.
        int asked = Asked("getCategoryList2");
        button.onClick.Invoke();
        TestApp.RunUntil(() => Asked("getCategoryList2") > asked && Main.orderIndexArray.Count == 2);
        EngineHost.RunFrames(2);
        // Both requests of one mode carry the same position: "1" for follow-reading, "2" for
        // dialogue.
        Assert.Equal(position, Seen("getResourseForIndex2").Fields["position"]);
        Assert.Equal(position, Seen("getCategoryList2").Fields["position"]);
    }

    [Fact]
    public void HomesAIChatButtonLoadsTheSceneThatInitsTheSdkWithThePackInPlaceThenShowsTheModes() {
        // This path starts from the scanner scene. The task and debug replies are given so its
        // loading does not stop on a missing reply.
        Scanner.Fresh();
        TestApp.Reply(GlobalVars.GETTASK_URL, "{\"errorcode\":0,\"info\":{\"is_task\":0}}");
        TestApp.Reply(GlobalVars.APPDEBUG, "{\"errorcode\":0,\"info\":{\"status\":0}}");
        Scanner.Load();
        Scanner.Click(1, "AIChatBtn");
        TestApp.RunUntil(() => SceneManager.GetActiveScene().name == GlobalVars.AI_SCENE);
        EngineHost.RunFrames(2);

        // Until hideDowning arrives, the initialising text is shown and the mode buttons stay
        // hidden.
        Assert.Equal("正在初始化。。。", Main.downing.text);
        Assert.True(Main.downing.gameObject.activeInHierarchy);
        Assert.False(Main.GenduBtn.gameObject.activeSelf || Main.downImageBG.activeSelf);
        Assert.True(Called("Init()"));
        // The SDK pack is already in place, so no zip is written to the persistent data path.
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "ddsResources.zip")));   // no download
        Assert.True(Main._animation.IsPlaying("idle"));

        Send("Ucamera", "hideDowning");
        Assert.False(Main.downing.gameObject.activeSelf);
        Assert.True(Main.GenduBtn.gameObject.activeSelf && Main.DuihuaBtn.gameObject.activeSelf && Main.QuitBtn.gameObject.activeSelf);
        // A scale of 1.4 marks the selected mode button and 1 marks the others. Free chat is the
        // selection on entry.
        Assert.Equal(1.4f, Main.XianliaoBtn.transform.localScale.x);
        Assert.False(Ui.btnChack.activeSelf || Ui.ScrollView.activeSelf);
    }

    [Fact]
    public void FollowReadingAWordCategoryGivesTheSdkItsWordsAndTheCheckButtonItsIcon() {
        Open();
        Mode(Main.GenduBtn, Category(11, 1, "水果", "apple", "banana"), "1");
        Assert.Equal(Sdk + "getGenduStr(apple,banana)", Last("getGenduStr"));
        Assert.True(Called("stopDiago()"));
        // For a word category the tuple (currentType, type, currentCategoryType) is (1, 0, "1").
        Assert.Equal((1, 0, "1"), (Main.currentType, Main.type, Main.currentCategoryType));
        Assert.Equal(1.4f, Main.GenduBtn.transform.localScale.x);
        Assert.Equal(1f, Main.XianliaoBtn.transform.localScale.x);
        // The check button's icon is downloaded and cached asynchronously, so the test waits for
        // the button to appear.
        TestApp.RunUntil(() => Ui.btnChack.activeSelf);
        Assert.NotNull(Ui.btnChack.GetComponent<Image>().sprite);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "fruit.png")));   // cached
        // The order array holds the cat_order values 1 and 2 from the list reply set in the
        // constructor.
        Assert.Equal(new[] { 1, 2 }, Main.orderIndexArray);
    }

    [Fact]
    public void FollowReadingADialogueCategoryGivesTheSdkTheDialoguesUnscored() {
        Open();
        // A dialogue category in follow-reading mode sets type 1 and category type "2", and goes
        // to setJsonStr rather than getGenduStr.
        Mode(Main.GenduBtn, Category(13, 3, "问候", "hi:hello", "bye:see you"), "1");
        Assert.Equal(Sdk + "setJsonStr(hi:hello,bye:see you)", Last("setJsonStr"));
        Assert.True(Called("startDuihua()"));
        Assert.Equal((1, "2"), (Main.type, Main.currentCategoryType));
        // The start button sends the SDK a different start event in each mode. Compare
        // startEvaluat in dialogue mode.
        Main.StartBtnVoid();
        Assert.Equal(Sdk + "startEvent()", EngineHost.AndroidLog.Last());
        Assert.Equal("1", CheckList());                     // the mode's list, scored or not
    }

    // the check button once the SDK is connected: the position of the category list it asks for
    static string CheckList() {
        // The check button does nothing before setConnect, as the check-button test shows.
        Send("Ucamera", "setConnect");
        Ui.btnChack.GetComponent<Button>().onClick.Invoke();
        // The count waited for is 2 because Mode has already made one category-list request.
        TestApp.RunUntil(() => Asked("getCategoryList2") == 2);
        return Seen("getCategoryList2").Fields["position"];
    }

    [Fact]
    public void DialogueModeGivesTheSdkTheWordsForLookAndSay() {
        Open();
        // Dialogue mode passes the words to getKantuShuohua and starts with startKantu.
        Mode(Main.DuihuaBtn, Category(21, 1, "颜色", "red", "blue"), "2");
        Assert.Equal(Sdk + "getKantuShuohua(red,blue)", Last("getKantuShuohua"));
        Assert.True(Called("startKantu()"));
        Assert.Equal((2, 0), (Main.currentType, Main.type));
        Assert.Equal(1.4f, Main.DuihuaBtn.transform.localScale.x);
        Main.StartBtnVoid();
        Assert.Equal(Sdk + "startEvaluat()", EngineHost.AndroidLog.Last());
        Assert.Equal("2", CheckList());                     // mended: was the follow-reading list (by the scoring flag)
    }

    [Fact]
    public void AModeIsNotAskedAgainAndFollowReadingWaitsForTheSdkAfterDialogue() {
        Open();
        Mode(Main.DuihuaBtn, Category(21, 1, "颜色", "red", "blue"), "2");
        Main.DuihuaBtn.onClick.Invoke();                    // the mode it is in
        Main.GenduBtn.onClick.Invoke();                     // dialogue turned follow-reading off
        // Ten frames give any request that the two clicks might start the time to go out. The
        // count must stay at the single request Mode made.
        EngineHost.RunFrames(10);
        Assert.Equal(1, Asked("getResourseForIndex2"));
        // The SDK's "gendu" message enables follow-reading again, so the next click asks for
        // position 1.
        Send("Ucamera", "setDuihuaGEndu", "gendu");
        Main.GenduBtn.onClick.Invoke();
        TestApp.RunUntil(() => Asked("getResourseForIndex2") == 2);
        Assert.Equal("1", Seen("getResourseForIndex2").Fields["position"]);
    }

    [Theory]
    [InlineData("<html>down</html>")]
    [InlineData("{\"errorcode\":1,\"msg\":\"维护中\"}")]
    public void ABadCategoryReplyLeavesFreeChatButTheOrderIsStillAsked(string reply) {
        Open();
        // The two rows are a non-JSON body and a JSON reply with a non-zero errorcode. Neither may
        // switch the mode.
        Reply("getResourseForIndex2", reply);
        Main.GenduBtn.onClick.Invoke();
        // Even after a bad category reply the order list is still requested, so this wait ends.
        TestApp.RunUntil(() => Seen("getCategoryList2") != null);
        EngineHost.RunFrames(2);
        // currentType 0, no follow-reading SDK calls and the free-chat button still enlarged
        // together show that the scene stayed in free chat.
        Assert.Equal(0, Main.currentType);
        Assert.DoesNotContain(EngineHost.AndroidLog, c => c.Contains("getGenduStr") || c.Contains("stopDiago"));
        Assert.Equal(1.4f, Main.XianliaoBtn.transform.localScale.x);
    }

    [Fact]
    public void RecordingOpensPanel9AndTheScoreShowsThereThenItCloses() {
        Open();
        // startRecord builds panel 9 under the Canvas and starts its ring running down.
        Send("Ucamera", "startRecord");
        GameObject panel = ResManager.GetInstance().GetGameObject(9);
        Assert.True(panel.activeInHierarchy);
        Assert.Equal("Canvas", panel.transform.parent.name);
        Image ring = panel.transform.Find("VoiceBG/VoiceProgress").GetComponent<Image>();
        EngineHost.RunFrames(30);
        // At 30 frames a second, 30 frames are 1 s of the 10 s, so the fill is about 1 - 1/10 =
        // 0.9. The range allows for frame rounding.
        Assert.InRange(ring.fillAmount, 0.85f, 0.95f);      // recording: 10 s to empty

        Send("Ucamera", "showScore", "85");
        // Two seconds let the score animation finish before its text and effect are read.
        EngineHost.RunFrames(30 * 2);
        Assert.Equal("85", panel.transform.Find("VoiceBG/VoiceIcon/ScoreBG/Score").GetComponent<Text>().text);
        // For a score of 85 the effect shows child 6 and hides child 7.
        Assert.True(panel.transform.Find("VoiceBG/VoiceIcon/VoiceEffectBG/Effect1").GetChild(6).gameObject.activeSelf);
        Assert.False(panel.transform.Find("VoiceBG/VoiceIcon/VoiceEffectBG/Effect1").GetChild(7).gameObject.activeSelf);
        EngineHost.RunFrames(30);
        Assert.False(panel.activeSelf);                     // closed 1 s after the score

        // The score text takes the part after the bar in "0|85".
        Send("Canvas", "OnSpeechEvent", "0|85");
        Assert.Equal("Score：85", Ui.scoreText.text);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheBubblesShowAndHideAndAFollowReadWordShowsItsPictureCachedAfter() {
        Open();
        Send("Canvas", "OnSearchEvent", "What is this?");
        Send("Canvas", "OnAnswerEvent", "An apple.");
        // 15 frames let the bubbles' scale animations reach 1.
        EngineHost.RunFrames(15);
        Assert.True(Main.duihuaFram1.activeSelf && Main.duihuaFram2.activeSelf);
        Assert.Equal(("What is this?", "An apple.", 1f), (Main.wordText.text, Main.AnswerText.text, Main.duihuaFram1.transform.localScale.x));
        Send("Canvas", "OnDisableSearchEvent");
        Send("Canvas", "OnDisableAnswerEvent");
        EngineHost.RunFrames(15);
        Assert.False(Main.duihuaFram1.activeSelf || Main.duihuaFram2.activeSelf);
        // Hiding the bubbles also empties both texts, so the joined string is empty.
        Assert.Equal("", Main.wordText.text + Main.AnswerText.text);

        Mode(Main.GenduBtn, Category(11, 1, "水果", "apple", "banana"), "1");
        // The second pass must take the picture from the cache, which the single server request
        // checked below proves.
        for (int i = 0; i < 2; i++) {
            Send("Canvas", "OnGenduEvent", "apple");
            Assert.Equal("apple", Main.genduText.text);
            Assert.True(Main.textBgFram.activeSelf);
            TestApp.RunUntil(() => Main.resourceIcon.activeSelf);
            Assert.True(Main.resourceIcon.GetComponent<Image>().enabled);
            // The icon is hidden again so the next pass waits for it to be shown anew.
            Main.resourceIcon.SetActive(false);
        }
        Assert.Equal(1, TestApp.Server.Requests.Count(r => r.Path == "/img/apple.png"));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "apple.png")));
    }

    // a picture the server does not have (404) is not cached, so the next load asks for it again and caches it then
    static void AFailedPictureIsAskedAgain(string name, System.Action<string> load, System.Func<Image> image) {
        // The URL is absolute on the test server. No reply is set for it yet, so the first load
        // fails.
        string url = TestApp.Server.BaseUrl + "img/" + name + ".png";
        for (int i = 1; i <= 2; i++) {
            load(url);
            // The wait needs both the i-th request and an enabled Image, so even a failed load
            // must still show some picture.
            TestApp.RunUntil(() => TestApp.Server.Requests.Count(r => r.Path == "/img/" + name + ".png") == i && image() != null && image().enabled);
            // After the failed first load no file may be cached. After the second, successful load
            // the file must exist.
            Assert.Equal(i == 2, File.Exists(Path.Combine(Application.persistentDataPath, name + ".png")));   // mended: the 404's placeholder was cached
            // The reply is set after the first pass, so only the second request succeeds.
            TestApp.Reply("img/" + name + ".png", "not-a-png");
        }
    }

    [Fact]
    public void AWordPictureACategoryIconOrACardPictureThatFailsIsAskedForAgain() {
        Open();
        AFailedPictureIsAskedAgain("pear", url => Main.drawReouceIcon(url), () => Main.resourceIcon.GetComponent<Image>());
        AFailedPictureIsAskedAgain("plum", url => Ui.drawIcon(url, Ui.Icon), () => Ui.Icon.GetComponent<Image>());
        Transform cards = Ui.content.transform;
        // Without setConnect the check list would not open, and the card pictures would never
        // load.
        Send("Ucamera", "setConnect");
        AFailedPictureIsAskedAgain("kiwi", url => {
            // gotoBack2 clears the cards and gotoChack rebuilds them, so every pass requests the
            // card picture again. That picture is child 1 of the first card.
            Ui.gotoBack2();
            Reply("getCategoryList2", List.Replace("{server}img/fruit.png", url));
            Ui.gotoChack();
        }, () => cards.childCount == 2 ? cards.GetChild(0).GetChild(1).GetComponent<Image>() : null);
    }

    [Fact]
    public void ACategoryDoneSendsItsScoresAndLoadsTheNextWithTheUnlockPopUp() {
        Open();
        Mode(Main.GenduBtn, Category(11, 1, "水果", "apple", "banana"), "1");
        Reply("getNextResource2", Category(12, 2, "动物", "cat", "dog"));
        // The scores arrive in word order, apple then banana, and setScoreCall sends them to the
        // server together.
        Send("Ucamera", "getScore", "80");
        Send("Ucamera", "getScore", "65");
        Send("Ucamera", "setScoreCall");
        TestApp.RunUntil(() => Seen("getNextResource2") != null && Ui.popUp.activeSelf);

        StubRequest score = TestApp.Seen(GlobalVars.SETSCORE_URL);
        // The score request carries the position, the category type and the category id of the
        // finished category.
        Assert.Equal(("1", "1", "11"), (score.Fields["position"], score.Fields["type"], score.Fields["category_id"]));
        Assert.True(JToken.DeepEquals(JArray.Parse("[{\"resource_id\":110,\"content\":\"apple\",\"score\":80},{\"resource_id\":111,\"content\":\"banana\",\"score\":65}]"),
            JArray.Parse(score.Fields["info"])));
        Assert.Equal(Sdk + "getCurrentResultTTS(在水果分类中你学会了2个单词！)", Last("getCurrentResultTTS"));
        // After order 1 the next request asks for cat_order 2 from orderIndexArray.
        Assert.Equal("2", Seen("getNextResource2").Fields["cat_order"]);   // the next cat_order
        Assert.Equal(("2", "words"), (Ui.Count.GetComponent<Text>().text, Ui.Type.GetComponent<Text>().text));
        Assert.Equal(Sdk + "getGenduStr(cat,dog)", Last("getGenduStr"));
        // The loaded category becomes current, with id 12 and order 2.
        Assert.Equal((12, 2), (Main.currentReadId, Main.currentCategoryOrder));

        EngineHost.RunFrames(30 * 8);                       // five fades, 2 s, then the unlock animation speaks
        Assert.False(Ui.popUp.activeSelf);
        Assert.Equal(Sdk + "setTTS(让我们进行动物分类单词的阅读吧)", Last("setTTS"));
        // The log length is recorded here so that only the calls made after this point are
        // compared below.
        int spoken = EngineHost.AndroidLog.Count;
        EngineHost.RunFrames(30 * 6);                       // the icon flies to the check button: back to follow-reading
        Assert.Equal(new[] { Sdk + "stopDiago()" }, EngineHost.AndroidLog.Skip(spoken));
        Assert.False(Ui.Icon_fenlei.activeSelf);
    }

    [Fact]
    public void AfterAModeSwitchTheNextCategoryFollowsThatModesOrder() {
        Open();
        Mode(Main.GenduBtn, Category(11, 1, "水果", "apple", "banana"), "1");
        // This reply is the dialogue mode's order list, with the orders 5 and 6.
        Reply("getCategoryList2", "{\"errorcode\":0,\"info\":[{\"cat_order\":5},{\"cat_order\":6}]}");
        // "duihua" enables dialogue again after the follow-reading stretch.
        Send("Ucamera", "setDuihuaGEndu", "duihua");        // the SDK lets dialogue on again
        Mode(Main.DuihuaBtn, Category(26, 6, "颜色", "red", "blue"), "2");
        TestApp.RunUntil(() => Main.orderIndexArray.Contains(5));
        Assert.Equal(new[] { 5, 6 }, Main.orderIndexArray);   // mended: the list was never cleared, [1, 2, 5, 6]
        Send("Ucamera", "getScore", "90");
        Send("Ucamera", "getScore", "90");
        Send("Ucamera", "setScoreCall");
        // The current order is 6, the last of [5, 6], and the next request asks for 5 at position
        // 2.
        TestApp.RunUntil(() => Seen("getNextResource2") != null);
        Assert.Equal(("2", "5"), (Seen("getNextResource2").Fields["position"], Seen("getNextResource2").Fields["cat_order"]));
    }

    // the iOS scene's two scripts, not started (only the fields these cases use are built), and its category list
    static IOSPopuLateGrid Ios() {
        // The objects are named "Ucamera" and "Canvas" because the scripts look each other up by
        // those names.
        IOSMainScript main = new GameObject("Ucamera").AddComponent<IOSMainScript>();
        IOSMainScoreResult ui = new GameObject("Canvas").AddComponent<IOSMainScoreResult>();
        // Disabling both keeps Unity from running Start or Update on them, so only the fields set
        // here exist.
        main.enabled = ui.enabled = false;
        main.orderIndexArray = new System.Collections.Generic.List<int>();
        main.resourceIcon = new GameObject("ResourceIcon", typeof(Image));
        (ui.Ucamera, ui.CategoryType, ui.Icon, ui.btnCheck) = (main.gameObject, 1, new GameObject("Icon", typeof(Image)), new GameObject("CheckBtn"));
        ui.buttonView = ui.ImageGui = ui.ScrollView = new GameObject("Views");
        IOSPopuLateGrid grid = (ui.content = new GameObject("Content")).AddComponent<IOSPopuLateGrid>();
        (grid.prefab, grid.Canvas, grid.Ucamera) = (Resources.Load<GameObject>("Prefab/AICategoryItem"), ui.gameObject, main.gameObject);
        return grid;
    }

    [Fact]
    public void OnIOSTheOrderListIsTheLastModesAndBackReloadsTheCurrentCategoryByItsOrder() {
        IOSPopuLateGrid grid = Ios();
        IOSMainScript main = grid.Ucamera.GetComponent<IOSMainScript>();
        // With the constructor's reply, position 1 fills the array with the orders 1 and 2.
        main.getOrderIndex("1");
        TestApp.RunUntil(() => main.orderIndexArray.Count == 2);
        Reply("getCategoryList2", "{\"errorcode\":0,\"info\":[{\"cat_order\":5},{\"cat_order\":6}]}");
        main.getOrderIndex("2");
        TestApp.RunUntil(() => main.orderIndexArray.Contains(5));
        Assert.Equal(new[] { 5, 6 }, main.orderIndexArray);   // mended: [1, 2, 5, 6]

        Reply("getNextResource2", "{\"errorcode\":1}");
        (main.currentPosition, main.currentId, main.currentOrder) = ("2", 26, 6);
        grid.Canvas.GetComponent<IOSMainScoreResult>().gotoBack();
        TestApp.RunUntil(() => Seen("getNextResource2") != null);
        Assert.Equal("6", Seen("getNextResource2").Fields["cat_order"]);   // mended: the category id, 26
    }

    [Fact]
    public void OnIOSAWordPictureACategoryIconOrACardPictureThatFailsIsAskedForAgain() {
        IOSPopuLateGrid grid = Ios();
        IOSMainScript main = grid.Ucamera.GetComponent<IOSMainScript>();
        IOSMainScoreResult ui = grid.Canvas.GetComponent<IOSMainScoreResult>();
        AFailedPictureIsAskedAgain("pear", url => main.drawReouceIcon(url), () => main.resourceIcon.GetComponent<Image>());
        AFailedPictureIsAskedAgain("plum", url => ui.drawIcon(url, ui.Icon), () => ui.Icon.GetComponent<Image>());
        Transform cards = ui.content.transform;
        AFailedPictureIsAskedAgain("kiwi", url => {
            ui.gotoBack2();
            Reply("getCategoryList2", List.Replace("{server}img/fruit.png", url));
            // On iOS the cards are rebuilt by grid.Init, where Android used gotoChack.
            grid.Init();
        }, () => cards.childCount == 2 ? cards.GetChild(0).GetChild(1).GetComponent<Image>() : null);
    }

    [Fact]
    public void TheCheckButtonListsTheCategoriesOnceConnectedAndACardOpensItsCategory() {
        Open();
        Mode(Main.GenduBtn, Category(11, 1, "水果", "apple", "banana"), "1");
        Button check = Ui.btnChack.GetComponent<Button>();
        check.onClick.Invoke();                             // not connected yet: nothing
        Assert.False(Ui.ScrollView.activeSelf || Called("homeQuite()"));

        Send("Ucamera", "setConnect");
        check.onClick.Invoke();
        // Opening the list calls homeQuite, shows the list views and hides the mode buttons.
        Assert.True(Called("homeQuite()") && Ui.ScrollView.activeSelf && Ui.ImageGui.activeSelf && !Ui.buttonView.activeSelf);
        Transform cards = Ui.content.transform;
        // The test waits for both cards, and for the second card's picture, to be built.
        TestApp.RunUntil(() => cards.childCount == 2 && cards.GetChild(1).GetChild(1).GetComponent<Image>().enabled);
        Assert.Equal("1", Seen("getCategoryList2").Fields["position"]);
        Transform open = cards.GetChild(0), locked = cards.GetChild(1);
        // Child 5 holds the Chinese name and child 6 the English name.
        Assert.Equal(("水果", "Fruit", "Animals"), (open.GetChild(5).GetComponent<Text>().text, open.GetChild(6).GetComponent<Text>().text, locked.GetChild(6).GetComponent<Text>().text));
        // Children 2 and 3 are shown only on the locked card.
        Assert.Equal((false, false, true), (open.GetChild(2).gameObject.activeSelf, open.GetChild(3).gameObject.activeSelf, locked.GetChild(2).gameObject.activeSelf && locked.GetChild(3).gameObject.activeSelf));
        Assert.Equal((true, false), (open.GetChild(4).gameObject.activeSelf, locked.GetChild(4).gameObject.activeSelf));   // the current one
        Assert.NotNull(open.GetChild(1).GetComponent<Image>().sprite);

        locked.GetComponent<Button>().onClick.Invoke();
        // A locked card only speaks, and no resource request is sent.
        Assert.Equal(Sdk + "setTTS(不要着急哦，还没有学到这里呢)", EngineHost.AndroidLog.Last());
        Assert.Null(Seen("getNextResource2"));
        Reply("getNextResource2", Category(11, 1, "水果", "apple", "banana"));
        open.GetComponent<Button>().onClick.Invoke();
        // Opening a card requests its category and clears every card from the list.
        TestApp.RunUntil(() => Seen("getNextResource2") != null && cards.childCount == 0);
        Assert.Equal(("1", "1"), (Seen("getNextResource2").Fields["position"], Seen("getNextResource2").Fields["cat_order"]));
        Assert.True(Ui.buttonView.activeSelf && !Ui.ScrollView.activeSelf);

        check.onClick.Invoke();                             // the list again, then Back reloads the current category
        TestApp.RunUntil(() => cards.childCount == 2);
        // Back reloads the current category by its cat_order.
        Ui.btnBack.GetComponent<Button>().onClick.Invoke();
        TestApp.RunUntil(() => Asked("getNextResource2") == 2);
        Assert.Equal("1", Seen("getNextResource2").Fields["cat_order"]);   // mended: the category id, 11
        EngineHost.RunFrames(2);
        Assert.Equal(0, cards.childCount);
        Assert.True(Ui.buttonView.activeSelf && !Ui.ScrollView.activeSelf);
    }

    [Fact]
    public void FreeChatResetsTheSdkAndTheCardUiAndAnimationsReturnToIdle() {
        Open();
        Main.XianliaoBtn.onClick.Invoke();                  // already chatting: only the idle animation
        Assert.False(Called("reset()"));
        Mode(Main.GenduBtn, Category(11, 1, "水果", "apple", "banana"), "1");
        TestApp.RunUntil(() => Ui.btnChack.activeSelf);
        // A follow-read word is shown so the test can check that free chat clears it.
        Send("Canvas", "OnGenduEvent", "apple");
        Main.XianliaoBtn.onClick.Invoke();
        Assert.True(Called("reset()"));
        // Free chat resets the mode, clears the word text, hides its bubble and hides the check
        // button.
        Assert.Equal((0, "", false, false), (Main.currentType, Main.genduText.text, Main.textBgFram.activeSelf, Ui.btnChack.activeSelf));
        Assert.Equal((1.4f, 1f), (Main.XianliaoBtn.transform.localScale.x, Main.GenduBtn.transform.localScale.x));
        Assert.True(Main._animation.IsPlaying("idle"));

        Send("Ucamera", "playAnimation", "Listen");
        Assert.True(Main._animation.IsPlaying("Listen"));
        // After about a second the Listen animation falls back to idle.
        EngineHost.RunFrames(31);
        Assert.True(Main._animation.IsPlaying("idle"));
    }

    [Fact]
    public void QuitAndCloseReleaseTheSdkAndGoToTheScannerAndFocusPausesIt() {
        Open();
        Mode(Main.GenduBtn, Category(11, 1, "水果", "apple", "banana"), "1");
        // Losing focus pauses the SDK with homeQuite.
        Main.gameObject.SendMessage("OnApplicationFocus", false);
        Assert.Equal(Sdk + "homeQuite()", EngineHost.AndroidLog.Last());
        Main.gameObject.SendMessage("OnApplicationFocus", true);   // back: free chat
        Assert.Equal((0, Sdk + "reset()"), (Main.currentType, EngineHost.AndroidLog.Last()));

        // Quit releases the SDK, sets the scanner as the scene to load and passes through the
        // loading scene.
        Main.QuitBtn.onClick.Invoke();
        Assert.True(Called("Release()"));
        Assert.Equal((GlobalVars.SCANNER_SCENE, GlobalVars.LOADING_SCENE), (GlobalVars.CurLoadScene, SceneManager.GetActiveScene().name));

        Open();
        // closeAI stops the SDK with stopDDS and leaves the same way Quit does.
        Send("Canvas", "closeAI");
        Assert.Equal(Sdk + "stopDDS()", EngineHost.AndroidLog.Last());
        Assert.Equal((GlobalVars.SCANNER_SCENE, GlobalVars.LOADING_SCENE), (GlobalVars.CurLoadScene, SceneManager.GetActiveScene().name));
    }
}
