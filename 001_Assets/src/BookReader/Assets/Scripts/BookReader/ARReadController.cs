using System;
using System.Collections.Generic;
using BookReader;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reading's controller: events of the reading, its state flags and the page's display objects.
/// </summary>
public class ARReadController {
    private static ARReadController instance;

    public static ARReadController Instance {
        get {
            if (instance == null) {
                instance = new ARReadController();
            }
            return instance;
        }
    }

    /// <summary>
    /// (event name, data): STEP_COMPLETE with the node's flag, PAGE_COMPLETE with the page ...
    /// </summary>
    public event Action<string, int> OnReadEvent;
    /// <summary>
    /// (play name, seconds taken, passed, data) of every scored try.
    /// </summary>
    public event Action<string, float, bool, string> OnPlayScoreEvent;

    public NodeTree bookTree { get; set; }
    public BookMenu bookMenu { get; set; }

    //the tag of the EventOpention tapped last ("-1": none)
    public string CurClickEventTag { get; set; } = "-1";
    public bool IsRightEvent { get; set; }
    public bool IsEnterEvent { get; set; }
    public bool IsEventOver { get; set; }
    public bool IsEnterGame { get; set; }
    public int EnterGameIndex { get; set; }
    public bool IsStageComplete { get; set; }
    public bool ARDisabled { get; set; }

    /// <summary>
    /// An audio or video book.
    /// </summary>
    public bool isNormalBook {
        get {
            BookObject book = GlobalVars.currReadBook;
            return book != null && (book.feature == GlobalVars.AUDIOREAD || book.feature == GlobalVars.VIDEOREAD);
        }
    }

    //the sections being read now (BookMenu's current stage: "a-b"), and those of it already complete
    private RangeInt readRange;
    private bool hasReadRange;
    private HashSet<int> completeSections = new HashSet<int>();

    /// <summary>
    /// Tells every OnReadEvent listener.
    /// </summary>
    public void DispatchEvent(string eventName, int data) {
        if (OnReadEvent != null) {
            OnReadEvent(eventName, data);
        }
    }

    public void DispatchScoreEvent(string name, float time, bool pass, string data) {
        throw new NotImplementedException("see issue 10");
    }

    /// <summary>
    /// Whether the book's stages are all passed (its BookMenu's last stage full); false without a BookMenu.
    /// </summary>
    public bool StagesPass() {
        return bookMenu != null && bookMenu.StagesPass();
    }

    /// <summary>
    /// The stage reached in the book being read, as saved (-1: none yet).
    /// </summary>
    public int GetReadStep() {
        return PlayerPrefs.GetInt(ReadStepKey(), -1);
    }

    /// <summary>
    /// Saves the stage reached in the book being read.
    /// </summary>
    public void SetReadStage(int stage) {
        PlayerPrefs.SetInt(ReadStepKey(), stage);
        PlayerPrefs.Save();
    }

    private static string ReadStepKey() {
        return "ReadStep_" + (GlobalVars.currReadBook != null ? GlobalVars.currReadBook.bookID : GlobalVars.BookId);
    }

    /// <summary>
    /// The sections read now ("a-b", or "a"): each that completes gives SECTION_COMPLETE; once all have, the stage
    /// after the saved one is saved and STAGE_CHANGE tells it.
    /// </summary>
    public void SetReadRange(string range) {
        string[] ends = range.Split('-');
        int start = int.Parse(ends[0]);
        int end = ends.Length > 1 ? int.Parse(ends[1]) : start;
        readRange = new RangeInt(start, end - start);
        hasReadRange = true;
        completeSections.Clear();
    }

    /// <summary>
    /// A section of the book has been read to its end (ARPagesController tells).
    /// </summary>
    public void OnSectionComplete(int sectionId) {
        DispatchEvent(ReadEvent.SECTION_COMPLETE, sectionId);
        if (!hasReadRange || sectionId < readRange.start || sectionId > readRange.end) {
            return;
        }
        completeSections.Add(sectionId);
        int count = GlobalVars.currReadBook.getSectionsCount(readRange);
        if (completeSections.Count >= count) {
            hasReadRange = false;
            int stage = StageOfReadRange() + 1;
            if (stage > GetReadStep()) {
                SetReadStage(stage);
            }
            DispatchEvent(ReadEvent.STAGE_CHANGE, stage);
        }
    }

