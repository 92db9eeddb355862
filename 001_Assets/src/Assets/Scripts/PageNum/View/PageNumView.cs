/*
 * Owns the scrolling list of page-number groups: on Awake it registers with PageNumModel, fills
 * the model's group sizes and builds one PageGroupItem per group. The model calls UpScroll or
 * DownScroll on a group change; Update then moves the content in fixed steps toward the target and
 * runs the supplied callback on arrival.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class PageNumView : MonoBehaviour
{
    private System.Action EndCallBack;
    private GameObject ScrollViewObj;
    private RectTransform ContentObj;

    private bool IsUp = true;
    private bool IsScroll;
    private float AddTime;
    private float SrcollY;
    private float TargetY;
    private float ScrollValue = 90;

    /// <summary>
    /// Order matters: the model's dictionary must be filled before InitGroupItemData reads it, and
    /// BeforePageNum and BeforePageGroup are reset so the first page change starts fresh.
    /// </summary>
    void Awake()
    {
        ScrollViewObj = transform.Find("ScrollView").gameObject;
        ContentObj = ScrollViewObj.transform.Find("Viewport/Content").GetComponent<RectTransform>();
        Singleton<PageNumModel>.Instance.pageNumView = this;
        Singleton<PageNumModel>.Instance.InitDataToPageCountDic();
        InitGroupItemData();
        ContentObj.localPosition = Vector3.zero;
        SrcollY = 0;
        Singleton<PageNumModel>.Instance.BeforePageNum = 0;
        Singleton<PageNumModel>.Instance.BeforePageGroup = 0;
    }

    /// <summary>
    /// Targets add up across calls, and a newer call replaces any pending callback.
    /// </summary>
    public void UpScroll(System.Action EndCall,float value)
    {
        EndCallBack = EndCall;
        TargetY += value;
        IsUp = true;
        IsScroll = true;
    }

    public void DownScroll(System.Action EndCall,float value)
    {
        EndCallBack = EndCall;
        TargetY -= value;
        IsUp = false;
        IsScroll = true;
    }

    void Update()
    {
        if (IsScroll)
        {
            // A step happens only once more than 0.03 s has built up since the last one.
            if (AddTime <= 0.03f)
            {
                AddTime += Time.deltaTime;
            }
            else
            {
                if (IsUp)
                {
                    if (SrcollY < TargetY)
                    {
                        // Moves 10 units per step, clamped to the target: a 199.56 climb from 0
                        // takes 19 steps of 10 and a final one to 199.56.
                        SrcollY = Mathf.Min(SrcollY + 10f, TargetY);
                        ContentObj.localPosition = new Vector3(ContentObj.localPosition.x, SrcollY, ContentObj.localPosition.z);
                        AddTime = 0;
                    }
                    else
                    {
                        IsScroll = false;
                        AddTime = 0;
                        // Resyncs from the actual position before the callback, which in the model
                        // starts the group animation.
                        SrcollY = ContentObj.localPosition.y;
                        if (EndCallBack != null)
                        {
                            EndCallBack();

                        }
                    }
                }
                else
                {
                    if (SrcollY > TargetY)
                    {
                        SrcollY = Mathf.Max(SrcollY - 10f, TargetY);
                        ContentObj.localPosition = new Vector3(ContentObj.localPosition.x, SrcollY, ContentObj.localPosition.z);
                        AddTime = 0;
                    }
                    else
                    {
                        IsScroll = false;
                        AddTime = 0;
                        SrcollY = ContentObj.localPosition.y;
                        if (EndCallBack != null)
                        {
                            EndCallBack();

                        }
                    }
                }
            }
        }
    }



    /// <summary>
    /// Hides every group, then shows one per dictionary entry with the page count of key i + 1; the
    /// content needs at least as many children as there are groups.
    /// </summary>
    private void InitGroupItemData()
    {
        int count = ContentObj.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            ContentObj.transform.GetChild(i).gameObject.SetActive(false);
        }
        if (Singleton<PageNumModel>.Instance.BookPageCountDic.Count > 0)
        {
            for (int i = 0; i < Singleton<PageNumModel>.Instance.BookPageCountDic.Count; i++)
            {
                Transform tr = ContentObj.transform.GetChild(i);
                PageGroupItem item = tr.GetComponent<PageGroupItem>();
                if (item == null)
                {
                    item = tr.gameObject.AddComponent<PageGroupItem>();
                }
                item.InitInfo(i, Singleton<PageNumModel>.Instance.BookPageCountDic[i + 1]);
                tr.gameObject.SetActive(true);
            }
        }
    }

    public void ShowPageText(string text)
    {
        DebugLogManager.DebugInfo("更新页码===" + text);
    }

    //获取当前屏幕组
    public GameObject GetCurPageGroupObj(int gorup)
    {
        // gorup is zero-based, as returned by PageNumModel.GetCurPage.
        return ContentObj.transform.GetChild(gorup).gameObject;
        
    }

    /// <summary>
    /// Clears the highlights of every group that has a PageGroupItem before a new page change.
    /// </summary>
    public void InitEffect()
    {
        for (int i = 0; i < ContentObj.transform.childCount; i++)
        {
            Transform tr = ContentObj.transform.GetChild(i);
            PageGroupItem item = tr.GetComponent<PageGroupItem>();
            if (item != null)
            {
                item.InitEffect();
            }
        }
    }
}
