using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BookReader;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reader's page side ("PageContent"): builds and ticks the book's node tree, runs the page found or chosen.
/// A page runs in its section: free pages (Pages isFree) as they are found, the others in turn. A page is read
/// once (PAGE_COMPLETE with its index); all read gives BOOK_COMPLETE, except for audio and video books, which
/// end when their player bar has played to the end (PerformanceController.ReadCompleteCheck), and dubbing books,
/// which PerformanceController ends at the PAGE_COMPLETE that completes them.
/// </summary>
public class ARPagesController : MonoBehaviour {
    private static ARPagesController instance;

    public static ARPagesController Instance {
        get {
            return instance;
        }
    }

    public NodeTree pageTree { get; set; }
    public Section CurrSection { get; set; }
    //index of the page being read (-1: none yet)
    public int currPageIndex { get; set; } = -1;
    public bool IsNewPage { get; set; }
    public string LastEventName { get; set; }

    private NodeTree bookTree;
    private List<Section> sections = new List<Section>();
    //sections that have run to their end (SECTION_COMPLETE told)
    private HashSet<Section> completeSections = new HashSet<Section>();
    private Page currPage;
    //pages read in this reading
    private HashSet<int> readPages = new HashSet<int>();
    private AudioSource audioSource;
    //all pages read: BOOK_COMPLETE once this frame's nodes have had their say (a node tells its step after the page)
    private bool bookComplete;
    //each PlayAudio gets a number: a file still loading is dropped once another audio starts
    private int audioId;

    void Awake() {
        instance = this;
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null) {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.playOnAwake = false;
    }

    void Start() {
        bookTree = new NodeTree(GlobalVars.currReadBook.bookData);
        ARReadController.Instance.bookTree = bookTree;
        CollectSections(bookTree.rootNode);
        foreach (Section section in sections) {
            Section s = section;
            if (s.pagesNode != null) {
                s.pagesNode.pageReadComplete = index => MarkPageRead(index);
                s.pagesNode.nextPageAction = index => OnNextPage(s, index);
            }
        }
        AddPageMarkers();
    }

    void Update() {
        if (bookTree == null) {
            return;
        }
        bookTree.rootNode.Tick();
        foreach (Section section in sections) {
            Status status = section.getStatus();
            if (status == Status.Running) {
                completeSections.Remove(section);
            } else if (status == Status.Success && completeSections.Add(section)) {
                ARReadController.Instance.OnSectionComplete(section.id);
            }
        }
        if (bookComplete) {
            bookComplete = false;
            ARReadController.Instance.DispatchEvent(ReadEvent.BOOK_COMPLETE, 0);
        }
    }

    void OnDestroy() {
        if (bookTree != null) {
            bookTree.rootNode.Destroy();
            bookTree = null;
        }
        if (instance == this) {
            instance = null;
        }
        ARReadController.Instance.EndRead();
    }

    private void CollectSections(Node node) {
        if (node is Section) {
            sections.Add(node as Section);
        }
        foreach (Node child in node.children) {
            CollectSections(child);
        }
    }

    //the book's page markers, known to the AR camera when the scene has one: a marker seen finds its page.
    //A page's marker is its picture as the install left it (FileManager.ConvertMarkers: <book>/Markers/<image>).
    private void AddPageMarkers() {
        if (FindObjectOfType<VoidARBehaviour>() == null) {
            return;
        }
        string folder = Path.Combine(FileManager.PackagePath, GlobalVars.currReadBook.bookID, "Markers");
        foreach (Page page in AllPages()) {
            if (string.IsNullOrEmpty(page.key)) {
                continue;
            }
            string image = GlobalVars.currReadBook.GetPageImageName(page.index);
            if (string.IsNullOrEmpty(image)) {
                DebugLogManager.DebugErrorInfo("AddPageMarkers: page " + page.index + " (marker " + page.key + ") has no image");
                continue;
            }
            BookMarker marker = new BookMarker(page.key, OnMarker);
            marker.storageType = VoidAR.StorageType.Absolute;
            marker.SetPath(Path.Combine(folder, Path.GetFileName(image)));
            VoidAR.GetInstance().addTargetNew(marker);
        }
        VoidAR.GetInstance().FinishAddImageTarget();
    }

    private void OnMarker(BookMarker marker, bool isFind) {
        if (isFind) {
            OnFind(marker.markerKey);
        }
    }

    private IEnumerable<Page> AllPages() {
        foreach (Section section in sections) {
            if (section.pagesNode == null) {
                continue;
            }
            foreach (Node node in section.pagesNode.children) {
                if (node is Page) {
                    yield return node as Page;
                }
            }
        }
    }

