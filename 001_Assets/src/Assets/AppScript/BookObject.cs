using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using BookReader;

/// <summary>
/// A book package installed under FileManager.PackagePath/&lt;bookID&gt;: its script (book.txt, ReaderParse3 form:
/// a root #Parallel with the book's attributes, book-level nodes, then each #Section with its Pages/Page lines),
/// its pages and what has been read of it (GlobalVars.currReadBook while a book is read). A page is read once the
/// reader has marked it complete (PageNumModel.PageCompleteStateDic), recorded once AudioRecord has saved
/// RecordPath/&lt;bookID&gt;/&lt;page&gt;.mp3.
/// </summary>
public class BookObject {
    /// <summary>The book's id: also its folder under FileManager.PackagePath.</summary>
    public string bookID;
    /// <summary>The book type (one of GlobalVars' book types, e.g. GlobalVars.TEXTREAD).</summary>
    public string feature;
    /// <summary>The cover picture's file name.</summary>
    public string cover;
    /// <summary>Whether the book has both Chinese and English audio.</summary>
    public bool isBilingual;
    /// <summary>The book's read mode (the script's readMode: 0 or 1).</summary>
    public int readMode;
    /// <summary>The picture file of every page, in page order.</summary>
    public List<string> pageImagesList = new List<string>();
    /// <summary>The pages that have no marker to scan.</summary>
    public List<int> noMarkerPagesList = new List<int>();
    /// <summary>The chapters of a unit book: page index → its chapter (chapter|lesson|isLast).</summary>
    public Dictionary<string, string> ChapterDic = new Dictionary<string, string>();
    /// <summary>The script's root node (the reader builds bookTree from it).</summary>
    public NodeDesc bookData;

    //the script node of each page, by index
    private SortedDictionary<int, NodeDesc> pages = new SortedDictionary<int, NodeDesc>();
    //the id of each section
    private List<int> sectionIds = new List<int>();

    /// <summary>
    /// Loads the book installed as bookID (throws if its script is missing).
    /// </summary>
    public BookObject(string bookID) {
        this.bookID = bookID;
        string text = File.ReadAllText(Path.Combine(FileManager.PackagePath, bookID, "book.txt"));
        //ReaderParse3 makes a node of every line: leave out blank ones (a trailing newline)
        IEnumerable<string> lines = text.TrimStart('\uFEFF').Split('\n').Where(l => l.Trim().Length > 0);
        bookData = ReaderParse3.CreateNodeTree(ReaderParse3.Parse(string.Join("\n", lines)));
        if (bookData == null) {
            return;
        }
        feature = GetAttribute(bookData, "feature");
        cover = GetAttribute(bookData, "cover");
        string bilingual = GetAttribute(bookData, "isBilingual");
        isBilingual = bilingual == "1" || (bilingual != null && bilingual.ToLower() == "true");
        int.TryParse(GetAttribute(bookData, "readMode"), out readMode);
        Collect(bookData);
        foreach (KeyValuePair<int, NodeDesc> page in pages) {
            string image = GetAttribute(page.Value, "image");
            if (!string.IsNullOrEmpty(image)) {
                pageImagesList.Add(image);
            }
            if (string.IsNullOrEmpty(GetAttribute(page.Value, "key"))) {
                noMarkerPagesList.Add(page.Key);
            }
            string chapter = GetAttribute(page.Value, "chapter");
            if (!string.IsNullOrEmpty(chapter)) {
                ChapterDic[page.Key.ToString()] = chapter;
            }
        }
    }

    private void Collect(NodeDesc desc) {
        int number;
        if (desc.typeName == "Section" && int.TryParse(GetAttribute(desc, "id"), out number)) {
            sectionIds.Add(number);
        } else if (desc.typeName == "Page" && int.TryParse(GetAttribute(desc, "index"), out number)) {
            pages[number] = desc;
        }
        foreach (NodeDesc child in desc.children) {
            Collect(child);
        }
    }

    private static string GetAttribute(NodeDesc desc, string name) {
        string value;
        return desc != null && desc.attributes.TryGetValue(name, out value) ? value : null;
    }

    private string GetPageAttribute(int pageIndex, string name) {
        NodeDesc page;
        return pages.TryGetValue(pageIndex, out page) ? GetAttribute(page, name) : null;
    }

    private int ReadPageCount() {
        Dictionary<int, bool> complete = Singleton<PageNumModel>.Instance.PageCompleteStateDic;
        return pages.Keys.Count(complete.ContainsKey);
    }

    public int GetBookPageCount() {
        return pages.Count;
    }

    /// <summary>The percentage of the pages read.</summary>
    public int GetCurBookReadProcess() {
        if (pages.Count == 0) {
            return 0;
        }
        return ReadPageCount() * 100 / pages.Count;
    }

    /// <summary>100 once page pageIndex is read, else 0.</summary>
    public int GetReadProgress(int pageIndex) {
        return pages.ContainsKey(pageIndex) && Singleton<PageNumModel>.Instance.CompleteState(pageIndex) ? 100 : 0;
    }

    /// <summary>Whether every page is read.</summary>
    public bool ReadAllEnd() {
        return ReadPageCount() == pages.Count;
    }

    /// <summary>Whether every page is recorded.</summary>
    public bool ReadAllRecordEnd() {
        string folder = Path.Combine(FileManager.RecordPath, bookID);
        return pages.Keys.All(index => File.Exists(Path.Combine(folder, index + ".mp3")));
    }

    /// <summary>The marker key of page pageIndex (null: none).</summary>
    public string GetPageKey(int pageIndex) {
        return GetPageAttribute(pageIndex, "key");
    }

    /// <summary>The script node of page pageIndex.</summary>
    public NodeDesc GetPageData(int pageIndex) {
        NodeDesc page;
        return pages.TryGetValue(pageIndex, out page) ? page : null;
    }

    /// <summary>The picture file of page pageIndex.</summary>
    public string GetPageImageName(int pageIndex) {
        return GetPageAttribute(pageIndex, "image");
    }

    /// <summary>The narration file of page pageIndex.</summary>
    public string GetCurPageAudio(int pageIndex) {
        return GetPageAttribute(pageIndex, "audio");
    }

    /// <summary>The chapter of page pageIndex in a unit book (chapter|lesson|isLast).</summary>
    public string GetPageChapter(int pageIndex) {
        return GetPageAttribute(pageIndex, "chapter");
    }

    /// <summary>How many sections have their id in range (both ends included).</summary>
    public int getSectionsCount(RangeInt range) {
        return sectionIds.Count(id => id >= range.start && id <= range.end);
    }
}
