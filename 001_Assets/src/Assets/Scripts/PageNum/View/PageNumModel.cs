/*
 * Singleton state for the page indicator: it splits the current book's pages into groups of
 * PageObjCount, tracks the last page and group shown, and records which pages are complete in
 * normal and record mode. UpdatePageInfo is the entry point for a page change: it scrolls
 * PageNumView when the group changes and then, after the scroll or at once, asks the current
 * PageGroupItem to animate. pageNumView must be assigned, as PageNumView.Awake does, before
 * UpdatePageInfo or the Add methods are called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class PageNumModel : Singleton<PageNumModel>
{
    public int BeforePageNum = 0; //上一个页码
    public int BeforePageGroup = 0; //上一个页码所在分组
    public PageNumView pageNumView;//页码界面
    public GameObject PageObj; //装页码界面
    public int PageObjCount = 10; //每一组放多少个

    /// <summary>
    /// Keys are one-based group numbers; values are the number of pages in that group.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, int> BookPageCountDic = new System.Collections.Generic.Dictionary<int, int>();//总页数
    public System.Collections.Generic.Dictionary<int, bool> PageCompleteStateDic = new System.Collections.Generic.Dictionary<int, bool>();//已完成页码
    public Dictionary<int, bool> PageRecordCompleteStateDic = new Dictionary<int, bool>();

    private int CurPageIndex;//当前页码
    private int CurGroup;  //当前页码所在组
    public bool IsPlayAudio;

    public void InitDataToPageCountDic()
    {
        BookPageCountDic.Clear();
        PageCompleteStateDic.Clear();
        PageRecordCompleteStateDic.Clear();
        // Example: 23 pages give 3 groups stored as 1→10, 2→10, 3→3; 20 pages give 1→10, 2→10.
        for (int i = 0; i < GetPageCount(); i++)
        {
            if ((i + 1)  < GetPageCount())
            {
                BookPageCountDic.Add(i + 1, PageObjCount);
            }
            else
            {
                BookPageCountDic.Add(i + 1, GetLastPageCount());
            }
        }
    }
    /// <summary>
    /// Adds one because GetCurPage is zero-based while the dictionary keys are one-based.
    /// </summary>
    private int GetCurPageCount(int pageIndex)
    {
        return BookPageCountDic[GetCurPage(pageIndex)+1];
    }

    /// <summary>
    /// Maps a one-based page to its zero-based group: 10 → 0, 11 → 1, 20 → 1; page 0 gives -1.
    /// </summary>
    public int GetCurPage(int pageIndex)
    {
        DebugLogManager.DebugInfo((pageIndex / PageObjCount).ToString() + "@" + pageIndex + "@" + PageObjCount);
        if (pageIndex % PageObjCount == 0)
        {
            return (pageIndex / PageObjCount) - 1;
        }
        return (pageIndex / PageObjCount);
    }
    //计算当前页码第一个的所在页码
    private int CurPageInitIndex(int pageIndex)
    {
        // Example: page 15 is in group 1, giving 11.
        return (GetCurPage(pageIndex)*PageObjCount)+1;
    }

    /// <summary>
    /// Rounds up: 23 pages give 3 groups, 20 give 2.
    /// </summary>
    private int GetPageCount()
    {
        int pageCount = GlobalVars.currReadBook.GetBookPageCount();
        int page = 0;
        if (pageCount % PageObjCount == 0)
        {
            page = pageCount / PageObjCount;
        }
        else
        {
            page = (pageCount / PageObjCount)+1;
        }
        return page;
    }

    /// <summary>
    /// Pages in the last group: 23 gives 3, 20 gives 10.
    /// </summary>
    private int GetLastPageCount()
    {
        int pageCount = GlobalVars.currReadBook.GetBookPageCount();
        if (pageCount % PageObjCount == 0)
        {
            return PageObjCount;
        }
        else
        {
            return (pageCount % PageObjCount);
        }
    }

    /// <summary>
    /// Pages from group 1 on read like "15/23" with the book's total; group 0 pages show the bare
    /// number.
    /// </summary>
    private string GetShowPageTextInfo(int pageIndex)
    {
        if (GetCurPage(pageIndex) >= 1)
        {
            if (pageIndex != PageObjCount)
            {
                return pageIndex.ToString() + "/" + GlobalVars.currReadBook.GetBookPageCount().ToString();
            }
        }
        return pageIndex.ToString();
    }
    //更新页码
    public void UpdatePageInfo(int pageIndex)
    {
        pageNumView.InitEffect();
        CurPageIndex = pageIndex;
        Debug.Log("当前页码===="+pageIndex);
        Debug.Log("当前页码是分组的第==="+GetCurPage(pageIndex)+"===页");
        CurGroup = GetCurPage(pageIndex);
        // Scroll distance per group; books with 60 or more page images use the larger step.
        float pos = 99.78f;
        if (GlobalVars.currReadBook.pageImagesList.Count >= 60)
        {
            pos = 112f;
        }
        // A group change turns off the per-page turn sound, plays clip 5 and scrolls by the group
        // difference times the step, with ShowPageNum as the scroll's end callback. Example: from
        // group 0 to 2 with the 99.78 step scrolls up 199.56.
        if (GetCurPage(pageIndex) < BeforePageGroup)
        {
            IsPlayAudio = false;
            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/TurnPage/5", false);
            pageNumView.DownScroll(ShowPageNum, (BeforePageGroup - GetCurPage(pageIndex)) * pos);
        }
        else if (GetCurPage(pageIndex) > BeforePageGroup)
        {
            IsPlayAudio = false;
            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/TurnPage/5", false);
            Debug.Log("当前计算值====="+ GetCurPage(pageIndex).ToString() + "=====" + BeforePageGroup + "======" + ((GetCurPage(pageIndex) - BeforePageGroup) * 99.78f).ToString());
            pageNumView.UpScroll(ShowPageNum, (GetCurPage(pageIndex) - BeforePageGroup) * pos);
        }
        else
        {
            IsPlayAudio = true;
            ShowPageNum();
        }
        // Updated after the comparisons above, so they still see the previous group.
        BeforePageGroup = GetCurPage(pageIndex);
    }


    //动画
    private void ShowPageNum()
    {
        //当前组
        GameObject curPageObj = pageNumView.GetCurPageGroupObj(GetCurPage(CurPageIndex));
        PageGroupItem curItem = curPageObj.GetComponent<PageGroupItem>();
        Debug.Log(BookPageCountDic.Count);
        foreach (KeyValuePair<int, int> pair in BookPageCountDic)
        {
            Debug.Log("key="+pair.Key+"v==="+pair.Value);
        }
        // The count passed is the number of pages in the current group.
        curItem.PlayAnim(CurPageIndex, BookPageCountDic[GetCurPage(CurPageIndex)+1],CurGroup);
    }
    private void UpdateCompleteState(int pageIndex)
    {
        GameObject curPageObj = pageNumView.GetCurPageGroupObj(GetCurPage(pageIndex));
        PageGroupItem curItem = curPageObj.GetComponent<PageGroupItem>();
        curItem.UpdatePageComplte(pageIndex);
    }

    /// <summary>
    /// Only the presence of the key counts; the stored value is not read.
    /// </summary>
    public bool CompleteState(int pageIndex)
    {
        if (PageCompleteStateDic.ContainsKey(pageIndex) == false)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Duplicates are ignored, so only the first completion of a page refreshes its button.
    /// </summary>
    public void AddDataCompleteDic(int pageIndex)
    {
        if (PageCompleteStateDic.ContainsKey(pageIndex) == false)
        {
            PageCompleteStateDic.Add(pageIndex, true);
            UpdateCompleteState(pageIndex);
        }
    }
    public bool RecordCompleteState(int pageIndex)
    {
        if (PageRecordCompleteStateDic.ContainsKey(pageIndex) == false)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Same as AddDataCompleteDic, for the record-mode set.
    /// </summary>
    public void AddDataRecordCompleteDic(int pageIndex)
    {
        if (PageRecordCompleteStateDic.ContainsKey(pageIndex) == false)
        {
            PageRecordCompleteStateDic.Add(pageIndex, true);
            UpdateCompleteState(pageIndex);
        }
    }

    public void InitData()
    {
        InitDataToPageCountDic();
    }
}