    private Section SectionOfPage(int pageIndex) {
        return sections.Find(s => s.pagesNode != null && s.pagesNode.children.Exists(p => (p as Page) != null && (p as Page).index == pageIndex));
    }

    /// <summary>
    /// A page marker was seen by the camera: its page runs (again).
    /// </summary>
    public void OnFind(string key) {
        foreach (Page page in AllPages()) {
            if (page.key == key) {
                ReadPage(page.index, false);
                return;
            }
        }
        DebugLogManager.DebugInfo("OnFind: no page with marker " + key);
    }

    /// <summary>
    /// Runs page pageIndex (isClick: chosen by hand). Pages read in turn run only the one whose turn it is.
    /// </summary>
    public void ReadPage(int pageIndex, bool isClick) {
        Section section = SectionOfPage(pageIndex);
        if (section == null) {
            DebugLogManager.DebugErrorInfo("ReadPage: the book has no page " + pageIndex);
            return;
        }
        Pages pages = section.pagesNode;
        if (!pages.isFree && section.getStatus() == Status.Running && pages.currPageIndex != pageIndex) {
            DebugLogManager.DebugInfo("ReadPage: pages of section " + section.id + " are read in turn, not " + pageIndex);
            return;
        }
        DebugLogManager.DebugInfo("ReadPage " + pageIndex + (isClick ? " (chosen)" : ""));
        EnterSection(section);
        if (!pages.isFree) {
            Page turn = pages.GetPageByIndex(pageIndex);
            if (turn.getStatus() != Status.Running || turn == currPage) {
                turn.Reset();
            }
            ShowPage(turn);
            pages.SetActive(true);
            return;
        }
        StopAudioSource();
        pages.SetCurrPageIndex(pageIndex);
        ShowPage(pages.currPageNode);
    }

    /// <summary>
    /// Goes to section sectionId: it runs anew from its first page.
    /// </summary>
    public void GoToSection(int sectionId) {
        Section section = sections.Find(s => s.id == sectionId);
        if (section == null) {
            DebugLogManager.DebugErrorInfo("GoToSection: the book has no section " + sectionId);
            return;
        }
        StopAudioSource();
        LeavePage(section);
        section.Reset();
        completeSections.Remove(section);
        EnterSection(section);
        Pages pages = section.pagesNode;
        if (pages != null && pages.isFree && pages.children.Count > 0) {
            ReadPage((pages.children[0] as Page).index, false);
        }
    }

    //section becomes the current one (told by SECTION_ENTER); one that has run to its end runs again
    private void EnterSection(Section section) {
        if (section.getStatus() != Status.Running) {
            section.Reset();
            completeSections.Remove(section);
        }
        if (CurrSection == section) {
            return;
        }
        LeavePage(section);
        CurrSection = section;
        ARReadController.Instance.DispatchEvent(ReadEvent.SECTION_ENTER, section.id);
    }

    //the page being read, when not of section next, stops and leaves the screen
    private void LeavePage(Section next) {
        if (currPage != null && (next.pagesNode == null || !next.pagesNode.children.Contains(currPage))) {
            currPage.Destroy();
            currPage.Stop(Status.Failure);
        }
    }

