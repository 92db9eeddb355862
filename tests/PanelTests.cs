/*
 * Exercises the panel system through the engine host. Each test starts from a fresh app in a scene
 * that holds only the canvases, opens panels through PanelManager or the models that wrap it, and
 * reads the resulting objects back from ResManager by numeric id. The helpers find a child by
 * transform path, then read its Text, tap it, or check whether the panel is active, so every
 * assertion depends on the layouts' child names staying as written. Deletions and timed hides only
 * land on later frames, so tests advance time with Step or RunFrames before checking them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Issue 4: PanelManager opens every screen (ResManager, CompentManager, the scene canvases) and the small panels.
public class PanelTests {
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset and scene load run before each
    /// test and no panel survives from one test to the next.
    /// </summary>
    public PanelTests() {
        TestApp.Fresh();
        // The builder is assigned before LoadScene so that the load which follows is built by
        // Scenes.Build.
        EngineHost.SceneBuilder = Scenes.Build;
        SceneManager.LoadScene("Panels");   // a scene of only the canvases (the start scene runs the start-up)
    }

    static PanelManager Panels => Singleton<PanelManager>.Instance;
    static GameObject Panel(int id) => ResManager.GetInstance().GetGameObject(id);
    static GameObject Child(int id, string path) => Panel(id).transform.Find(path).gameObject;
    static string Text(int id, string path) => Child(id, path).GetComponent<Text>().text;
    static void Tap(int id, string path) => EngineHost.Tap(Child(id, path));
    /// <summary>
    /// Checks for null first, so a panel that was never opened or was deleted counts as not shown
    /// instead of throwing; a hidden panel, or one under an inactive parent, also counts as not
    /// shown.
    /// </summary>
    static bool Shown(int id) => Panel(id) != null && Panel(id).activeInHierarchy;

    [Fact]
    public void EveryPanelIdOpensItsLayout() {
        // Walks every ModuleID value plus the extra id 999, opening each on the default canvas and
        // deleting it again.
        foreach (int id in Enum.GetValues(typeof(ModuleID)).Cast<int>().Append(999)) {
            Panels.OpenPanel(id, false, false, false);
            Assert.True(Panel(id) != null, "panel " + id);
            Panels.DeletePanel(id);
            // The Step lets the deleted object actually be destroyed before the next id opens.
            EngineHost.Step();
        }
    }

    [Fact]
    public void OpenClosePanelKeepsStateDeletePanelOpensAfresh() {
        // The third flag puts the notice on TTopCanvas, which the parent-name check below
        // confirms.
        Panels.OpenPanel((int)ModuleID.NoticeUI, false, true, false);
        NoticeView view = ResManager.GetInstance().GetCompentForID<NoticeView>((int)ModuleID.NoticeUI);
        view.SetInfo("2", "closed for repairs", "team", "today");
        Assert.Equal("TTopCanvas", Panel(66).transform.parent.name);

        // Closing only deactivates the panel; the object, its one NoticeView and the text set
        // above all survive the reopen.
        Panels.ClosePanel(66);
        Assert.False(Panel(66).activeSelf);
        Panels.OpenPanel(66, false, true, false);
        Assert.Same(view, ResManager.GetInstance().GetCompentForID<NoticeView>(66));
        Assert.Single(Panel(66).GetComponents<NoticeView>());
        Assert.True(Shown(66));
        Assert.Equal("closed for repairs", Text(66, "Content"));

        // Deleting drops the registration at once, but the view object is only destroyed after the
        // Step, which is when Unity's overloaded == starts reporting it as null.
        Panels.DeletePanel(66);
        Assert.Null(Panel(66));
        EngineHost.Step();
        Assert.True(view == null);
        // Reopening after a delete builds the layout anew, so Content is back to empty rather than
        // holding the earlier text.
        Panels.OpenPanel(66, false, true, false);
        Assert.True(Shown(66));
        Assert.Equal("", Text(66, "Content"));
    }

    /// <summary>
    /// The flags are top, ttop, bottom in that order; with all three false the panel goes under the
    /// plain Canvas.
    /// </summary>
    [Theory]
    [InlineData(false, false, false, "Canvas")]
    [InlineData(true, false, false, "TopCanvas")]
    [InlineData(false, true, false, "TTopCanvas")]
    [InlineData(false, false, true, "BottomCanvas")]
    public void APanelGoesUnderTheCanvasItsFlagsChoose(bool top, bool ttop, bool bottom, string canvas) {
        Panels.OpenPanel(46, top, ttop, bottom);
        Assert.Equal(canvas, Panel(46).transform.parent.name);
        // The chosen canvas is a root object with no parent of its own.
        Assert.Null(Panel(46).transform.parent.parent);
    }

    [Fact]
    public void AReopenedPanelComesToTheFrontAndASceneLoadDropsThePanels() {
        // Both panels go under TopCanvas. Reopening 46 after 999 moves it behind 999 in sibling
        // order, so it ends at index 1.
        Panels.OpenPanel(46, true);
        Panels.OpenPanel(999, true);
        Panels.OpenPanel(46, true);
        Assert.Equal(1, Panel(46).transform.GetSiblingIndex());

        GameObject old = Panel(46);
        // Loading another scene drops every registered panel, so the lookup returns null and the
        // next open builds a new object.
        SceneManager.LoadScene(GlobalVars.MAP_SCENE);
        Assert.Null(Panel(46));
        Panels.OpenPanel(46, true);
        Assert.True(Shown(46));
        Assert.NotSame(old, Panel(46));
    }

    [Fact]
    public void AnUnknownIdOrAMissingLayoutOpensNothing() {
        // An id with no layout opens nothing and throws nothing; likewise, closing and deleting an
        // unregistered id must pass without an exception.
        Panels.OpenPanel(1000);
        Assert.Null(ResManager.GetInstance().CreateGameObject(1001, "UI_NoSuchPanel", true, false, false, false));
        Assert.Null(Panel(1001));
        Assert.Null(ResManager.GetInstance().GetCompentForID<NoticeView>(1001));
        Panels.ClosePanel(1001);
        Panels.DeletePanel(1001);
    }

    [Fact]
    public void PromptShowsOneOrTwoButtonsEachRunsItsCallback() {
        // Each callback appends its own tag, so the final string proves both which callbacks ran
        // and their order.
        string ran = "";
        PromptModel prompt = Singleton<PromptModel>.Instance;
        prompt.OpenPromptUI(PromptType.OneBtnType, "Title", "Sure?", "OK", () => ran += "ok");
        Assert.Equal("TopCanvas", Panel(32).transform.parent.name);
        Assert.Equal(("Title", "Sure?", "OK"), (Text(32, "Title"), Text(32, "Desc"), Text(32, "CenterBtn/Text")));
        // A one-button prompt shows only CenterBtn; both side buttons stay hidden.
        Assert.False(Child(32, "LeftBtn").activeSelf || Child(32, "RightBtn").activeSelf);
        Tap(32, "CenterBtn");
        Assert.Equal("ok", ran);
        Assert.False(Shown(32));

        // The two-button form hides CenterBtn and labels LeftBtn and RightBtn. Each tap closes the
        // prompt, which is why it is reopened before the second tap; the taps give "+no" and then
        // "+yes".
        prompt.OpenPromptUI(PromptType.TwoBtnType, "Quit", "Leave?", "Yes", () => ran += "+yes", "No", () => ran += "+no");
        Assert.False(Child(32, "CenterBtn").activeSelf);
        Assert.Equal(("Yes", "No"), (Text(32, "LeftBtn/Text"), Text(32, "RightBtn/Text")));
        Tap(32, "RightBtn");
        prompt.OpenPromptUI(PromptType.TwoBtnType, "Quit", "Leave?", "Yes", () => ran += "+yes", "No", () => ran += "+no");
        Tap(32, "LeftBtn");
        Assert.Equal("ok+no+yes", ran);
        Assert.False(Shown(32));
    }

    [Fact]
    public void PromptBackgroundClosesWithItsCallbackUnlessTurnedOff() {
        int closed = 0;
        PromptModel prompt = Singleton<PromptModel>.Instance;
        // Arguments here: no confirm callback, an empty second label with no second callback, and
        // a last callback that runs when the background closes the prompt.
        prompt.OpenPromptUI(PromptType.OneBtnType, "t", "d", "OK", null, "", null, () => closed++);
        // IsClickBG is set after opening, so the flag is read at tap time, not at open time.
        prompt.IsClickBG = false;
        Tap(32, "BG1");
        Assert.True(Shown(32));
        Assert.Equal(0, closed);

        prompt.IsClickBG = true;
        Tap(32, "BG1");
        Assert.False(Shown(32));
        Assert.Equal(1, closed);
        // Closing through the background also clears the title text.
        Assert.Equal("", Text(32, "Title"));
    }

    [Fact]
    public void MaintenanceNoticeOnTheMainScreenClosesOnTapAndCallsBack() {
        bool called = false;
        // Type "2" with the main-screen flag set opens the maintenance notice and fills its three
        // text fields.
        Singleton<NoticeModel>.Instance.OpenNotice("2", "maintenance", "The team", "2024-01-01", true, () => called = true);
        Assert.Equal(("maintenance", "The team", "2024-01-01"), (Text(66, "Content"), Text(66, "Team"), Text(66, "Time")));
        // The tap runs the callback and deletes the notice outright (Panel is null, not merely
        // hidden), without asking the app to quit.
        Tap(66, "BGBottom");
        Assert.True(called);
        Assert.Null(Panel(66));
        Assert.False(EngineHost.QuitRequested);
    }

    [Fact]
    public void UpdateNoticeQuitsTheAppOnTap() {
        // Type "1" with the default arguments opens the update notice, and tapping it requests
        // that the app quit.
        Singleton<NoticeModel>.Instance.OpenNotice("1", "please update", "team", "time");
        Tap(66, "BGBottom");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void NoticeOpensOnlyForMaintenanceOnMainOrUpdateElsewhere() {
        int called = 0;
        NoticeModel notice = Singleton<NoticeModel>.Instance;
        // An update notice on the main screen does not open; its callback runs at once, so called
        // goes from 0 to 1 without any tap.
        notice.OpenNotice("1", "update", "team", "time", true, () => called++);
        Assert.Equal(1, called);
        // Maintenance off the main screen neither opens the panel nor runs the callback, yet the
        // model still keeps the content.
        notice.OpenNotice("2", "maintenance", "team", "time", false, () => called++);
        Assert.Equal(1, called);
        Assert.Null(Panel(66));
        Assert.Equal("maintenance", notice.Content);
    }

    [Fact]
    public void WaitLoadingShowsTextAndProgress() {
        MethodManager methods = SingletonMonoBehaviour<MethodManager>.Instance;
        // The second argument shows the slider, and SetProcess updates both the label and the
        // slider value; reopening with false hides the slider again.
        methods.OpenWaitLoadingUI("Downloading..", true);
        methods.SetProcess("Downloading...50%", true, 0.5f);
        Assert.Equal("Downloading...50%", Text(46, "Text"));
        Assert.Equal(0.5f, Child(46, "Slider").GetComponent<Slider>().value);
        methods.OpenWaitLoadingUI("Please wait", false);
        Assert.False(Child(46, "Slider").activeSelf);

        // SetProcess after the panel is deleted must not bring panel 999's sibling 46 back.
        Panels.DeletePanel(46);
        methods.SetProcess("Downloading...60%", true, 0.6f);
        Assert.Null(Panel(46));
    }

    [Fact]
    public void ErrorInfoShowsTheMessageThenHides() {
        MethodManager methods = SingletonMonoBehaviour<MethodManager>.Instance;
        // Shown for 45 frames, then a second message restarts the timer: 45 frames later (90 in
        // all) it is still up with the new text, and 20 more frames hide it. The hide therefore
        // counts from the latest call.
        methods.OpenErrorInfo("Download failed");
        Assert.True(Shown(999));
        Assert.Equal("Download failed", Text(999, "Text"));
        EngineHost.RunFrames(45);
        methods.OpenErrorInfo("Try again");
        EngineHost.RunFrames(45);
        Assert.True(Shown(999));
        Assert.Equal("Try again", Text(999, "Text"));
        EngineHost.RunFrames(20);
        Assert.False(Shown(999));
    }

    [Fact]
    public void NetErrorPlaysItsVoiceAndOpensTheSystemSettings() {
        // Both flags are set before opening so that the net-error panel behaves as it does during
        // reading.
        Singleton<NetManagerModel>.Instance.IsInRead = true;
        TimerObjManager.Instance.IsShowNetError = true;
        Panels.OpenPanel((int)ModuleID.NetErrorUI, false, true, false);
        Assert.Equal("net1", AudioManager.Instance.GetComponent<AudioSource>().clip.name);
        // Confirm hides the panel, clears IsShowNetError and logs an Android call naming
        // GoToSetting.
        Tap(28, "Confirm");
        Assert.False(Shown(28));
        Assert.False(TimerObjManager.Instance.IsShowNetError);
        Assert.Contains(EngineHost.AndroidLog, call => call.Contains("GoToSetting"));
        // The second opening, after Confirm cleared the flag, plays net2 instead of net1.
        Panels.OpenPanel(28, false, true, false);
        Assert.Equal("net2", AudioManager.Instance.GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void RegisterPromptShowsThreeSecondsThenCallsBack() {
        bool called = false;
        // Opens on the top canvas. SetInfo fills the text and stores the callback, which may run
        // only when the panel hides.
        Panels.OpenPanel(69, true, false, false);
        ResManager.GetInstance().GetCompentForID<RegisterPromptView>(69).SetInfo("Welcome!", () => called = true);
        Assert.Equal("Welcome!", Text(69, "Text"));
        // The panel is still shown with the callback pending after 85 frames; by 95 frames it has
        // hidden and the callback has run.
        EngineHost.RunFrames(85);
        Assert.True(Shown(69));
        Assert.False(called);
        EngineHost.RunFrames(10);
        Assert.False(Shown(69));
        Assert.True(called);
    }

    [Fact]
    public void ContactInfoShowsTheCompanyTextAndClosesOnTap() {
        // The C# literal puts a doubled backslash into the JSON, and JSON parsing yields a literal
        // backslash and n. The RunUntil expects a real newline, so the view must turn that
        // two-character sequence into a line break.
        TestApp.Reply(GlobalVars.ABOUTME_URL, "{\"errorcode\":0,\"info\":{\"company_desc\":\"Call us\\\\nany day\"}}");
        Panels.OpenPanel(80, false, true, false);
        TestApp.RunUntil(() => Text(80, "Content") == "Call us\nany day");
        Tap(80, "BGBottom");
        Assert.False(Shown(80));
    }
}
