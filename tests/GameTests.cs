/*
 * Drives each game node of the reader end to end through the engine's test host. Every test writes
 * a book whose page 1 holds one game, with the image, audio and PK sound files beside it. It then
 * loads the BookReader scene and fires recognition of page p1. Play goes through EngineHost taps,
 * drags and key presses, while Until pumps frames under a time limit as audio and animations run.
 * Two instance fields hold what ARReadController reports: each score event's name, pass flag and
 * data, and the data of the latest STEP_COMPLETE event. Assertions read node status, shown
 * GameObjects and panels fetched by numeric id from ResManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BookReader;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The reader games (issue 10): a book installed as PackageController leaves it, the "BookReader" scene opened and
/// page 1 (holding the game) found; the child plays it by taps, drags, keys; its score events and step are checked.
/// </summary>
public class GameTests {
    /// <summary>
    /// Folder name under FileManager.PackagePath and the value put in GlobalVars.BookId, so the
    /// book written here is the one the scene reads.
    /// </summary>
    const string Id = "gm";
    /// <summary>
    /// Filled by the OnPlayScoreEvent handler subscribed in Open, one entry per score event in
    /// arrival order; the event's second argument is dropped. xUnit builds a new instance for each
    /// test, so the list starts empty every time.
    /// </summary>
    readonly List<(string name, bool pass, string data)> scores = new List<(string, bool, string)>();
    /// <summary>
    /// Data of the latest STEP_COMPLETE read event, which the games here report as their flag=1001;
    /// tests wait on it and reset it to 0 before a replay.
    /// </summary>
    int step;

    /// <summary>
    /// Runs before each test to reset shared statics left by an earlier one: it ends any read,
    /// unloads resources, installs Scenes.Build as the scene builder, resets the device and clears
    /// user data, the reading flags and the PKModel init flag.
    /// </summary>
    public GameTests() {
        TestApp.Fresh();
        ARReadController.Instance.EndRead();
        VoidAR.GetInstance().unloadResource();
        EngineHost.SceneBuilder = Scenes.Build;
        VoidARNative.ResetDevice();
        GlobalVars.UserDatas = new UserData();
        GlobalVars.IsEnglishRead = GlobalVars.IsGroupPackage = false;
        // The PK tests assert IsInit is false once a PK page ends, so each test starts from that
        // state.
        Singleton<PKModel>.Instance.IsInit = false;
    }


    // installs a book whose page 1 holds `page` (lines one tab deeper each) and book-level nodes `book`, opens page 1
    void Open(string page, string book = "") {
        string dir = Path.Combine(FileManager.PackagePath, Id);
        Directory.CreateDirectory(dir);
        // Drops empty lines and indents the rest two tabs so they nest under the Page node; e.g.
        // "Select answer=1\n\tOptionButton ..." becomes two lines at depths 2 and 3.
        string body = string.Join("", page.Split('\n').Where(l => l.Length > 0).Select(l => "\t\t" + l + "\n"));
        // A Parallel root, then the optional book-level nodes (the Event nodes named by onSuccess,
        // onFail and onPass), then section 1 with flag 1000 holding page 1 keyed p1.
        File.WriteAllText(Path.Combine(dir, "book.txt"), "#Parallel feature=qualityread cover=p1.png readMode=0\n" + book +
            "#Section id=1 flag=1000\nPages\n\tPage index=1 key=p1 image=p1.png\n" + body);
        // PNGs the books name by file: b and o at 100x100, k at 40x40.
        foreach (var (name, w, h) in new[] { ("b", 100, 100), ("o", 100, 100), ("k", 40, 40) })
            File.WriteAllBytes(Path.Combine(dir, name + ".png"), new Texture2D(w, h).EncodeToPNG());
        // Clips with lengths in seconds as passed to TestApp.Wav; title.mp3 is the clip the
        // DragCard test waits on before a drag.
        foreach (var (name, s) in new[] { ("a.wav", 1f), ("c.wav", 2f), ("w.wav", 0.5f), ("title.mp3", 0.5f) })
            File.WriteAllBytes(Path.Combine(dir, name), TestApp.Wav(s));
        // Each PK cue gets a 0.3 s clip; the PK tests wait on several of them by name, such as
        // dayanattack, monsattack, lastwin and time.
        foreach (string pk in new[] { "pkStart", "selectStart", "please", "curright", "monsterFail", "curwrong", "dayanluFail", "lastwin",
                 "lastmonfail", "lastresult", "lastmonwin", "lastdayanfail", "lastdayanping", "lastmonping", "fireworks", "time", "scoredown",
                 "scoreup", "dayanattack", "monsattack" })
            File.WriteAllBytes(Path.Combine(dir, pk + ".mp3"), TestApp.Wav(0.3f));
        // Text asset named mon, the value of monsterName in the PKSelect nodes.
        File.WriteAllText(Path.Combine(dir, "mon"), "#asset mon\nmon: SkeletonGraphic\n");
        GlobalVars.BookId = Id;
        GlobalVars.currReadBook = new BookObject(Id);
        SceneManager.LoadScene("BookReader");
        // One engine step so the loaded scene is in place before its controllers are subscribed
        // to.
        EngineHost.Step();
        // Subscribed before OnFind, so every event from the game's start onward is captured.
        ARReadController.Instance.OnPlayScoreEvent += (n, t, p, d) => scores.Add((n, p, d));
        ARReadController.Instance.OnReadEvent += (e, d) => { if (e == ReadEvent.STEP_COMPLETE) step = d; };
        // Simulates recognition of the page keyed p1, which starts its game; the two frames after
        // it let the game set itself up.
        Pages.OnFind("p1");
        EngineHost.RunFrames(2);
    }

    static ARPagesController Pages => ARPagesController.Instance;
    static AudioSource Audio => Pages.GetAudioSource();
    /// <summary>
    /// True only while the shared page AudioSource plays a clip of that name, so a wait must catch
    /// a clip while it is still playing.
    /// </summary>
    static bool Playing(string clip) => Audio.isPlaying && Audio.clip != null && Audio.clip.name == clip;
    /// <summary>
    /// Searches the whole bookTree, so it finds book-level Event nodes as well as page nodes.
    /// </summary>
    static Node Tagged(string tag) => ARReadController.Instance.bookTree.GetNodeByTag(tag);
    /// <summary>
    /// The page's root node is the game itself, since each page body here has a single top-level
    /// node.
    /// </summary>
    static Node Game => Pages.pageTree.rootNode;
    /// <summary>
    /// Tests compare the result with null, which holds both when displayObject is unset and,
    /// through Unity's equality, once the object has been destroyed.
    /// </summary>
    static GameObject Shown(Node node) => (node as ViewNode).displayObject;
    static GameObject Shown(string tag) => Shown(Tagged(tag));
    /// <summary>
    /// The null-conditional leaves an unloaded panel as null instead of throwing.
    /// </summary>
    static Transform Panel(int id) => ResManager.GetInstance().GetGameObject(id)?.transform;
    /// <summary>
    /// Int overload: true only when the panel exists and is active in the hierarchy; unrelated to
    /// the instance Open that installs a book.
    /// </summary>
    static bool Open(int id) => Panel(id) != null && Panel(id).gameObject.activeInHierarchy;
    /// <summary>
    /// Pumps frames through TestApp.RunUntil until done holds, with a limit of s seconds, 10 by
    /// default.
    /// </summary>
    static void Until(Func<bool> done, float s = 10) => TestApp.RunUntil(done, s);
    /// <summary>
    /// World-space offset from one object to another, used as a drag vector that carries the first
    /// onto the second.
    /// </summary>
    static Vector2 To(GameObject from, GameObject to) => (Vector2)(to.transform.position - from.transform.position);

    /// <summary>
    /// Option tag 1, the answer in the Select tests, has a PlayAudio child a.wav and tag 2 has
    /// none; both appear after delay=1.
    /// </summary>
    const string Options = "\tOptionButton src=b.png tag=1 delay=1 x=100 y=100\n\t\tPlayAudio src=a.wav\n\tOptionButton src=o.png tag=2 delay=1 x=300 y=100\n";

    [Fact]
    public void SelectShowsOptionsThenTheRightOneRunsOnSuccess() {
        Open("Select answer=1 onSuccess=ok onFail=bad flag=1001 tag=s\n" + Options, "Event tag=ok\n\tPlayAudio src=c.wav\nEvent tag=bad\n\tPlayAudio src=w.wav\n");
        GameObject right = Shown("1");
        Assert.False(right.activeSelf);                                   // shown after delay s
        Until(() => right.activeSelf);
        EngineHost.Tap(right);
        // Exactly one score, pass true with data "1", is already recorded at the tap, before any
        // audio plays.
        Assert.Equal(("Select", true, "1"), scores.Single());
        Until(() => Playing("a"));                                        // the option's own children first
        Until(() => Playing("c"));                                        // then onSuccess
        // The step is not reported while onSuccess is still playing.
        Assert.Equal(0, step);
        Until(() => step == 1001);
        Assert.Equal(Status.Success, Tagged("s").getStatus());
        // Cleared so the wait below sees the replay's STEP_COMPLETE and not the first one.
        step = 0;
        Pages.OnFind("p1");                                               // read again: the quiz is new again
        Until(() => Shown("1")?.activeSelf == true);
        EngineHost.Tap(Shown("1"));
        Until(() => step == 1001);
        // The replayed Select adds a second pass score of its own.
        Assert.Equal(new[] { true, true }, scores.Select(s => s.pass));
    }

    [Fact]
    public void AWrongOptionRunsOnFailWithTheOptionsLocked() {
        Open("Select answer=1 onSuccess=ok onFail=bad flag=1001 tag=s\n" + Options, "Event tag=ok\n\tPlayAudio src=c.wav\nEvent tag=bad\n\tPlayAudio src=w.wav\n");
        Until(() => Shown("2").activeSelf);
        EngineHost.Tap(Shown("2"));
        Assert.Equal(("Select", false, "1"), scores.Single());
        Until(() => Playing("w"));
        Assert.Equal((true, false), (Shown("1").activeSelf, Shown("1").GetComponent<Button>().interactable));   // shown, locked while onFail runs
        EngineHost.Tap(Shown("1"));
        // The tap on the locked option added no score.
        Assert.Single(scores);
        // The options unlock only after onFail ends, and until then the step stays unreported.
        Until(() => Shown("1").GetComponent<Button>().interactable);
        Assert.Equal(0, step);
        EngineHost.Tap(Shown("1"));
        Until(() => step == 1001);
        Assert.True(scores.Last().pass);
        Assert.Null(ARReadController.Instance.GetReadEventByTag("s"));     // not an event
    }

    [Fact]
    public void ASelectOfHotSpotsHidesTheOnesAboveAndNeedsNoMask() {
        Open("Parallel\n\tARButton key=k1 width=50 height=50 tag=up\n\tGroup\n\t\tARButton key=k3 width=50 height=50 tag=side\n" +
             "\tSelect answer=1 tag=s\n\t\tARButton key=k2 width=50 height=50 tag=1\n\t\tARButton key=k4 width=50 height=50 tag=2\n");
        Assert.False(Shown("up").activeSelf);                             // hot spots above the choice hidden meanwhile
        Assert.True(Shown("side").activeSelf && Shown("1").activeSelf);
        // The first CanvasGroup under Canvas, searched including inactive objects, stays inactive
        // while the hot-spot choice runs.
        Assert.False(GameObject.Find("Canvas").GetComponentInChildren<CanvasGroup>(true).gameObject.activeSelf);
        EngineHost.Tap(Shown("1"));
        Until(() => Tagged("s").getStatus() == Status.Success);
        Assert.Equal(("Select", true, "1"), scores.Single());
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void SelectObserverReplaysTheTopicAndPlaysTheOptions(int mode) {
        // mode is the only difference between the two cases: mode 0 replays only the topic, while
        // mode 1 also plays each option's children in turn.
        Open("Select answer=1 tag=s\n\tPlayAudio src=w.wav tag=topic\n\tSelectObserver delay=1 mode=" + mode + "\n" +
             "\tOptionButton src=b.png tag=1 delay=0\n\t\tPlayAudio src=a.wav\n\tOptionButton src=o.png tag=2 delay=0\n\t\tPlayAudio src=c.wav\n");
        Until(() => Playing("w"));
        if (mode == 1) {                                                  // each option's children, the option pulsing
            Until(() => Playing("a"));
            Until(() => Shown("1").transform.localScale.x > 1.2f);
            Until(() => Playing("c"));
        }
        Until(() => !Audio.isPlaying);
        // Ten more frames of silence after the audio stops, before the topic is awaited again.
        EngineHost.RunFrames(10);
        Assert.False(Audio.isPlaying);                                    // waits delay s
        Until(() => Playing("w"));                                        // then the topic again
        // Tapping the answer still ends the Select during the replay cycle.
        EngineHost.Tap(Shown("1"));
        Until(() => Tagged("s").getStatus() == Status.Success);
    }

    /// <summary>
    /// The &amp;nbsp; entities in the title are shown as plain spaces, as the next test reads from
    /// the Title text.
    /// </summary>
    const string Question = "Question title=What&nbsp;is&nbsp;it? answer=cat audio=a.wav rightAudio=c.wav wrongAudio=w.wav flag=1001 tag=q\n";

    [Fact]
    public void QuestionAsksListensAndTakesTheRightAnswer() {
        Open(Question);
        Transform view = Panel(78);
        Assert.Equal("What is it?", view.Find("Title").GetComponent<Text>().text);
        GameObject listen = view.Find("VoiceBG/VoiceProgress").gameObject;
        Until(() => listen.activeSelf);                                   // asked: listens
        // Asking again hides the listening indicator and replays the question audio a.wav before
        // listening resumes.
        view.Find("Play").GetComponent<Button>().onClick.Invoke();        // ask again
        Assert.False(listen.activeSelf);
        Until(() => Playing("a"));
        Until(() => listen.activeSelf);
        EngineHost.PressKey(KeyCode.B);                                   // debug key: "cat"
        Until(() => Playing("c"));
        Until(() => step == 1001);
        // Data is "0" on the first attempt; the next test sees "1" on the second.
        Assert.Equal(("Question", true, "0"), scores.Single());
    }

    [Fact]
    public void QuestionMissedTwiceEndsTheStep() {
        Open(Question);
        Transform view = Panel(78);
        GameObject listen = view.Find("VoiceBG/VoiceProgress").gameObject;
        Until(() => listen.activeSelf);
        Until(() => Playing("w"), 15);                                    // no answer in VOICE_TIMEOUT s: wrong audio
        Assert.Equal(("Question", false, "0"), scores.Single());
        Until(() => Playing("a"));                                        // asked again
        Until(() => listen.activeSelf);
        // Calls the voice callback directly with a wrong word; one engine step is then enough for
        // the step to be reported.
        view.GetComponent<QuestionView>().VoiceOnCallBack("dog");         // a wrong answer the 2nd time
        EngineHost.Step();
        Assert.Equal(1001, step);
        // The second miss is scored with data "1" and ends the step without a right answer.
        Assert.Equal(("Question", false, "1"), scores.Last());
    }

    [Fact]
    public void DragCardsLockOnTheirTargetsThenOnPassRuns() {
        Open("DragCardGame click=w.wav success=w.wav fault=c.wav onPass=pass count=2 flag=1001 tag=g\n" +
             "\tDragCard src=b.png x=100 y=50 endX=300 endY=-300 audio=a.wav tag=d1\n\tDragCard src=o.png x=100 y=400 endX=500 endY=-300 audio=a.wav tag=d2\n",
             "Event tag=pass\n\tPlayAudio src=c.wav\n");
        GameObject d1 = Shown("d1"), d2 = Shown("d2");
        Assert.Equal(new Vector3(100, -50, 0), d1.transform.localPosition);   // placed (x, -y)
        // From (100, -50) the drop lands at (250, -250), about 70.7 from the target (300, -300),
        // too far to lock.
        EngineHost.Drag(d1, new Vector2(150, -200));                      // 70 from its target: back where it was placed
        Assert.Equal(new Vector3(100, -50, 0), d1.transform.localPosition);
        Until(() => Playing("a"));
        Until(() => Playing("c"));                                        // fault
        // From (100, -50) the drop lands at (290, -310), about 14.1 from the target, so the card
        // snaps onto (300, -300).
        EngineHost.Drag(d1, new Vector2(190, -260));                      // near: locks on the target
        Assert.Equal(new Vector3(300, -300, 0), d1.transform.localPosition);
        EngineHost.Drag(d1, new Vector2(-200, 0));                        // locked: stays, not counted again
        Assert.Equal(new Vector3(300, -300, 0), d1.transform.localPosition);
        // Two scores: the miss and the lock; the drag of the locked card added none.
        Assert.Equal(new[] { false, true }, scores.Select(s => s.pass));
        Until(() => Playing("w"));                                        // success
        // From (100, -400) the drag ends exactly on d2's target (500, -300), the second of
        // count=2.
        EngineHost.Drag(d2, new Vector2(400, 100));
        Until(() => Playing("c"));                                        // the last: onPass
        Until(() => step == 1001);
        // Both card objects are destroyed when the game ends.
        Assert.True(d1 == null && d2 == null);
    }

    [Fact]
    public void DragCardsPlayNoFaultWhenTheTitleEndsBeforeADrag() {
        Open("DragCardGame click=w.wav success=w.wav fault=c.wav onPass=pass count=1 flag=1001 tag=g\n" +
             "\tDragCard src=b.png x=100 y=50 endX=300 endY=-300 audio=a.wav tag=d1\n", "Event tag=pass\n\tPlayAudio src=c.wav\n");
        Until(() => Playing("title"));
        // EngineHost.RunUntil returns false because c.wav, the fault clip, does not play within 2
        // s when nothing has been dragged.
        Assert.False(EngineHost.RunUntil(() => Playing("c"), 2));
    }

    [Fact]
    public void LinkCardsLinkPairsAndLockWhileAFaultPlays() {
        Open("LinkCardGame success=w.wav fault=c.wav successDialog=k.png|a.wav flag=1001 tag=g\n" +
             "\tLinkCard src=b.png x=0 y=0 audio=a.wav tag=A\n\tLinkCard src=b.png x=400 y=0 tag=A\n" +
             "\tLinkCard src=o.png x=0 y=300 tag=B\n\tLinkCard src=o.png x=400 y=300 tag=B\n");
        // Cards in declared order: 0 and 1 share tag A, 2 and 3 share tag B.
        GameObject[] cards = Game.children.Select(Shown).ToArray();
        Until(() => cards.All(c => c.GetComponent<Image>().sprite != null));
        // The extra (10, -10) drops the card near the other card, not exactly on it.
        EngineHost.Drag(cards[0], To(cards[0], cards[2]) + new Vector2(10, -10));    // not its pair
        Until(() => Playing("c"));
        Assert.False(cards[1].GetComponent<Image>().raycastTarget);        // locked meanwhile
        EngineHost.Drag(cards[1], To(cards[1], cards[0]) + new Vector2(10, -10));
        // The drag made during the lock added no score.
        Assert.Single(scores);
        Until(() => cards[1].GetComponent<Image>().raycastTarget);
        EngineHost.Drag(cards[1], To(cards[1], cards[0]) + new Vector2(10, -10));    // its pair: a line and the dialog
        Assert.Equal(new[] { false, true }, scores.Select(s => s.pass));
        // The line's end point is relative to card 1: card 0's x of 0 minus card 1's x of 400
        // gives -400.
        Assert.Equal(new Vector2(-400, 0), cards[1].GetComponentInChildren<UnityEngine.UI.Extensions.UILineRenderer>().Points[1]);
        // A linked card can no longer be dragged.
        Assert.False(cards[0].GetComponent<DragAndDropBehaviour>().dragEnabled);
        Until(() => Playing("a"));                                        // the dialog's audio
        Until(() => cards[2].GetComponent<Image>().raycastTarget);
        EngineHost.Drag(cards[3], To(cards[3], cards[2]) + new Vector2(10, -10));
        Until(() => step == 1001);
        Assert.All(cards, c => Assert.True(c == null));
    }

    [Fact]
    public void FlipCardsTurnDownAndPairsFadeOutWithTheirWord() {
        Open("FlipCardGame back=k.png success=w.wav fault=c.wav cardEfAudio=w.wav playTitle=0 delay=0.5 flag=1001 tag=g\n" +
             "\tFlipCard src=b.png effect=-200/0/0,0.2 audio=a.wav word=k.png tag=A\n\tFlipCard src=b.png effect=200/0/0,0.2 audio=a.wav tag=A\n" +
             "\tFlipCard src=o.png effect=-200/300/0,0.2 audio=a.wav tag=B\n\tFlipCard src=o.png effect=200/300/0,0.2 audio=a.wav tag=B\n");
        FlipCard[] cards = Game.children.Cast<FlipCard>().ToArray();
        // A card counts as down when its image shows the back sprite and is mirrored by an x scale
        // of -1.
        Func<int, bool> down = i => cards[i].mImage?.sprite == cards[i].backSprite && cards[i].mImage.transform.localScale.x == -1;
        Until(() => cards.All(c => c.backSprite != null) && Enumerable.Range(0, 4).All(down));   // dealt in, turned down
        // The first two values of the effect string give the dealt position, 200/300 for card 3.
        Assert.Equal(new Vector3(200, 300, 0), cards[3].mImage.transform.localPosition);
        // Each flip waits for silence and two frames so the tap lands between cues, then waits for
        // the card's audio a.wav.
        Action<int> flip = i => { Until(() => !Audio.isPlaying); EngineHost.RunFrames(2); EngineHost.Tap(Shown(cards[i])); Until(() => Playing("a")); };
        flip(0);
        Assert.False(down(0));
        flip(2);
        EngineHost.Tap(Shown(cards[1]));                                  // two are open: no third
        Until(() => Playing("c"));                                        // no pair: fault, both back
        // The mismatched pair turns back down, and the untouched card 1 was never opened.
        Until(() => down(0) && down(2));
        Assert.True(down(1));
        flip(0);
        flip(1);
        Until(() => Playing("w"));                                        // a pair
        Until(() => Shown(cards[0]).transform.Cast<Transform>().Any(t => t.GetComponent<Image>().sprite?.name == "k"));  // its word
        Until(() => Shown(cards[0]) == null && Shown(cards[1]) == null);
        flip(2);
        flip(3);
        Until(() => step == 1001);
        // Three scores: the mismatch, then one per matched pair.
        Assert.Equal(new[] { false, true, true }, scores.Select(s => s.pass));
        Assert.False(ARReadController.Instance.IsEnterGame);
    }

    [Fact]
    public void FallCardsCaughtUnderTheAnswerLightTheWords() {
        // A fixed seed makes the fall order and times taken from fallTime=2,3 repeat from run to
        // run.
        UnityEngine.Random.InitState(5);
        Open("FallCardGame success=w.wav|k.png fault=c.wav|k.png answer=A answerImage=k.png interval=1 fallTime=2,3 posY=300 flag=1001 tag=g\n" +
             "\tSequence tag=gameStart\n\t\tPlayAudio src=a.wav tag=ready\n\tSequence tag=gameEnd\n\t\tPlayAudio src=w.wav\n" +
             "\tFramesAnimator src=b.png data=move,b.png,o.png|stand,b.png|win,o.png|lose,b.png center=C tag=gameMove\n" +
             "\tUIImage src=b.png gray=1 tag=A\n\tUIImage src=o.png gray=1 x=100 tag=B\n\tFallCard src=b.png audio=a.wav tag=A\n\tFallCard src=o.png tag=B\n");
        FallCard[] bodies = Game.children.OfType<FallCard>().ToArray();
        GameObject mover = Shown("gameMove");
        Until(() => mover.GetComponent<Image>().enabled);                 // "ready": walks in
        Until(() => mover.transform.position.x == 0, 8);
        bool lost = false;
        // A page Image currently showing one of the FallCard sprites is a card in the air.
        Func<Image> falling = () => Pages.GetComponentsInChildren<Image>().FirstOrDefault(i => bodies.Any(b => b.sprite != null && i.sprite == b.sprite));
        while (step == 0) {
            Until(() => falling() != null || step != 0, 30);
            Image card = falling();
            if (card == null) break;
            string tag = bodies.First(b => b.sprite == card.sprite).tag;
            string answer = ((FallCardGame)Game).answer;
            // The right card is caught by moving 10 past its x; the first wrong card is caught
            // once to record a fault, and later wrong ones send the mover to -400.
            float x = tag == answer || !lost ? card.transform.position.x + 10 : -400;   // under it (one wrong one too), else away
            float before = mover.transform.position.x;
            EngineHost.Drag(mover, new Vector2(x - before, 0));           // (no drag while it plays a catch)
            // When the mover did not move, the drag was refused during a catch and no fault is
            // awaited.
            if (tag != answer && !lost && mover.transform.position.x != before) {
                Until(() => Playing("c"));                                // caught a wrong one: fault
                lost = true;
            }
            // Waits for this card to land or be caught before looking for the next.
            Until(() => falling() != card || card == null, 10);
        }
        Until(() => step == 1001, 30);
        Assert.True(lost);
        Assert.Contains(scores, s => s.pass);                             // caught: true, fallen past: false
        Assert.Contains(scores, s => !s.pass);
        foreach (string tag in new[] { "A", "B" })
            Assert.Equal(0f, Shown(tag).GetComponent<Image>().material.GetFloat("_GrayFactor"));
        Assert.Null(Shown("gameMove"));
    }

    [Fact]
    public void SpellWordFillsTheSlotsWithLettersInOrder() {
        Open("SpellWord src=cat audio=c.wav image=b.png flag=1001 tag=sw\n");
        Transform view = Panel(10);
        Until(() => view.Find("ShowImage").GetComponent<Image>().sprite != null);
        WordSelectItem[] letters = view.Find("SelectWord").GetComponentsInChildren<WordSelectItem>();
        // Letter sprites sorted by name give "act", the letters of src=cat.
        Assert.Equal("act", string.Concat(letters.Select(l => l.GetComponent<Image>().sprite.name).OrderBy(n => n)));
        Assert.Equal(3, view.Find("ShowWord").Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Func<char, Button> letter = c => letters.First(l => l.GetComponent<Image>().sprite.name == c + "").GetComponent<Button>();
        letter('a').onClick.Invoke();                                     // not the next letter
        // The wrong-letter cue plays on the AudioManager's own source, not the page's.
        Assert.Equal("wrong", SingletonMonoBehaviour<AudioManager>.Instance.GetComponent<AudioSource>().clip.name);
        Assert.True(letter('a').gameObject.activeSelf);
        foreach (char c in "cat") {
            letter(c).onClick.Invoke();
            Assert.False(letter(c).gameObject.activeSelf);
        }
        Assert.All(view.Find("ShowWord").Cast<Transform>().Take(3), t => Assert.True(t.Find("ShowWord").gameObject.activeSelf));
        // Four scores: the wrong tap, then one per correct letter.
        Assert.Equal(new[] { false, true, true, true }, scores.Select(s => s.pass));
        // The failed score carries data "3".
        Assert.Equal(("SpellWord", "3"), (scores[0].name, scores[0].data));
        Until(() => Playing("c"));                                        // the word
        Until(() => step == 1001);
        Assert.False(Open(10));
    }

    /// <summary>
    /// Each PKSelect has the question audio tagged pk at index 0 and options 1 and 2 after it, so
    /// children[n] is option tag n and, with answer=1, children[2] is the wrong one.
    /// </summary>
    const string PKOptions = "\t\tPlayAudio src=a.wav tag=pk\n\t\tOptionButton src=b.png tag=1 delay=0 isPK=1\n\t\tOptionButton src=o.png tag=2 delay=0 isPK=1\n";

    // plays the PK page to its end, picking option `picks[i]` of PK question i; (self, other) scores seen as each question ended
    List<string> PlayPK(params int[] picks) {
        var seen = new List<string>();
        Until(() => Open(29) && Open(30));
        Transform pk = Panel(29);
        Until(() => pk.Find("BG/VSIcon").gameObject.activeSelf);          // the monster walked in
        Assert.Equal("default", pk.Find("Self").GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.GetCurrent(0).Animation.Name);
        for (int i = 0; i < picks.Length; i++) {
            // Game is a Sequence whose i-th child is the i-th PKSelect.
            PKSelect select = (PKSelect)Game.children[i];
            Until(() => select.isPKStart);
            // Waits until the chosen option is actually visible before tapping it.
            Until(() => Shown(select.children[picks[i]])?.activeInHierarchy == true);
            EngineHost.Tap(Shown(select.children[picks[i]]));
            Until(() => Panel(30).Find("Score").gameObject.activeSelf);    // "+100"
            Assert.Equal("+100", Panel(30).Find("Score").GetComponent<Text>().text);
            Until(() => !Panel(30).Find("Score").gameObject.activeSelf);
            // Records the self and other head scores as "self-other", e.g. "100-0".
            seen.Add(pk.Find("HeadInfo/SelfHead/Score").GetComponent<Text>().text + "-" + pk.Find("HeadInfo/OtherHead/Score").GetComponent<Text>().text);
            // Between rounds the attack cue shows who scored: dayanattack after a right pick,
            // monsattack after a wrong one; after the last round the ending follows instead.
            if (i < picks.Length - 1) Until(() => Playing(picks[i] == select.answer ? "dayanattack" : "monsattack"));
        }
        return seen;
    }

    [Theory]
    [InlineData(1, "100-0,200-0", "lastwin")]
    [InlineData(2, "100-0,100-100", "lastdayanping")]
    public void PKScoresEachAnswerThenEndsWinOrDraw(int second, string scored, string end) {
        Open("Sequence\n\tPKSelect answer=1 monsterName=mon\n" + PKOptions + "\tPKSelect answer=1 monsterName=mon\n" + PKOptions);
        Assert.Equal(scored, string.Join(",", PlayPK(1, second)));
        Until(() => Playing(end));
        if (end == "lastwin") Until(() => Panel(29).Find("EffectCamera/Effect").gameObject.activeSelf, 30);   // fireworks
        Until(() => Game.getStatus() == Status.Success, 30);
        // Neither PK panel stays open once the page's Sequence succeeds.
        Assert.False(Open(29) || Open(30));                              // the score panel closed too
        Assert.False(Singleton<PKModel>.Instance.IsInit);
    }

    [Fact]
    public void PKPageReadAgainPlaysBothRoundsAgain() {
        Open("Sequence\n\tPKSelect answer=1 monsterName=mon\n" + PKOptions + "\tPKSelect answer=1 monsterName=mon\n" + PKOptions,
             "#Section id=2 flag=2000\nPages\n\tPage index=2 key=p2 image=p2.png\n");           // not the book's last page
        PlayPK(1, 1);
        Until(() => Game.getStatus() == Status.Success, 30);
        Pages.OnFind("p1");                                               // read again: each round is new
        // The replay starts the scores from zero again, reaching 100-0 then 200-0.
        Assert.Equal("100-0,200-0", string.Join(",", PlayPK(1, 1)));
        Until(() => Playing("lastwin"));
    }

    [Fact]
    public void PKTimeoutPicksAWrongOptionAndTheMonsterWins() {
        Open("Sequence\n\tPKSelect answer=1 monsterName=mon\n" + PKOptions);
        Until(() => Open(29));
        Transform pk = Panel(29);
        PKSelect select = (PKSelect)Game.children[0];
        Until(() => select.isPKStart);
        Until(() => Playing("a"));                                        // the question (tagged pk)
        // The countdown display appears only late in the question, hence the 30 s limit.
        Until(() => pk.Find("Time").gameObject.activeSelf, 30);               // 10 s after it, the last 6 shown
        System.Threading.Thread.Sleep(500);                                   // its sound loads in real time, the countdown in frames
        Until(() => Playing("time"));
        Until(() => pk.Find("Time").GetComponent<Text>().text == "时间到！", 30);
        Assert.True(pk.Find("Time").gameObject.activeSelf);                  // shown (for a second)
        // With answer=1, children[2] is option 2, the only wrong one.
        Assert.Same(select.children[2], select.GetSelect());              // a wrong option picked
        // The wrong pick hands the 100 to the other side.
        Until(() => pk.Find("HeadInfo/OtherHead/Score").GetComponent<Text>().text == "100");
        Until(() => pk.Find("Result/Fail").gameObject.activeInHierarchy, 30);
        // The self character ends on its die animation after the loss.
        Assert.Equal("die", pk.Find("Self").GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.GetCurrent(0).Animation.Name);
        Until(() => select.getStatus() == Status.Success, 30);
        // The PK panel closes once the PKSelect succeeds.
        Assert.False(Open(29));
    }
}