    //the page now read: its tree, the page bar, a unit book's chapter
    private void ShowPage(Page page) {
        currPage = page;
        currPageIndex = page.index;
        pageTree = new NodeTree(page.children.Count > 0 ? page.children[0] : page);
        IsNewPage = true;
        if (Singleton<PageNumModel>.Instance.pageNumView != null) {
            Singleton<PageNumModel>.Instance.UpdatePageInfo(page.index);
        }
        if (GlobalVars.currReadBook.feature == GlobalVars.UNITREAD && GlobalVars.currReadBook.GetPageChapter(page.index) != null) {
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.UnitUI);
            UnitView.Instance.UpdateInfo(page.index);
        }
    }

    //pages read in turn: the one before has ended, the next (-1: none) is shown
    private void OnNextPage(Section section, int pageIndex) {
        if (section.pagesNode.isFree) {
            return;
        }
        if (currPage != null && currPage.getStatus() == Status.Success && section.pagesNode.children.Contains(currPage)) {
            MarkPageRead(currPage.index);
        }
        if (pageIndex == -1) {
            return;
        }
        if (CurrSection == null) {
            EnterSection(section);
        }
        if (section != CurrSection) {
            return;
        }
        //its turn has come: it runs once found or chosen (ReadPage)
        ShowPage(section.pagesNode.GetPageByIndex(pageIndex));
    }

    /// <summary>
    /// The page being read is read (endPage: it also ends now). True the first time for the page.
    /// </summary>
    public bool OnPageReadComplete(bool endPage) {
        if (currPageIndex == -1) {
            return false;
        }
        bool first = MarkPageRead(currPageIndex);
        if (endPage && CurrSection != null && CurrSection.pagesNode != null) {
            CurrSection.pagesNode.CurrPageComplete();
        }
        return first;
    }

    private bool MarkPageRead(int pageIndex) {
        if (!readPages.Add(pageIndex)) {
            return false;
        }
        ARReadController.Instance.DispatchEvent(ReadEvent.PAGE_COMPLETE, pageIndex);
        if (readPages.Count == GlobalVars.currReadBook.GetBookPageCount() && !ARReadController.Instance.isNormalBook && GlobalVars.currReadBook.feature != GlobalVars.DUBBING) {
            bookComplete = true;
        }
        return true;
    }

    /// <summary>
    /// The AudioSource the page's audio plays on.
    /// </summary>
    public AudioSource GetAudioSource() {
        return audioSource;
    }

    /// <summary>
    /// Plays the book's audio file src (in its package folder); onPlay gets the clip as it starts. Another audio
    /// started meanwhile drops this one; a missing file plays nothing.
    /// </summary>
    public void PlayAudio(string src, Action<AudioClip> onPlay) {
        StopAudioSource();
        StartCoroutine(LoadAudio(src, onPlay, audioId));
    }

    private IEnumerator LoadAudio(string src, Action<AudioClip> onPlay, int id) {
        string path = Path.Combine(FileManager.PackagePath, GlobalVars.currReadBook.bookID, src);
        WWW www = new WWW(GlobalVars.LOCAL_FILE_STARTWITH + path);
        yield return www;
        if (id != audioId) {
            www.Dispose();
            yield break;
        }
        if (!string.IsNullOrEmpty(www.error)) {
            DebugLogManager.DebugErrorInfo("PlayAudio: " + src + " error = " + www.error);
            www.Dispose();
            yield break;
        }
        AudioClip clip = www.GetAudioClip(false);
        www.Dispose();
        audioSource.clip = clip;
        audioSource.time = 0;
        audioSource.Play();
        if (onPlay != null) {
            onPlay(clip);
        }
    }

    private void StopAudioSource() {
        audioId++;
        audioSource.Stop();
    }

    /// <summary>
    /// Plays clip (a recording) on the page's AudioSource, dropping the audio playing or loading.
    /// </summary>
    public void PlayAudio(AudioClip clip) {
        StopAudioSource();
        if (clip == null) {
            return;
        }
        audioSource.clip = clip;
        audioSource.time = 0;
        audioSource.Play();
    }

    /// <summary>
    /// Stops what the page's AudioSource plays; a file still loading plays when it comes (a node that starts its
    /// audio as its panel opens keeps it: the recording panel stops the page's audio as it opens).
    /// </summary>
    public void StopAudio() {
        audioSource.Stop();
    }

    /// <summary>
    /// A hot-spot of the page: the book's picture src (none: an invisible one) at rect's x, y, rect's size. A tap on
    /// it is a tap on the page's ARButton whose key is key (ignored while ARReadController.ARDisabled).
    /// </summary>
    public GameObject CreateHotObject(string src, Rect rect, string key) {
        Vector2 size = new Vector2(rect.width, rect.height);
        Image image = ARReadController.Instance.AddUIImage(src, true, img => img.rectTransform.sizeDelta = size);
        GameObject hot = image.gameObject;
        hot.name = "Hot_" + key;
        if (string.IsNullOrEmpty(src)) {
            image.color = Color.clear;
        }
        ImageEffectManager.Instance.GetCenterData(null, image.rectTransform, rect.x, rect.y);
        image.rectTransform.sizeDelta = size;
        hot.AddComponent<Button>().onClick.AddListener(() => OnHotClick(key));
        return hot;
    }

    private void OnHotClick(string key) {
        if (ARReadController.Instance.ARDisabled || pageTree == null) {
            return;
        }
        ARButton button = FindARButton(pageTree.rootNode, key);
        if (button != null) {
            button.OnClick();
        }
    }

    private static ARButton FindARButton(Node node, string key) {
        if (node is ARButton && (node as ARButton).key == key) {
            return node as ARButton;
        }
        foreach (Node child in node.children) {
            ARButton found = FindARButton(child, key);
            if (found != null) {
                return found;
            }
        }
        return null;
    }
}
