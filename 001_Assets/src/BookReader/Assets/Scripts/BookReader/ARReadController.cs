using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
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
    //the EventOpentions visited (their tags), by page index
    private Dictionary<int, HashSet<string>> eventOpentionStateDic = new Dictionary<int, HashSet<string>>();

    /// <summary>
    /// Tells every OnReadEvent listener.
    /// </summary>
    public void DispatchEvent(string eventName, int data) {
        if (OnReadEvent != null) {
            OnReadEvent(eventName, data);
        }
    }

    /// <summary>
    /// A scored try of a play (a game or question node): tells every OnPlayScoreEvent listener.
    /// </summary>
    public void DispatchScoreEvent(string name, float time, bool pass, string data) {
        if (OnPlayScoreEvent != null) {
            OnPlayScoreEvent(name, time, pass, data);
        }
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
        eventOpentionStateDic.Clear();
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

    /// <summary>
    /// The book's read event (an Event or Timer node) tagged tag; null when there is none (or no tag).
    /// </summary>
    public Node GetReadEventByTag(string tag) {
        if (bookTree == null || string.IsNullOrEmpty(tag)) {
            return null;
        }
        return FindReadEvent(bookTree.rootNode, tag);
    }

    private static Node FindReadEvent(Node node, string tag) {
        if (node is IReadEvent && node.tag == tag) {
            return node;
        }
        foreach (Node child in node.children) {
            Node found = FindReadEvent(child, tag);
            if (found != null) {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// A button of node was tapped whose onClick names no method of it: the read event (Event or Timer) tagged
    /// eventName is switched on.
    /// </summary>
    public void OnClickEvent(Node node, string eventName) {
        DebugLogManager.DebugInfo("OnClickEvent " + node.NodeName + " -> " + eventName);
        if (bookTree == null || !(bookTree.GetNodeByTag(eventName) is IReadEvent)) {
            DebugLogManager.DebugErrorInfo("OnClickEvent: the book has no event " + eventName);
            return;
        }
        ReadEventActive(eventName, true);
    }

    /// <summary>
    /// Whether the EventOpention tagged tag on page pageIndex has been visited in this reading.
    /// </summary>
    public bool CheckEventOpentionState(int pageIndex, string tag) {
        HashSet<string> tags;
        return eventOpentionStateDic.TryGetValue(pageIndex, out tags) && tags.Contains(tag);
    }

    /// <summary>
    /// The EventOpention tagged tag on page pageIndex has been visited.
    /// </summary>
    public void UpdateEventOpentionStateDic(int pageIndex, string tag) {
        HashSet<string> tags;
        if (!eventOpentionStateDic.TryGetValue(pageIndex, out tags)) {
            tags = new HashSet<string>();
            eventOpentionStateDic[pageIndex] = tags;
        }
        tags.Add(tag);
    }

    /// <summary>
    /// Shows (or hides) the reading scene's mask, the CanvasGroup under the Canvas behind the page: while shown it
    /// takes the taps meant for what lies behind the page's objects, so only the options shown on the page answer.
    /// </summary>
    public void EnableMaskButton(bool enable) {
        GameObject canvas = GameObject.Find("Canvas");
        CanvasGroup mask = canvas != null ? canvas.GetComponentInChildren<CanvasGroup>(true) : null;
        if (mask == null) {
            DebugLogManager.DebugErrorInfo("EnableMaskButton: the scene has no mask");
            return;
        }
        mask.blocksRaycasts = enable;
        mask.gameObject.SetActive(enable);
    }

    /// <summary>
    /// A new Image on the page (PageContent) showing the picture src: the book's file (inPackage), else the app's
    /// Resources picture. The picture loads after this returns; then the Image takes its size and onLoaded gets it.
    /// </summary>
    public Image AddUIImage(string src, bool inPackage, Action<Image> onLoaded = null) {
        Image image = NewPageObject(src, typeof(Image)).GetComponent<Image>();
        LoadImage(image, src, inPackage, onLoaded);
        return image;
    }

    /// <summary>
    /// A new Button on the page with the picture src as its Image (loaded as AddUIImage does).
    /// </summary>
    public Button AddUIButton(string src, bool inPackage, Action<Image> onLoaded = null) {
        Image image = AddUIImage(src, inPackage, onLoaded);
        Button button = image.gameObject.AddComponent<Button>();
        button.targetGraphic = image;
        return button;
    }

    /// <summary>
    /// A new RawImage on the page, showing the picture src when one is given (it then takes its size).
    /// </summary>
    public RawImage AddUIRawImage(string src, bool inPackage) {
        RawImage rawImage = NewPageObject(src, typeof(RawImage)).GetComponent<RawImage>();
        if (!string.IsNullOrEmpty(src)) {
            ARPagesController.Instance.StartCoroutine(LoadTexture(src, inPackage, texture => {
                if (rawImage != null && texture != null) {
                    rawImage.texture = texture;
                    rawImage.SetNativeSize();
                }
            }));
        }
        return rawImage;
    }

    /// <summary>
    /// A new Text on the page at x, y (canvas units from the page's top-left, y upwards).
    /// </summary>
    public Text AddUIText(string text, float x, float y) {
        Text displayText = NewPageObject("Text", typeof(Text)).GetComponent<Text>();
        displayText.text = text;
        displayText.rectTransform.anchoredPosition = new Vector2(x, y);
        return displayText;
    }

    /// <summary>
    /// A new Image on the page without a picture (the caller gives it a sprite).
    /// </summary>
    public Image CreateUIImage() {
        return NewPageObject(null, typeof(Image)).GetComponent<Image>();
    }

    /// <summary>
    /// Loads the picture src into image (after this returns): the book's file (inPackage), else the app's. The
    /// image takes the picture's size, then onLoaded gets it, with the effect ImageEffectManager kept for the next
    /// image as it was at this call (the node's start effect, whatever other images loaded meanwhile); a picture
    /// that cannot be read leaves the image as it was (logged), onLoaded still gets it. Nothing happens for an
    /// image gone meanwhile.
    /// </summary>
    public void LoadImage(Image image, string src, bool inPackage, Action<Image> onLoaded) {
        string effect = ImageEffectManager.Instance.keptEffect;
        ARPagesController.Instance.StartCoroutine(LoadTexture(src, inPackage, texture => {
            if (image == null) {
                return;
            }
            if (texture != null) {
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                image.SetNativeSize();
            }
            if (onLoaded != null) {
                ImageEffectManager.Instance.GetImageEffect(effect);
                onLoaded(image);
            }
        }));
    }

    /// <summary>
    /// Loads the picture src as a Sprite (named after the file) for onLoaded, after this returns: the book's file
    /// (inPackage), else the app's. A picture that cannot be read gives null (logged).
    /// </summary>
    public void LoadSprite(string src, bool inPackage, Action<Sprite> onLoaded) {
        ARPagesController.Instance.StartCoroutine(LoadTexture(src, inPackage, texture => {
            Sprite sprite = null;
            if (texture != null) {
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = Path.GetFileNameWithoutExtension(src);
            }
            if (onLoaded != null) {
                onLoaded(sprite);
            }
        }));
    }

    /// <summary>
    /// A copy of the app's prefab src (Resources) on the page, on the layer named (when one is); null (logged)
    /// when the app has no such prefab.
    /// </summary>
    public GameObject AddPrefabObject(string src, string layer) {
        GameObject prefab = Resources.Load<GameObject>(src);
        if (prefab == null) {
            DebugLogManager.DebugErrorInfo("AddPrefabObject: no prefab " + src);
            return null;
        }
        GameObject obj = UnityEngine.Object.Instantiate(prefab, ARPagesController.Instance.transform);
        SetLayer(obj, layer);
        return obj;
    }

    /// <summary>
    /// Loads the book's asset bundle src (its file in the book folder) and puts a copy of its model on the page
    /// (the asset named as the file, else its first), on the layer named; onLoaded gets it. Nothing (logged) when
    /// the bundle cannot be read.
    /// </summary>
    public void LoadAssetsBundleFromPackage(string src, Action<GameObject> onLoaded, string layer) {
        ARPagesController.Instance.StartCoroutine(LoadBundle(src, onLoaded, layer));
    }

    private IEnumerator LoadBundle(string src, Action<GameObject> onLoaded, string layer) {
        string path = Path.Combine(FileManager.PackagePath, GlobalVars.currReadBook.bookID, src);
        AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
        yield return request;
        AssetBundle bundle = request.assetBundle;
        if (bundle == null) {
            DebugLogManager.DebugErrorInfo("LoadAssetsBundleFromPackage: cannot read " + path);
            yield break;
        }
        string name = Path.GetFileNameWithoutExtension(src);
        string[] names = bundle.GetAllAssetNames();
        if (!bundle.Contains(name) && names.Length > 0) {
            name = names[0];
        }
        AssetBundleRequest assetRequest = bundle.LoadAssetAsync<GameObject>(name);
        yield return assetRequest;
        GameObject model = assetRequest.asset as GameObject;
        GameObject obj = null;
        if (model != null && ARPagesController.Instance != null) {
            obj = UnityEngine.Object.Instantiate(model, ARPagesController.Instance.transform);
            SetLayer(obj, layer);
        }
        bundle.Unload(false);
        if (obj == null) {
            DebugLogManager.DebugErrorInfo("LoadAssetsBundleFromPackage: no model in " + path);
            yield break;
        }
        if (onLoaded != null) {
            onLoaded(obj);
        }
    }

    /// <summary>
    /// The page's own copy of the scene's model tagged tag (e.g. the mascot), beside it and on the layer named:
    /// the Animation under it (its parent the copy), which the page may move, show, hide and take away with it.
    /// Null (logged) when no active scene object has the tag or it holds no Animation.
    /// </summary>
    public Animation AddAnimationByTag(string tag, string layer) {
        GameObject target = string.IsNullOrEmpty(tag) ? null : GameObject.FindWithTag(tag);
        if (target == null || target.GetComponentInChildren<Animation>() == null || target.GetComponent<Animation>() != null) {
            DebugLogManager.DebugErrorInfo("AddAnimationByTag: no scene model tagged " + tag + " (an Animation under it)");
            return null;
        }
        GameObject copy = UnityEngine.Object.Instantiate(target, target.transform.parent);
        copy.name = target.name;
        copy.tag = "Untagged";
        SetLayer(copy, layer);
        return copy.GetComponentInChildren<Animation>();
    }

    /// <summary>
    /// Plays the book's audio file src on the page's AudioSource (what played there stops); onPlay gets the clip
    /// as it starts.
    /// </summary>
    public void PlayAudio(string src, Action<AudioClip> onPlay) {
        ARPagesController.Instance.PlayAudio(src, onPlay);
    }

    //a new object of the page (under PageContent) with a RectTransform and the component given
    private static GameObject NewPageObject(string name, Type component) {
        GameObject obj = new GameObject(string.IsNullOrEmpty(name) ? component.Name : Path.GetFileNameWithoutExtension(name), typeof(RectTransform), component);
        obj.transform.SetParent(ARPagesController.Instance.transform, false);
        return obj;
    }

    //the picture src as a texture (null when it cannot be read) to onLoaded, in a later frame
    private static IEnumerator LoadTexture(string src, bool inPackage, Action<Texture2D> onLoaded) {
        Texture2D texture = null;
        if (string.IsNullOrEmpty(src)) {
            yield return null;
        } else if (inPackage) {
            string path = Path.Combine(FileManager.PackagePath, GlobalVars.currReadBook.bookID, src);
            WWW www = new WWW(GlobalVars.LOCAL_FILE_STARTWITH + path);
            yield return www;
            if (string.IsNullOrEmpty(www.error)) {
                texture = www.texture;
            } else {
                DebugLogManager.DebugErrorInfo("LoadImage: " + src + " error = " + www.error);
            }
            www.Dispose();
        } else {
            string path = Path.ChangeExtension(src, null);
            Sprite sprite = Resources.Load<Sprite>(path);
            texture = sprite != null && sprite.texture != null ? sprite.texture : Resources.Load<Texture2D>(path);
            yield return null;
        }
        onLoaded(texture);
    }

    //obj and all under it on the layer named (none: as they are)
    private static void SetLayer(GameObject obj, string layer) {
        if (!string.IsNullOrEmpty(layer)) {
            Animation3D.AddChildNodeLayer(obj.transform, layer);
        }
    }
}