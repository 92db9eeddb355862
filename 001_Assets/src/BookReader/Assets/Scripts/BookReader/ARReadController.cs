using System;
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
            throw new NotImplementedException("see issue 8");
        }
    }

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

    public bool StagesPass() {
        throw new NotImplementedException("see issue 8");
    }

    public int GetReadStep() {
        throw new NotImplementedException("see issue 8");
    }

    public void SetReadStage(int stage) {
        throw new NotImplementedException("see issue 8");
    }

    public void SetReadRange(string range) {
        throw new NotImplementedException("see issue 8");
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
