/*
 * Installs a generated book into the package folder, opens the BookReader scene and reports page
 * p1 as found, then checks what each kind of page node shows and does: texts, images, buttons, hot
 * spots, models and their clips, audio, recording, GIFs, video, timers, events and options. Open
 * writes book.txt with the given node lines nested under page 1 and page 2, along with the
 * pictures, sounds and other files those nodes name. Nodes are reached by tag through the read
 * controller's book tree, and their shown objects through ViewNode.displayObject. Frames advance
 * through EngineHost and TestApp.RunUntil, and taps go through EngineHost.Tap.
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
/// The page nodes (issue 9): a book installed as PackageController leaves it, the "BookReader" scene opened, page 1
/// (holding the nodes) found by the camera, then what the nodes show and do.
/// </summary>
public class PageNodeTests {
    /// <summary>
    /// The book id, which is also the folder name under FileManager.PackagePath that Open writes
    /// into.
    /// </summary>
    const string Id = "pn";

    /// <summary>
    /// Each test ends any reading left over from the test before and unloads its resources. It
    /// makes scene loads build through Scenes.Build, resets the device, gives a fresh UserData, and
    /// turns English reading and group packages off.
    /// </summary>
    public PageNodeTests() {
        TestApp.Fresh();
        ARReadController.Instance.EndRead();
        VoidAR.GetInstance().unloadResource();
        EngineHost.SceneBuilder = Scenes.Build;
        VoidARNative.ResetDevice();
        GlobalVars.UserDatas = new UserData();
        GlobalVars.IsEnglishRead = GlobalVars.IsGroupPackage = false;
    }


    // installs a book whose page 1 holds `page` (its lines one tab deeper each), page 2 `page2`, book-level nodes `book`, and opens page 1
    static void Open(string page, string book = "", string feature = "qualityread", bool bilingual = false, string page2 = "") {
        string dir = Path.Combine(FileManager.PackagePath, Id);
        Directory.CreateDirectory(dir);
        // Indents each non-empty line by two tabs so it sits under a Page line; deeper nesting
        // comes from the tabs the caller already wrote, so a Parallel line followed by a
        // tab-indented UIText ends up two and three tabs deep.
        Func<string, string> Body = nodes => string.Join("", nodes.Split('\n').Where(l => l.Length > 0).Select(l => "\t\t" + l + "\n"));
        string body = Body(page);
        // The book-level line carries the feature, cover, bilingual flag and readMode 0.
        // Book-level nodes follow it, then one section with flag 1000 holding pages p1 and p2.
        File.WriteAllText(Path.Combine(dir, "book.txt"), "#Parallel feature=" + feature + " cover=p1.png isBilingual=" + bilingual + " readMode=0\n" + book +
            "#Section id=1 flag=1000\nPages\n\tPage index=1 key=p1 image=p1.png\n" + body + "\tPage index=2 key=p2 image=p2.png\n" + Body(page2));
        // The pictures are 20x10 (b.png) and 30x30 (o.png), and the sounds last 1 s (a.wav) and 2
        // s (c.wav); the tests tell them apart by these sizes and by clip name.
        File.WriteAllBytes(Path.Combine(dir, "b.png"), new Texture2D(20, 10).EncodeToPNG());
        File.WriteAllBytes(Path.Combine(dir, "o.png"), new Texture2D(30, 30).EncodeToPNG());
        File.WriteAllBytes(Path.Combine(dir, "a.wav"), TestApp.Wav(1));
        File.WriteAllBytes(Path.Combine(dir, "c.wav"), TestApp.Wav(2));
        File.WriteAllBytes(Path.Combine(dir, "g.gif"), new byte[] { 71, 73, 70, 56, 57, 97, 4, 0, 2, 0, 0, 0, 0, 0x2C, 0, 0, 0, 0, 4, 0, 2, 0, 0, 2, 0, 0x3B });
        File.WriteAllText(Path.Combine(dir, "m.bundle"), "#asset m\nm: Animation\n  Body:\n");
        File.WriteAllText(Path.Combine(dir, "v.mp4"), "video");
        GlobalVars.BookId = Id;
        GlobalVars.currReadBook = new BookObject(Id);
        // One Step after LoadScene lets the scene be built; OnFind("p1") reports page 1's key as
        // seen by the camera, and two more frames let its nodes start.
        SceneManager.LoadScene("BookReader");
        EngineHost.Step();
        Pages.OnFind("p1");
        EngineHost.RunFrames(2);
    }

    static ARPagesController Pages => ARPagesController.Instance;
    static AudioSource Audio => Pages.GetAudioSource();
    /// <summary>
    /// Matches by name prefix, so "a" and "c" pick out the clips loaded from a.wav and c.wav.
    /// </summary>
    static bool Playing(string clip) => Audio.isPlaying && Audio.clip != null && Audio.clip.name.StartsWith(clip);
    static Node Tagged(string tag) => ARReadController.Instance.bookTree.GetNodeByTag(tag);
    /// <summary>
    /// The cast to ViewNode limits this to nodes that show an object; once destroyed, that object
    /// compares equal to null, which some tests wait on.
    /// </summary>
    static GameObject Shown(string tag) => (Tagged(tag) as ViewNode).displayObject;
    static GameObject Panel(int id) => ResManager.GetInstance().GetGameObject(id);
    static void Tap(string tag) => EngineHost.Tap(Shown(tag));
    /// <summary>
    /// Pictures load after the node starts, so this waits for the sprite before returning it.
    /// </summary>
    static Sprite Picture(string tag) {
        TestApp.RunUntil(() => Shown(tag).GetComponent<Image>().sprite != null);
        return Shown(tag).GetComponent<Image>().sprite;
    }

    [Fact]
    public void UITextShowsItsTextUntilThePageResets() {
        // The node text holds &nbsp; and a literal backslash-n, which show as a space and a line
        // break; y=20 lands at -20 because y counts downward.
        Open("UIText text=Hi&nbsp;there\\nyou x=10 y=20 fontSize=40 tag=t");
        Text text = Shown("t").GetComponent<Text>();
        Assert.Equal("Hi there\nyou", text.text);
        Assert.Equal((40, new Vector2(10, -20), 100f), (text.fontSize, text.rectTransform.anchoredPosition, text.rectTransform.rect.height));
        Assert.Same(Pages.transform, text.transform.parent);
        // Leaving for page 2 and finding p1 again rebuilds the page, so one Text remains rather
        // than a second copy.
        Pages.ReadPage(2, true);
        Pages.OnFind("p1");         // read again: the page starts anew
        EngineHost.RunFrames(2);
        Assert.Single(Pages.GetComponentsInChildren<Text>());
    }

    [Fact]
    public void UIImagePlacesTheBooksPictureWithItsEffects() {
        // Image a uses plain settings, b waits for its start fade (mode=1) and then loops between
        // scale 1.5 and 1, and c has depth 1 and an end fade.
        Open("Parallel\n\tPlayAudio src=a.wav tag=main\n" +
             "\tUIImage src=b.png x=5 y=6 scale=2 alpha=0.5 depth=3 gray=0.3 tag=a\n" +
             "\tUIImage src=b.png mode=1 startEffect=A,1,0.5 loopConfig=S,1.5,0.2|S,1,0.2 tag=b\n" +
             "\tUIImage src=o.png depth=1 startEffect=S,1,0.1 endEffect=A,0,0.5 tag=c\n");
        Image a = Shown("a").GetComponent<Image>();
        Assert.Equal((20f, 10f), (Picture("a").rect.width, a.sprite.rect.height));
        Assert.Equal((new Vector2(5, -6), new Vector3(2, 2, 2), 0.5f), (a.rectTransform.anchoredPosition, a.rectTransform.localScale, a.color.a));
        Assert.Equal(0.3f, a.material.GetFloat("_GrayFactor"));
        Picture("c");                                              // depth: the depth material's queue, not the plain images' material
        // A depth material takes queue 2000 plus its depth, so depth 1 gives 2001 while b, with no
        // depth, keeps 2000; the next test shows depth 3 at 2003.
        Assert.Equal(("UIDepthMaterial", 2001, 2000), (Shown("c").GetComponent<Image>().material.name, Shown("c").GetComponent<Image>().material.renderQueue, Shown("b").GetComponent<Image>().material.renderQueue));
        Assert.Equal(Status.Success, Tagged("a").getStatus());     // mode 0: done at once
        Assert.Equal(Status.Running, Tagged("b").getStatus());     // mode 1: after its start effect
        TestApp.RunUntil(() => Tagged("b").getStatus() == Status.Success);
        Assert.Equal(1f, Shown("b").GetComponent<Image>().color.a);
        // Samples twelve single steps; any scale above 1.2 shows the loop reaching its 1.5 step.
        Assert.Contains(Enumerable.Range(0, 12).Select(i => { EngineHost.Step(); return Shown("b").transform.localScale.x; }), s => s > 1.2f);   // loops
        (Tagged("b") as IReadDisabled).SetDisabled(true);
        Assert.Equal(GlobalVars.DisabledColor, Shown("b").GetComponent<Image>().color);

        // the main audio ends: the others stop, the one with an end effect fades out first
        GameObject c = Shown("c");
        // Image a, which has no end effect, is destroyed while c's alpha is already below 1; c is
        // destroyed after it.
        TestApp.RunUntil(() => Shown("a") == null);
        Assert.True(c != null && c.GetComponent<Image>().color.a < 1f);
        TestApp.RunUntil(() => c == null);
    }

    [Fact]
    public void UIImagesOfOtherDepthsKeepTheirOwnDrawOrder() {
        Open("Parallel\n\tUIImage src=b.png depth=1 tag=a\n\tUIImage src=o.png depth=3 tag=b\n");
        Picture("a");
        Picture("b");
        Assert.Equal((2001, 2003), (Shown("a").GetComponent<Image>().material.renderQueue, Shown("b").GetComponent<Image>().material.renderQueue));
    }

    [Fact]
    public void UIButtonRunsItsMethodOrEventAndPlaysItsAudio() {
        // exit calls a method and plays a.wav, go switches on the book-level Event ev that plays
        // c.wav, off has mode=1, and ret names a picture outside the package.
        Open("Parallel\n\tUIButton src=b.png inPackage=1 onClick=Exit audio=a.wav tag=exit\n\tUIButton src=b.png inPackage=1 onClick=ev tag=go\n" +
             "\tUIButton src=b.png inPackage=1 mode=1 tag=off\n\tUIButton src=images/Return.png tag=ret\n",
             "Event tag=ev\n\tPlayAudio src=c.wav\n");
        Picture("off");
        Picture("ret");
        Assert.True(Shown("off").GetComponent<Button>().interactable);
        // ret stays inactive even after its picture has loaded.
        Assert.False(Shown("ret").activeSelf);
        Tap("exit");
        EngineHost.Step();
        Assert.Equal(Status.Success, Tagged("exit").getStatus());
        TestApp.RunUntil(() => Playing("a"));
        Tap("go");
        Assert.True((Tagged("ev") as BookReader.Event).GetActive());
        TestApp.RunUntil(() => Playing("c"));
        // set disabled before its picture came (a Select does): not interactable
        Pages.ReadPage(2, true);
        (Tagged("off") as IReadDisabled).SetDisabled(true);
        // Page 1 is found again with off already disabled, and when its picture loads afterwards
        // the button still comes up not interactable.
        Pages.OnFind("p1");
        EngineHost.Step();
        Picture("off");
        Assert.False(Shown("off").GetComponent<Button>().interactable);
    }

    [Fact]
    public void SwitchButtonSwapsItsChildrenAndPictures() {
        // The two picture widths, 20 for b.png and 30 for o.png, show which picture the switch
        // holds; each tap also swaps which child text is shown.
        Open("SwitchButton src=b.png other=o.png tag=s\n\tUIText text=one\n\tUIText text=two\n");
        Func<string> shown = () => string.Join(",", Pages.GetComponentsInChildren<Text>().Select(t => t.text));
        Func<float> width = () => Shown("s").GetComponent<Image>().sprite.rect.width;
        Assert.Equal((20f, "one"), (Picture("s").rect.width, shown()));
        Tap("s");
        TestApp.RunUntil(() => width() == 30f);
        Assert.Equal("two", shown());
        Tap("s");
        TestApp.RunUntil(() => width() == 20f);
        Assert.Equal("one", shown());
    }

    [Fact]
    public void ARButtonHotSpotsRunTheirChildrenThenTellTheGroup() {
        // Two hot spots sit under a Group: a is an area with no picture, while b has a picture and
        // kind=1; each plays its own sound.
        Open("Group mode=0\n\tARButton key=k1 x=10 y=20 width=100 height=50 tag=a\n\t\tPlayAudio src=a.wav\n" +
             "\tARButton key=k2 src=b.png kind=1 width=30 height=30 tag=b\n\t\tPlayAudio src=c.wav\n");
        GameObject hot = Shown("a");
        // x and y go to anchoredPosition with y negated, and width and height go to sizeDelta.
        Assert.Equal((new Vector2(10, -20), new Vector2(100, 50)), (hot.GetComponent<RectTransform>().anchoredPosition, hot.GetComponent<RectTransform>().sizeDelta));
        ARReadController.Instance.ARDisabled = true;
        EngineHost.Tap(hot);
        EngineHost.Step();
        Assert.False(Audio.isPlaying);                  // AR disabled: taps ignored
        ARReadController.Instance.ARDisabled = false;
        EngineHost.Tap(hot);
        TestApp.RunUntil(() => Playing("a"));
        EngineHost.RunFrames(10);
        // The audio time after this tap is later than before it, so the tap did not restart the
        // clip.
        float t = Audio.time;
        EngineHost.Tap(hot);                            // selected: disabled, a tap changes nothing
        EngineHost.Step();
        Assert.True(Audio.time > t);
        Tap("b");                                       // another: the first resets; kind 1 hides itself
        Assert.False(Shown("b").activeSelf);
        TestApp.RunUntil(() => Playing("c"));
        TestApp.RunUntil(() => Tagged("b").getStatus() == Status.Success);
        // Page 1 is not yet complete after b ends; tapping a again, now that it has been reset,
        // completes it.
        Assert.False(Singleton<PageNumModel>.Instance.CompleteState(1));   // a has not run to its end
        EngineHost.Tap(hot);
        TestApp.RunUntil(() => Singleton<PageNumModel>.Instance.CompleteState(1));
    }

    [Fact]
    public void Animation3DLoadsItsModelFromPrefabBundleOrScene() {
        // A prefab text file under the test output's Resources folder, removed once Open has
        // loaded it.
        string prefab = Path.Combine(AppContext.BaseDirectory, "Resources", "PageNodeTestModel.prefab");
        File.WriteAllText(prefab, "PageNodeTestModel:\n  Body: Animation\n");
        try {
            Open("Parallel\n\tAnimation3D src=PageNodeTestModel x=1 y=2 z=3 rotation=0,90,0 scale=2,2,2 layer=UI visible=0 tag=p\n" +
                 "\tAnimation3D src=m.bundle inPackage=1 playMode=end tag=m\n\tAnimation3D tag=DaYanLu layer=UI\n");
        } finally {
            File.Delete(prefab);
        }
        Transform p = Shown("p").transform;
        Assert.Equal((new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0), new Vector3(2, 2, 2)), (p.localPosition, p.localRotation, p.localScale));
        // layer=UI puts layer 5 on the model and on its Body child, and visible=0 leaves the model
        // inactive.
        Assert.Equal((5, 5, false), (p.gameObject.layer, p.Find("Body").gameObject.layer, p.gameObject.activeSelf));
        Assert.NotNull((Tagged("p") as Animation3D).anim);
        TestApp.RunUntil(() => Tagged("m").getStatus() == Status.Success);   // loaded, its animation not playing: ended
        Assert.NotNull((Tagged("m") as Animation3D).anim);
        // With no src, the node takes the object named DaYanLu, and layer=UI moves its animation
        // to layer 5.
        Animation3D mascot = Tagged("DaYanLu") as Animation3D;
        Assert.Equal(("DaYanLu", 5), (mascot.displayObject.name, mascot.anim.gameObject.layer));
        Pages.ReadPage(2, true);                         // the page's copies go, the scene's mascot stays
        EngineHost.Step();
        Assert.NotNull(GameObject.FindWithTag("DaYanLu"));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Animation>(), a => a.transform.parent.name == "DaYanLu");
    }

    [Fact]
    public void PlayAnimationPlaysTheMascotClipWithItsAudio() {
        // hide hides the mascot, play plays the success clip with c.wav, and none refers to a tag
        // that has no model.
        Open("Parallel\n\tAnimation3D tag=DaYanLu\n\tPlayAnimation reftag=DaYanLu visible=0 tag=hide\n\tPlayAnimation reftag=DaYanLu clip=success audio=c.wav tag=play\n" +
             "\tPlayAnimation reftag=none clip=fail tag=none\n");
        Animation anim = (Tagged("DaYanLu") as Animation3D).anim;
        Assert.True(anim.IsPlaying(GlobalVars.DAYANLU_SUCCESS));
        Assert.True(Shown("DaYanLu").activeSelf);          // no clip hid it, a clip shows it again
        TestApp.RunUntil(() => Playing("c"));
        // So play's status waits for its audio as well as its clip.
        EngineHost.RunFrames(40);                         // the clip (1 s) is over, the audio (2 s) not
        Assert.Equal(Status.Running, Tagged("play").getStatus());
        TestApp.RunUntil(() => Tagged("play").getStatus() == Status.Success);
        Assert.Equal(Status.Running, Tagged("none").getStatus());       // no model: it waits
        // readMode 1: leaving plays the end clip
        GlobalVars.currReadBook.readMode = 1;
        (Tagged("play") as PlayAnimation).endClip = GlobalVars.DAYANLU_PUTDOWN;
        // Destroy is how a node is left; the end clip was set directly on the node for this check.
        Tagged("play").Destroy();
        Assert.True(anim.IsPlaying(GlobalVars.DAYANLU_PUTDOWN));
    }

    [Fact]
    public void LeavingInReadMode1PlaysTheEndClipWithoutAClipAndTakesOffANodeWithoutOne() {
        // end has only an end clip, while play has a clip and a child text but no end clip.
        Open("Parallel\n\tAnimation3D tag=DaYanLu\n\tPlayAnimation reftag=DaYanLu endClip=putdown tag=end\n\tPlayAnimation reftag=DaYanLu clip=success tag=play\n\t\tUIText text=hi\n");
        // Waits until the child text is up, so its removal below shows play leaving together with
        // its children.
        TestApp.RunUntil(() => Pages.GetComponentsInChildren<Text>().Length == 1);
        GlobalVars.currReadBook.readMode = 1;
        Tagged("end").Destroy();                          // no clip of its own: the model still plays its end clip
        Assert.True((Tagged("DaYanLu") as Animation3D).anim.IsPlaying("putdown"));
        Tagged("play").Destroy();                         // no end clip: it goes at once, with its children
        EngineHost.Step();
        Assert.Empty(Pages.GetComponentsInChildren<Text>());
    }

    [Fact]
    public void EachMascotPagePlaysItsOwnModelAndLeavingEndsReadMode1() {
        // Both pages get the same mascot nodes, with an end clip and endDelay=1.
        const string mascot = "Parallel\n\tAnimation3D tag=DaYanLu\n\tPlayAnimation reftag=DaYanLu clip=success endClip=putdown endDelay=1\n";
        Open(mascot, page2: mascot);
        GlobalVars.currReadBook.readMode = 1;
        // Leaving page 1 in readMode 1 logs no errors, and page 2's own DaYanLu, found in
        // pageTree, plays success.
        Pages.ReadPage(2, true);                          // page 1 left: its model goes with it
        EngineHost.RunFrames(2);
        Assert.Empty(EngineHost.Errors);
        Assert.True((Pages.pageTree.GetNodeByTag("DaYanLu") as Animation3D).anim.IsPlaying(GlobalVars.DAYANLU_SUCCESS));
        // readMode goes back to 0 on its own after the page is left.
        TestApp.RunUntil(() => GlobalVars.currReadBook.readMode == 0);
    }

    [Fact]
    public void AudioPlayerNarratesThenOffersReplayAndChoice() {
        // AudioPlayer plays a.wav and then shows replay and more; flag=1001 is the step it
        // reports, and the book-level pageturn event is what it switches off while more runs.
        Open("AudioPlayer src=a.wav timeOut=1 flag=1001 tag=ap\n\tUIButton src=b.png inPackage=1 tag=replay\n\tUIButton src=o.png inPackage=1 tag=more\n\t\tPlayAudio src=c.wav\n",
             "Event tag=pageturn\n\tNode\n");
        int step = 0;
        // Keeps the data of the latest STEP_COMPLETE event.
        ARReadController.Instance.OnReadEvent += (e, d) => { if (e == ReadEvent.STEP_COMPLETE) step = d; };
        // The narration alone completes page 1 and reports step 1001.
        TestApp.RunUntil(() => Singleton<PageNumModel>.Instance.CompleteState(1));
        Assert.Equal(1001, step);
        ARReadController.Instance.ReadEventActive(GlobalVars.EVENT_PAGETURN, true);
        TestApp.RunUntil(() => Shown("more") != null);
        Tap("more");
        Assert.False((Tagged("pageturn") as BookReader.Event).GetActive());     // page turns off meanwhile
        TestApp.RunUntil(() => Playing("c"));
        Tap("replay");
        TestApp.RunUntil(() => Playing("a"));
        TestApp.RunUntil(() => Tagged("ap").getStatus() == Status.Success, 5);  // timeOut s after
        // pageturn is switched back on once the AudioPlayer ends.
        Assert.True((Tagged("pageturn") as BookReader.Event).GetActive());
    }

    [Fact]
    public void PlayAudioPlaysTheLanguagesClipAndAudioBooksOnTheBar() {
        // cnsrc is chosen over src for a bilingual book while English reading is off, as the
        // constructor set it.
        Open("PlayAudio src=a.wav cnsrc=c.wav tag=pa\n", bilingual: true);
        TestApp.RunUntil(() => Playing("c"));             // Chinese reading of a bilingual book
        TestApp.RunUntil(() => Tagged("pa").getStatus() == Status.Success);
        Assert.True(GlobalVars.IsNormalEnd);

        // A second book in the same test: state is reset and reading ended before Open writes the
        // book and opens it again.
        TestApp.Fresh();
        ARReadController.Instance.EndRead();
        Open("PlayAudio src=c.wav tag=pa\n", feature: GlobalVars.AUDIOREAD);
        // An AUDIOREAD book shows panel 71, the player bar, with its Pause and Play buttons.
        TestApp.RunUntil(() => Panel(71) != null && Panel(71).activeInHierarchy && Playing("c"));
        Transform bar = Panel(71).transform;
        bar.Find("Pause").GetComponent<Button>().onClick.Invoke();
        Assert.False(Audio.isPlaying);
        (Tagged("pa") as PlayAudio).playerController.Seek = 1.5f;
        bar.Find("Play").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1.5f, Audio.time, 2);
        TestApp.RunUntil(() => Tagged("pa").getStatus() == Status.Success, 2);
    }

    [Fact]
    public void AudioRecordLeftWhileRecordingEndsTheMicrophone() {
        Open("AudioRecord src=a.wav\n");
        TestApp.RunUntil(() => Microphone.IsRecording(null));      // after its narration
        Pages.ReadPage(2, true);
        // Leaving the page stops the microphone at once, with no frame stepped.
        Assert.False(Microphone.IsRecording(null));
    }

    [Fact]
    public void PlayGifPlaysTheBooksGif() {
        Open("PlayGif src=g.gif x=3 y=4 tag=g\n");
        RawImage raw = Shown("g").GetComponent<RawImage>();
        TestApp.RunUntil(() => raw.texture != null);
        Assert.Equal((4, 2), (raw.texture.width, raw.texture.height));
        Assert.Equal(UniGifTexture.State.Playing, raw.GetComponent<UniGifTexture>().nowState);
        // x and y place the RawImage as they do for other nodes, with y negated.
        Assert.Equal(new Vector2(3, -4), raw.rectTransform.anchoredPosition);
    }

    [Fact]
    public void PlayVideoPlaysOnPanel4UntilSkipOrEnd() {
        // A video node with a 2 s skip delay, step flag 1002, and fades at its start and end.
        Open("Parallel\n\tPlayVideo src=v.mp4 skiptime=2 flag=1002 startEffect=A,1,0.5 endEffect=A,0,0.5 tag=v\n");
        int step = 0;
        ARReadController.Instance.OnReadEvent += (e, d) => { if (e == ReadEvent.STEP_COMPLETE) step = d; };
        Transform view = Panel(4).transform;
        // The player is given the file's path inside the package folder.
        Assert.EndsWith(Path.Combine(Id, "v.mp4"), PlayVideoView.Instance.videoPlayer.url);
        // Simulates the player becoming ready with a 640x320 frame.
        Assert.Equal(1, VoidVideoPlayer.SimulateReady(640, 320, 10000));
        EngineHost.RunFrames(20);
        Assert.False(view.Find("SkipBtn").gameObject.activeSelf);
        Assert.True(view.Find("TopBG").GetComponent<Image>().color.a == 1f);      // faded in
        TestApp.RunUntil(() => view.Find("SkipBtn").gameObject.activeSelf);       // after skiptime s
        EngineHost.Tap(view.Find("SkipBtn").gameObject);
        EngineHost.RunFrames(5);
        Assert.True(view.Find("TopBG").GetComponent<Image>().color.a < 1f);        // fading out
        // Skipping runs the end fade, then reports step 1002, succeeds and closes panel 4.
        TestApp.RunUntil(() => step == 1002);
        Assert.Equal(Status.Success, Tagged("v").getStatus());
        Assert.False(Panel(4) != null && Panel(4).activeInHierarchy);

        // the video's END ends it too; PlayVideo(path, skip, cb) (ReadTreeModel) calls back at END
        bool ended = false;
        Singleton<PanelManager>.Instance.OpenPanel(4, true);
        // Called directly with skip 0; SimulateEnd then runs the callback with no frame stepped.
        PlayVideoView.Instance.PlayVideo("/tmp/x.mp4", 0, () => ended = true, true);
        VoidVideoPlayer.SimulateReady(640, 320, 0);
        VoidVideoPlayer.SimulateEnd();
        Assert.True(ended);
    }

    [Fact]
    public void PlayVideoFitsATallVideoToTheScreenAndEndsAfterAnyEndEffect() {
        Open("PlayVideo src=v.mp4 skiptime=2 endEffect=S,1,0.5 tag=v\n");
        VoidVideoPlayer.SimulateReady(320, 640, 10000);
        // A 320x640 video is fitted by height: it is 1920 high, so 320 × 1920 / 640 = 960 wide.
        Assert.Equal(new Vector2(960, 1920), Panel(4).transform.Find("RawImage").GetComponent<RawImage>().rectTransform.sizeDelta);   // the 1080x1920 screen's height
        // Ending the video still lets the S end effect run before the node succeeds.
        VoidVideoPlayer.SimulateEnd();
        TestApp.RunUntil(() => Tagged("v").getStatus() == Status.Success);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(0)]
    public void TimerRunsItsChildrenOnceOnThenAgainAfterItsTimeout(int mode) {
        // The Timer is book-level and is started by the button's onClick; its timeout is 1 s and
        // its child plays a.wav.
        Open("UIButton src=b.png inPackage=1 onClick=hint tag=b\n", "Timer tag=hint timeout=1 mode=" + mode + "\n\tPlayAudio src=a.wav\n");
        EngineHost.RunFrames(40);
        Assert.False(Audio.isPlaying);                    // off until switched on
        Tap("b");
        EngineHost.RunFrames(12);
        Assert.Equal(mode == 1, ((BookReader.Timer)Tagged("hint")).isRun);    // mode 0: after timeout s
        TestApp.RunUntil(() => Playing("a"));
        TestApp.RunUntil(() => !Audio.isPlaying);
        EngineHost.RunFrames(10);
        Assert.False(Audio.isPlaying);                    // waits again
        // After a further timeout the audio plays again, so the timer repeats.
        TestApp.RunUntil(() => Playing("a"));
    }

    [Fact]
    public void EventSleepsUntilItsTagIsOnThenRunsOnce() {
        // The button switches on the book-level Event ev, whose child plays a.wav.
        Open("UIButton src=b.png inPackage=1 onClick=ev tag=b\n", "Event tag=ev\n\tPlayAudio src=a.wav\n");
        var ev = (BookReader.Event)Tagged("ev");
        EngineHost.RunFrames(40);
        Assert.False(Audio.isPlaying);
        Tap("b");
        TestApp.RunUntil(() => Playing("a"));
        // After one run the event switches itself off and its sound stops.
        TestApp.RunUntil(() => !ev.GetActive());
        Assert.False(Audio.isPlaying);
        Tap("b");                                          // on again: runs again
        TestApp.RunUntil(() => Playing("a"));
    }

    [Fact]
    public void EventContentShowsOptionsUntilTheGuideOnesAreVisited() {
        // EventContent names event ex; its EventSelect has guide option o1 and option o2, each
        // playing its own sound.
        Open("Parallel\n\tEventContent eventName=ex\n\tEvent tag=ex\n\t\tEventSelect guildTag=o1\n" +
             "\t\t\tEventOpention src=b.png tag=o1 x=10 y=10\n\t\t\t\tPlayAudio src=a.wav\n" +
             "\t\t\tEventOpention src=o.png tag=o2 x=50 y=10\n\t\t\t\tPlayAudio src=c.wav\n");
        int step = 0;
        ARReadController.Instance.OnReadEvent += (e, d) => { if (e == ReadEvent.STEP_COMPLETE) step = d; };
        // EventContent records its eventName on the pages controller.
        Assert.Equal("ex", Pages.LastEventName);
        EngineHost.RunFrames(2);
        Assert.False(Shown("o1").activeSelf);            // hidden until a game is over
        // Entering a game and then leaving it, one frame each, is what brings the options up.
        ARReadController.Instance.IsEnterGame = true;
        EngineHost.Step();
        ARReadController.Instance.IsEnterGame = false;
        EngineHost.Step();
        Assert.True(Shown("o1").activeSelf && Shown("o2").activeSelf);
        Assert.Single(Pages.transform.Cast<Transform>(), t => t.name == "guildImg" && t.gameObject.activeSelf);   // glow: o1 only
        Tap("o2");
        Assert.False(Shown("o1").activeSelf);            // the rest hidden meanwhile
        TestApp.RunUntil(() => Playing("c"));
        TestApp.RunUntil(() => Shown("o1").activeSelf);  // all back, o2 with a tick
        // CheckEventOpentionState takes a page number and an option tag; o2 is now recorded as
        // visited on page 1.
        Assert.True(ARReadController.Instance.CheckEventOpentionState(1, "o2"));
        Assert.Equal(0, step);                           // the guide option not yet visited
        Tap("o2");                                       // a second tap: its children run again
        Assert.False(Shown("o1").activeSelf);
        TestApp.RunUntil(() => Playing("c"));
        TestApp.RunUntil(() => Shown("o1").activeSelf);
        Tap("o1");
        // 1000 is the flag on the Section line that Open writes.
        TestApp.RunUntil(() => step == 1000);
        Assert.True(ARReadController.Instance.CheckEventOpentionState(1, "o1"));
        // Visits are kept per page, so page 2 has none for o1.
        Assert.False(ARReadController.Instance.CheckEventOpentionState(2, "o1"));
    }

    [Fact]
    public void OptionsStartedBeforeTheGuideWasOnShowAgain() {
        Open("Parallel\n\tUIButton src=b.png inPackage=1 onClick=ex tag=b\n\tEvent tag=ex\n\t\tEventSelect guildTag=o1\n\t\t\tEventOpention src=o.png tag=o1\n");
        Picture("b");
        Tap("b");                                          // no EventContent: no guide when the option starts
        EngineHost.RunFrames(2);
        // IsRightEvent is set by hand before the game is entered and left, and o1 comes back with
        // no errors logged.
        ARReadController.Instance.IsRightEvent = true;
        ARReadController.Instance.IsEnterGame = true;
        EngineHost.Step();
        ARReadController.Instance.IsEnterGame = false;
        EngineHost.Step();
        Assert.Empty(EngineHost.Errors);
        Assert.True(Shown("o1").activeSelf);
    }

    [Fact]
    public void FramedOptionsPlayTheirClickEffect() {
        // Both kinds of option carry a frameSrc; ClickEffect must grow each of them above scale
        // 1.2.
        Open("Parallel\n\tOptionButton src=b.png frameSrc=o.png,100,100 tag=1\n\tEventOpention src=b.png frameSrc=o.png,100,100 tag=2\n");
        foreach (string tag in new[] { "1", "2" }) {
            (Tagged(tag) as IInputEffect).ClickEffect();      // as PKSelect marks the right answer
            TestApp.RunUntil(() => Shown(tag).transform.localScale.x > 1.2f);
        }
    }

    [Fact]
    public void OptionsLeftInReadMode1WithoutAnEndEffectGo() {
        // EventContent puts a guildImg on the page; both options are then left in readMode 1 with
        // no end effect.
        Open("Parallel\n\tEventContent eventName=ex\n\tOptionButton src=b.png delay=0 tag=1\n\tEventOpention src=o.png tag=2\n");
        Assert.Contains(Pages.transform.Cast<Transform>(), t => t.name == "guildImg");
        GlobalVars.currReadBook.readMode = 1;
        Tagged("1").Destroy();
        Tagged("2").Destroy();
        EngineHost.Step();
        Assert.Equal((null, null), (Shown("1"), Shown("2")));
        Assert.DoesNotContain(Pages.transform.Cast<Transform>(), t => t.name == "guildImg" || t.name == "rightImg");
        // Leaving also clears the controller's IsRightEvent.
        Assert.False(ARReadController.Instance.IsRightEvent);
    }

    [Fact]
    public void MissingPicturesEventsAndModelsLeaveThePageRunning() {
        // Each node misses something: a picture that is not there, an onClick naming no event, and
        // a bundle absent from the package.
        Open("Parallel\n\tUIImage src=none.png mode=1 startEffect=A,1,0.2 tag=i\n\tUIButton src=b.png inPackage=1 onClick=noevent tag=b\n" +
             "\tAnimation3D src=m2.bundle inPackage=1 playMode=end tag=m\n\tUIText text=ok\n");
        TestApp.RunUntil(() => Tagged("i").getStatus() == Status.Success);   // no picture: its effect still runs
        Assert.Null(Shown("i").GetComponent<Image>().sprite);
        Picture("b");
        Tap("b");                                          // no such event: nothing
        EngineHost.RunFrames(10);
        Assert.Equal(Status.Running, Tagged("m").getStatus());             // no bundle: no model
        // Asking the read controller for an unknown prefab or animation tag returns null.
        Assert.Null(ARReadController.Instance.AddPrefabObject("none", null));
        Assert.Null(ARReadController.Instance.AddAnimationByTag("none", null));
        Assert.Empty(EngineHost.Errors);
    }
}
