/*
 * Drives one group of up to ten page-number buttons in the page indicator: it sizes the group's
 * top background, numbers its child buttons, and animates a move from the previously shown page to
 * a new one. PlayAnim plays a turn sound, turns the model's BeforePageNum into a start slot and
 * hands off to RightGetPageObj or LeftGetPageObj. Each PageNumItem that animates calls back
 * through the public AnimIndex, so the highlight ripples slot by slot until the item holding the
 * target page plays its current-page effect and writes that page back to BeforePageNum. That item
 * then calls ShowTopImg and UpdateCurPageComplete to show the enlarged number on top.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class PageGroupItem : MonoBehaviour
{
    private GameObject PageNumObj;
    private RectTransform TopBG;
    private Vector2 InitSize;
    private GameObject ShowObj;
    private Image ShowImg;
    private Text ShowImgNum;
    /// <summary>
    /// AddValue and OneValue feed GetTopBGWidth: the first button takes OneValue and each further
    /// button adds AddValue.
    /// </summary>
    private float AddValue = 69;
    private float OneValue = 97;
    private bool IsInit = false;
    private Animation anim;
    /// <summary>
    /// Public because PageNumItem.WaitAnim steps it by one and passes it back into RightGetPageObj
    /// or LeftGetPageObj; going right it is a zero-based child index, going left it is one more
    /// than the child index read.
    /// </summary>
    public int AnimIndex;
    private int PageNum;  //按钮上原始数据
    public int TotalPageNum; //左右移动的原始数据
    private int Mark;

    /// <summary>
    /// Looks up and caches the child objects once; InitInfo runs it, so InitEffect, PlayAnim and
    /// ShowTopImg rely on InitInfo having been called first.
    /// </summary>
    void Init()
    {
        if (!IsInit)
        {
            PageNumObj = transform.Find("PageNumObj").gameObject;
            TopBG = transform.Find("TopBG").GetComponent<RectTransform>();
            ShowObj = transform.Find("ShowObj").gameObject;
            ShowImg = ShowObj.transform.Find("ShowImg").GetComponent<Image>();
            ShowImgNum = ShowImg.transform.Find("Text").GetComponent<Text>();
            InitSize = ShowImg.rectTransform.sizeDelta;
            anim = ShowImg.GetComponent<Animation>();
            IsInit = true;
        }
    }

    public void InitInfo(int groupNum, int pageNum)
    {
        Init();
        TopBG.sizeDelta = new Vector2(GetTopBGWidth(pageNum), TopBG.sizeDelta.y);
        InitPageObjData(groupNum, pageNum);
    }

    /// <summary>
    /// Example: 3 buttons give 97 + 2 × 69 = 235, and a single button gives 97.
    /// </summary>
    private float GetTopBGWidth(int pageNum)
    {
        return OneValue + (pageNum - 1) * AddValue;
    }

    /// <summary>
    /// Hides every slot, then shows and numbers only the first pageNum, so PageNumObj needs at
    /// least pageNum children. Slots get one-based numbers, so slot index 2 in group 1 becomes page
    /// 13 inside SetInfo.
    /// </summary>
    private void InitPageObjData(int groupNum, int pageNum)
    {
        int count = PageNumObj.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            PageNumObj.transform.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < pageNum; i++)
        {
            Transform tr = PageNumObj.transform.GetChild(i);
            PageNumItem item = tr.GetComponent<PageNumItem>();
            if (item == null)
            {
                item = tr.gameObject.AddComponent<PageNumItem>();
            }
            item.SetInfo(groupNum, i + 1);
            tr.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the enlarged top number and stops every item's animation so a new run starts without
    /// leftover highlights.
    /// </summary>
    public void InitEffect()
    {
        ShowObj.SetActive(false);
        for (int i = 0; i < PageNumObj.transform.childCount; i++)
        {
            Transform tr = PageNumObj.transform.GetChild(i);
            PageNumItem item = tr.GetComponent<PageNumItem>();
            if (item != null)
            {
                item.InitEffect();
            }
        }
    }


    /// <summary>
    /// BeforePageNum in the model is rewritten here into a position inside this group before it is
    /// used as the start index; it only becomes pageNum when the chain reaches the target item.
    /// </summary>
    public void PlayAnim(int pageNum,int totlePageNum,int curGroup)
    {
        InitEffect();
        PageNum = pageNum;
        TotalPageNum = totlePageNum;
       
        // The turn sound follows the distance between old and new page: 1, 2 or 3 pages pick clips
        // 1 to 3, and any other distance, zero included, picks clip 4. IsPlayAudio is false after
        // a group change, where the model plays its own scroll sound.
        if (Singleton<PageNumModel>.Instance.IsPlayAudio)
        {
            if (pageNum > Singleton<PageNumModel>.Instance.BeforePageNum)
            {
                if (pageNum - Singleton<PageNumModel>.Instance.BeforePageNum == 1)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/TurnPage/1", false);
                }
                else if (pageNum - Singleton<PageNumModel>.Instance.BeforePageNum == 2)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/TurnPage/2", false);
                }
                else if (pageNum - Singleton<PageNumModel>.Instance.BeforePageNum == 3)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/TurnPage/3", false);
                }
                else
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/TurnPage/4", false);
                }
            }
            else
            {
                if (Singleton<PageNumModel>.Instance.BeforePageNum - pageNum == 1)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/TurnPage/1", false);
                }
                else if (Singleton<PageNumModel>.Instance.BeforePageNum - pageNum == 2)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/TurnPage/2", false);
                }
                else if (Singleton<PageNumModel>.Instance.BeforePageNum - pageNum == 3)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/TurnPage/3", false);
                }
                else
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/TurnPage/4", false);
                }
            }
        }
        // A zero BeforePageNum, as left by PageNumView.Awake, means no page has been shown, so the
        // run starts from the first slot.
        if (Singleton<PageNumModel>.Instance.BeforePageNum == 0)
        {
            AnimIndex = 0;
        }
        // Equal page numbers take the left branch.
        if (Singleton<PageNumModel>.Instance.BeforePageNum < pageNum) //右移
        {
            Debug.Log("向右======="+Singleton<PageNumModel>.Instance.BeforePageNum+"==="+pageNum);
            if (Singleton<PageNumModel>.Instance.BeforePageNum != 0)
            {

                // Group 0 page numbers already equal slot positions, so they are used as they are.
                // For later groups, staying in the same group maps the old page to its slot, e.g.
                // 25 in group 2 gives 25 % 20 = 5, while coming from another group restarts at
                // slot 0.
                if (curGroup > 0)
                {
                    if (Singleton<PageNumModel>.Instance.GetCurPage(Singleton<PageNumModel>.Instance.BeforePageNum) == Singleton<PageNumModel>.Instance.GetCurPage(pageNum))
                    {
                        Singleton<PageNumModel>.Instance.BeforePageNum = Singleton<PageNumModel>.Instance.BeforePageNum % (curGroup * 10);
                        Debug.Log("======" + Singleton<PageNumModel>.Instance.BeforePageNum);
                    }
                    else
                    {
                        Singleton<PageNumModel>.Instance.BeforePageNum = 0;
                    }
                }
                // The right chain starts at child AnimIndex, which holds the page after the old
                // one: from 3 to 6 in group 0 it visits pages 4 and 5, then marks 6 as current.
                AnimIndex = Singleton<PageNumModel>.Instance.BeforePageNum;
            }
        
            RightGetPageObj(AnimIndex);
        }
        else //左移
        {
          
            Debug.Log("向左=======" + Singleton<PageNumModel>.Instance.BeforePageNum + "===" + pageNum);
            if (Singleton<PageNumModel>.Instance.BeforePageNum != 0)
            {

                if (curGroup > 0)
                {
                    if (Singleton<PageNumModel>.Instance.GetCurPage(Singleton<PageNumModel>.Instance.BeforePageNum) == Singleton<PageNumModel>.Instance.GetCurPage(pageNum))
                    {
                        // A multiple of ten is the group's last page and maps to 10, e.g. 30 in
                        // group 2 gives 30 / 3 = 10; other pages map by the modulo as in the right
                        // branch.
                        if (Singleton<PageNumModel>.Instance.BeforePageNum % 10 == 0)
                        {
                            Singleton<PageNumModel>.Instance.BeforePageNum = Singleton<PageNumModel>.Instance.BeforePageNum / (curGroup + 1);
                        }
                        else
                        {
                            Singleton<PageNumModel>.Instance.BeforePageNum = Singleton<PageNumModel>.Instance.BeforePageNum % (curGroup * 10);
                        }

                        Debug.Log("======" + Singleton<PageNumModel>.Instance.BeforePageNum);
                    }
                    else
                    {
                        // Coming from another group, 11 makes the chain start at the last of the
                        // ten slots.
                        Singleton<PageNumModel>.Instance.BeforePageNum = 11;
                    }
                }
                else if (Singleton<PageNumModel>.Instance.GetCurPage(Singleton<PageNumModel>.Instance.BeforePageNum) != Singleton<PageNumModel>.Instance.GetCurPage(pageNum))
                {
                    Singleton<PageNumModel>.Instance.BeforePageNum = 11;
                }


                // Minus one because LeftGetPageObj reads child index - 1: from 15 to 12 in group
                // 1, 15 maps to 5, AnimIndex is 4, and the chain visits pages 14 and 13, then
                // marks 12 as current.
                AnimIndex = Singleton<PageNumModel>.Instance.BeforePageNum - 1;
            }
           
            LeftGetPageObj(AnimIndex);
        }
    }

    /// <summary>
    /// If the slot's page is below the target it plays a passing highlight (which later advances
    /// AnimIndex), and if it is the target it plays the current-page effect. A higher page or an
    /// index past the child count ends the chain without updating BeforePageNum.
    /// </summary>
    public void RightGetPageObj(int index)
    {
        if (index < PageNumObj.transform.childCount)
        {
            Transform tr = PageNumObj.transform.GetChild(index);
            PageNumItem item = tr.GetComponent<PageNumItem>();
            if (item != null)
            {
                if (item.PageNum < PageNum)
                {
                    item.ShowEffect(1, this);
                }
                else if (item.PageNum == PageNum)
                {
                    item.ShowCurPageEffect(this);
                    Singleton<PageNumModel>.Instance.BeforePageNum = PageNum;
                }
            }
        }
    }
    /// <summary>
    /// Mirror of RightGetPageObj for the left direction, reading child index - 1; an index of 0 or
    /// less ends the chain.
    /// </summary>
    public void LeftGetPageObj(int index)
    {
        if (index > 0)
        {
            Transform tr = PageNumObj.transform.GetChild(index-1);
            PageNumItem item = tr.GetComponent<PageNumItem>();
            if (item != null)
            {
                if (item.PageNum > PageNum)
                {
                    item.ShowEffect(0, this);
                }
                else if (item.PageNum == PageNum)
                {
                    item.ShowCurPageEffect(this);
                    Singleton<PageNumModel>.Instance.BeforePageNum = PageNum;
                }
            }
        }
    }



    /// <summary>
    /// Called by the current item once its enlarging clip has run: it shows the target page number
    /// above that item by copying the item's local x.
    /// </summary>
    public void ShowTopImg(float x,int mark)
    {
        Debug.Log(mark);
        Mark = mark;
        ShowImgNum.text = PageNum.ToString();
        ShowImg.transform.localPosition = new Vector3(x,ShowImg.transform.localPosition.y,ShowImg.transform.localPosition.z);
        ShowObj.SetActive(true);
    }

    /// <summary>
    /// Refreshes only the first item whose page equals pageNum; a page outside this group changes
    /// nothing.
    /// </summary>
    public void UpdatePageComplte(int pageNum)
    {
        int count = PageNumObj.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform tr = PageNumObj.transform.GetChild(i);
            PageNumItem item = tr.GetComponent<PageNumItem>();
            if (item != null)
            {
                if (item.PageNum == pageNum)
                {
                    item.UpdateCompleteState();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Lets the current item copy its completed or normal sprite onto the top image.
    /// </summary>
    public void UpdateCurPageComplete(Sprite sprite)
    {
        ShowImg.sprite = sprite;
    }


}