    //the BookMenu stage (child tagged "a-b") the read range is; without a menu, the saved stage
    private int StageOfReadRange() {
        if (bookMenu != null) {
            for (int i = 0; i < bookMenu.children.Count; i++) {
                string tag = bookMenu.children[i].tag;
                if (tag != null && tag.Split('-')[0] == readRange.start.ToString()) {
                    return i;
                }
            }
        }
        return Math.Max(GetReadStep(), 0);
    }

    /// <summary>
    /// The reading is over (its scene goes): listeners, trees and state of this reading are dropped.
    /// </summary>
    public void EndRead() {
        OnReadEvent = null;
        OnPlayScoreEvent = null;
        bookTree = null;
        bookMenu = null;
        hasReadRange = false;
        completeSections.Clear();
        CurClickEventTag = "-1";
        IsRightEvent = IsEnterEvent = IsEventOver = IsEnterGame = IsStageComplete = ARDisabled = false;
        EnterGameIndex = 0;
    }

    /// <summary>
    /// Switches on or off the book's Event and Timer nodes tagged tag.
    /// </summary>
    public void ReadEventActive(string tag, bool active) {
        if (bookTree != null) {
            SetEventActive(bookTree.rootNode, tag, active);
        }
    }

    private static void SetEventActive(Node node, string tag, bool active) {
        if (node == null) {
            return;
        }
        if (node.tag == tag) {
            if (node is BookReader.Event) {
                (node as BookReader.Event).SetActive(active);
            } else if (node is BookReader.Timer) {
                (node as BookReader.Timer).SetActive(active);
            }
        }
        foreach (Node child in node.children) {
            SetEventActive(child, tag, active);
        }
    }

    public Node GetReadEventByTag(string tag) {
        throw new NotImplementedException("see issue 10");
    }

    public void OnClickEvent(Node node, string eventName) {
        throw new NotImplementedException("see issue 9");
    }

    public bool CheckEventOpentionState(int pageIndex, string tag) {
        throw new NotImplementedException("see issue 9");
    }

    public void UpdateEventOpentionStateDic(int pageIndex, string tag) {
        throw new NotImplementedException("see issue 9");
    }

    public void EnableMaskButton(bool enable) {
        throw new NotImplementedException("see issue 10");
    }

    public Image AddUIImage(string src, bool inPackage, Action<Image> onLoaded = null) {
        throw new NotImplementedException("see issue 9");
    }

    public Button AddUIButton(string src, bool inPackage, Action<Image> onLoaded = null) {
        throw new NotImplementedException("see issue 9");
    }

    public RawImage AddUIRawImage(string src, bool inPackage) {
        throw new NotImplementedException("see issue 9");
    }

    public Text AddUIText(string text, float x, float y) {
        throw new NotImplementedException("see issue 9");
    }

    public Image CreateUIImage() {
        throw new NotImplementedException("see issue 10");
    }

    public void LoadImage(Image image, string src, bool inPackage, Action<Image> onLoaded) {
        throw new NotImplementedException("see issue 9");
    }

    public void LoadSprite(string src, bool inPackage, Action<Sprite> onLoaded) {
        throw new NotImplementedException("see issue 10");
    }

    public GameObject AddPrefabObject(string src, string layer) {
        throw new NotImplementedException("see issue 9");
    }

    public void LoadAssetsBundleFromPackage(string src, Action<GameObject> onLoaded, string layer) {
        throw new NotImplementedException("see issue 9");
    }

    public Animation AddAnimationByTag(string tag, string layer) {
        throw new NotImplementedException("see issue 9");
    }

    public void PlayAudio(string src, Action<AudioClip> onEnd) {
        throw new NotImplementedException("see issue 9");
    }
}
