using System;
using System.Collections.Generic;
using UnityEngine;
using BookReader;

/// <summary>
/// A book package installed under FileManager.PackagePath/&lt;bookID&gt;: its script (book.txt), its pages and
/// what has been read of it (GlobalVars.currReadBook while a book is read).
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
    /// <summary>The chapters of a unit book.</summary>
    public Dictionary<string, string> ChapterDic = new Dictionary<string, string>();

    /// <summary>
    /// Loads the book installed as bookID.
    /// </summary>
    public BookObject(string bookID) {
        throw new NotImplementedException("see issue 8");
    }

    public int GetBookPageCount() {
        throw new NotImplementedException("see issue 8");
    }

    /// <summary>The percentage of the pages read.</summary>
    public int GetCurBookReadProcess() {
        throw new NotImplementedException("see issue 8");
    }

    /// <summary>100 once page pageIndex is read.</summary>
    public int GetReadProgress(int pageIndex) {
        throw new NotImplementedException("see issue 8");
    }

    /// <summary>Whether every page is read.</summary>
    public bool ReadAllEnd() {
        throw new NotImplementedException("see issue 8");
    }

    /// <summary>Whether every page is recorded.</summary>
    public bool ReadAllRecordEnd() {
        throw new NotImplementedException("see issue 8");
    }

    /// <summary>The marker key of page pageIndex.</summary>
    public string GetPageKey(int pageIndex) {
        throw new NotImplementedException("see issue 8");
    }

    /// <summary>The script node of page pageIndex.</summary>
    public NodeDesc GetPageData(int pageIndex) {
        throw new NotImplementedException("see issue 8");
    }

    /// <summary>The picture file of page pageIndex.</summary>
    public string GetPageImageName(int pageIndex) {
        throw new NotImplementedException("see issue 8");
    }

    /// <summary>The narration file of page pageIndex.</summary>
    public string GetCurPageAudio(int pageIndex) {
        throw new NotImplementedException("see issue 8");
    }

    /// <summary>The chapter of page pageIndex in a unit book.</summary>
    public string GetPageChapter(int pageIndex) {
        throw new NotImplementedException("see issue 8");
    }

    /// <summary>How many sections have their id in range.</summary>
    public int getSectionsCount(RangeInt range) {
        throw new NotImplementedException("see issue 8");
    }
}
