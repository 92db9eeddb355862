/*
 * Shows a vertically paged map of books using two page containers, QueueRect1 and QueueRect2,
 * which take turns being placed one canvas height apart inside MapRect while MapRect is tweened so
 * the current page fills the view. SetInfo resets state and requests the map; BookMapCallBack
 * fills ReadTreeMapModel, draws the page and, for entry mark 0, requests gift box data, which
 * GiftBoxCall turns into a voice clip chosen from read count and box status. Pages turn through
 * the up and down buttons or through a vertical drag that OnGUI detects and Update acts on, and
 * isClick blocks another turn until the tween finishes. When a regular clip finishes, StarEndDeal
 * may query reading-plan progress and open a completion panel.
 */
using DG.Tweening;
using LitJson;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ReadTreeMapView : MonoBehaviour
{
    //阅读树-地图
    private Button Return;          //返回

    //地图
    private RectTransform MapRect;
    private RectTransform QueueRect1;
    private RectTransform QueueRect2;
    /// <summary>
    /// One-based page index. Page n sits at y = (n - 1) * canvas height inside MapRect, and
    /// GiftBoxList is read at CurMapIndex - 1.
    /// </summary>
    public int CurMapIndex = 1;
    private GameObject CurQueueMapObj;
    /// <summary>
    /// Holds the page containers free to be placed next. GetQueueObj takes from it, and MoveEnd
    /// puts back the container that is not on screen.
    /// </summary>
    private Queue<RectTransform> queue = new Queue<RectTransform>();  //队列   用于展示地图
    /// <summary>
    /// False while a page tween runs and set back to true in MoveEnd, so a press or drag during the
    /// tween is ignored.
    /// </summary>
    private bool isClick = true;
    /// <summary>
    /// Captured in Awake and restored in OnDisable, so each visit starts on page 1's position.
    /// </summary>
    private Vector3 InitMapPos;

    private Button UpBtn;
    private GameObject UpState;
    private Button DownBtn;
    private GameObject DownState;

    //宝箱相关
    private GameObject Box1;
    private GameObject Box1Close;
    private GameObject Box1Open;
    private GameObject Box2;
    private GameObject Box2Close;
    private GameObject Box2Open;

    //拖拽相关
    private Vector2 first = Vector2.zero, second = Vector2.zero;
    private bool directorToUp, directorToDown;
    private bool dragging;
    /// <summary>
    /// Allows one page turn per press. OnGUI sets it to true on mouse down, and Update clears it
    /// after turning a page.
    /// </summary>
    private bool isEnd = true;
    /// <summary>
    /// Set by SetStateForPre and SetStateForNext depending on whether the neighbouring page has
    /// data.
    /// </summary>
    private bool isCanDownDrag = false;
    private bool isCanUpDrag = true;

    /// <summary>
    /// Mark 1 sends GlobalVars.BookId and jumps to the server's current page. Mark 0 requests gift
    /// boxes right after the map arrives, while other marks wait for StarEffectEnd. The Return
    /// button also branches on this value.
    /// </summary>
    public int EnterMapMark = 0;     //进入地图的方式标记   0是推荐书进入  1是长按进入   2是小宝箱阅读新书进入
    /// <summary>
    /// Read from the map response. A non-zero value makes GiftBoxCall play a DIY clip before the
    /// regular one.
    /// </summary>
    private int IsDiy;
    private string DiyType;

    private void Awake()
    {
        // Children are found by name, so a renamed or missing child makes GetComponent fail here.
        Return = transform.Find("Return").GetComponent<Button>();
        MapRect = transform.Find("MapBG").GetComponent<RectTransform>();
        InitMapPos = MapRect.localPosition;
        QueueRect1 = MapRect.transform.Find("Queue1").GetComponent<RectTransform>();
        QueueRect2 = MapRect.transform.Find("Queue2").GetComponent<RectTransform>();


        UpBtn = transform.Find("UpBtn").GetComponent<Button>();
        UpState = UpBtn.transform.Find("state").gameObject;
        DownBtn = transform.Find("DownBtn").GetComponent<Button>();
        DownState = DownBtn.transform.Find("state").gameObject;


        Return.onClick.AddListener(OnClickReturn);
        UpBtn.onClick.AddListener(UpClick);
        DownBtn.onClick.AddListener(DownClick);

        // Initialized early because GetCanvasHeight sets every page offset.
        SingletonMonoBehaviour<CanvasSizeManager>.Instance.Init();
    }

    private void InitQueue()
    {
        // Refills the queue with Queue1 first, so InitMap always assigns Queue1 to page 1.
        queue.Clear();
        queue.Enqueue(QueueRect1);
        queue.Enqueue(QueueRect2);
    }

    /// <summary>
    /// 初始化地图
    /// </summary>
    private void InitMap()
    {
        // Takes the first free container as page 1, then requests the map for CurMapBookId. Marks
        // 0 and 2 send "-1", and mark 1 sends GlobalVars.BookId; any other mark sends no request.
        CurMapIndex = 1;
        CurQueueMapObj = GetQueueObj().gameObject;
        CurQueueMapObj.SetActive(true);
        Debug.Log("当前进入地图EnterMapMark====" + EnterMapMark);
        if (EnterMapMark == 0)
        {
            SingletonMonoBehaviour<NetManager>.Instance.GeReadTreeMapToServer(Singleton<ReadTreeMapModel>.Instance.CurMapBookId, "-1", BookMapCallBack);
        }
        else if (EnterMapMark == 1)
        {
            SingletonMonoBehaviour<NetManager>.Instance.GeReadTreeMapToServer(Singleton<ReadTreeMapModel>.Instance.CurMapBookId,GlobalVars.BookId, BookMapCallBack);
        }
        else if (EnterMapMark == 2)
        {
            SingletonMonoBehaviour<NetManager>.Instance.GeReadTreeMapToServer(Singleton<ReadTreeMapModel>.Instance.CurMapBookId, "-1", BookMapCallBack);
        }
    }

    private void Update()
    {
        // Acts on the flags OnGUI left while the button is held. An upward swipe goes to the
        // previous page through DownClick, and a downward swipe goes to the next page through
        // UpClick. Clearing isEnd stops further turns until the next press.
        if (Input.GetMouseButton(0))
        {
            if (dragging)
            {
                if (directorToUp && isCanDownDrag)
                {
                    DownClick();
                    directorToUp = false;
                    isEnd = false;
                }
                else if (directorToDown && isCanUpDrag)
                {
                    UpClick();
                    directorToDown = false;
                    isEnd = false;
                }
            }     
        }
    }

    private void OnGUI()
    {
        // A press records its start point and re-arms isEnd for one turn.
        if (Event.current.type == EventType.mouseDown)
        {
            first = Event.current.mousePosition;
            isEnd = true;
        }
        // Cleared on every GUI event and set only by a MouseDrag event that follows a press while
        // isEnd is still true.
        dragging = false;
        if (Event.current.type == EventType.MouseDrag)
        {
            if (isEnd)
            {
                dragging = true;
                second = Event.current.mousePosition;
                if (second.y < first.y)
                {
                    directorToUp = true;
                    directorToDown = false;
                }
                else
                {
                    directorToUp = false;
                    directorToDown = true;
                }                
            }
        }
    }

    /// <summary>
    /// Public entry point, and the order of steps matters. The queue must be refilled before
    /// InitMap dequeues from it, and TreeMapDic is cleared so pages from a previous book are not
    /// shown while the new request is pending.
    /// </summary>
    public void SetInfo(int enterMark)
    {
        Singleton<ReadTreeModel>.Instance.IsInMap = true;
        InitQueue();
        Singleton<ReadTreeMapModel>.Instance.TreeMapDic.Clear();
        EnterMapMark = enterMark;
        InitMap();
    }
    /// <summary>
    /// 宝箱数据回调
    /// </summary>
    private void GiftBoxCall(string str)
    {
        // Rebuilds GiftBoxList from the "info" array. If the response is null, the list stays
        // empty and the index check below skips the rest.
        Debug.Log("地图礼盒数据=" + str);
        Singleton<ReadTreeMapModel>.Instance.GiftBoxList.Clear();
        JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (json != null)
        {
            for (int j = 0; j < json["info"].Value<JArray>().Count; j++)
            {
                Singleton<ReadTreeMapModel>.Instance.GiftBoxList.Add(json["info"][j].Value<JObject>());
            }
        }

        Debug.Log(CurMapIndex+"=============="+ Singleton<ReadTreeMapModel>.Instance.GiftBoxList.Count);
        // Runs only when the current page has a box entry. For example, with 3 entries, page 3
        // uses entry 2 and counts as the last box, while page 4 does nothing.
        if (CurMapIndex <= Singleton<ReadTreeMapModel>.Instance.GiftBoxList.Count)
        {
            GetCurMapInfo(Singleton<ReadTreeMapModel>.Instance.GiftBoxList[CurMapIndex - 1]);
            bool isLast = false;
            if (CurMapIndex == Singleton<ReadTreeMapModel>.Instance.GiftBoxList.Count)
            {
                isLast = true;
            }
            Debug.Log(json);

            // A non-DIY map plays the regular clip directly. A DIY map plays a DIY clip whose
            // completion calls DiyPlayAudioEnd, which then plays the regular clip.
            if (IsDiy == 0)
            {
                PlayAudio(Singleton<ReadTreeMapModel>.Instance.GiftBoxList[CurMapIndex - 1]["read_num"].Value<int>(), Singleton<ReadTreeMapModel>.Instance.GiftBoxList[CurMapIndex - 1]["box_status"].Value<int>(), isLast);
            }
            else
            {
                bool isChinese = true;
                // "en" selects the E clips; any other value, null included, keeps the C clips.
                if (DiyType == "en")
                {
                    isChinese = false;
                }
                PlayAudioDiy(Singleton<ReadTreeMapModel>.Instance.GiftBoxList[CurMapIndex - 1]["read_num"].Value<int>(), isChinese);
            }
            

        }
    }

    private void DiyPlayAudioEnd()
    {
        // Recomputes isLast when the DIY clip ends, using whatever page is current at that moment.
        bool isLast = false;
        if (CurMapIndex == Singleton<ReadTreeMapModel>.Instance.GiftBoxList.Count)
        {
            isLast = true;
        }
        PlayAudio(Singleton<ReadTreeMapModel>.Instance.GiftBoxList[CurMapIndex - 1]["read_num"].Value<int>(), Singleton<ReadTreeMapModel>.Instance.GiftBoxList[CurMapIndex - 1]["box_status"].Value<int>(), isLast);
    }

    private void OnDisable()
    {
        // Resets the map to page 1, stops audio and hides every item slot in both containers, so
        // the next SetInfo starts from a blank map.
        MapRect.localPosition = InitMapPos;
        CurMapIndex = 1;
        SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
        InitObjState(QueueRect1);
        InitObjState(QueueRect2);
        Singleton<ReadTreeMapModel>.Instance.IsInitShowStar = false;
    }
    /// <summary>
    /// 初始化节点状态
    /// </summary>
    private void InitObjState(Transform t)
    {
        // Requires a child named "BookInfo"; every slot under it is hidden.
        Transform content = t.Find("BookInfo");
        int count = content.childCount;
        for (int i = 0; i < count; i++)
        {
            content.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 赋值CurQueueMapObj节点
    /// </summary>
    private void InitPos()
    {
        float needY = 0;
        // Places a page without a tween, and is used when mark 1 jumps straight to a page. For
        // example, with a canvas height of 1920 and CurMapIndex 3, the container goes to y = 3840
        // and MapRect to y = -3840.
        needY = (CurMapIndex - 1) * SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight();
        CurQueueMapObj.transform.localPosition = new Vector3(0, needY, 0);
        CurQueueMapObj.SetActive(true);
        UpdateData(CurQueueMapObj.transform);
        MapRect.localPosition = new Vector3(0, -needY, 0);
    }

    /// <summary>
    /// 获取地图和要移动的位置
    /// </summary>
    private void GetMapPos(bool isUp)
    {
        // Takes the spare container and places it at the target page. The queue then alternates:
        // after InitMap it holds Queue2, a turn takes Queue2, and MoveEnd re-adds Queue1.
        RectTransform t = GetQueueObj();
        CurQueueMapObj = t.gameObject;
        float needY = 0;
        if (isUp)
        {
            // Next page: going up from page 2 with a height of 1920 gives needY = 3840, which is
            // the offset of page 3 once the index is incremented.
            needY = CurMapIndex * SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight();
            CurMapIndex++;
        }
        else
        {
            // Previous page: going down from page 3 gives needY = (3 - 2) * 1920 = 1920, which is
            // page 2's offset.
            needY = (CurMapIndex - 2) * SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight();
            CurMapIndex--;
        }
        t.localPosition = new Vector3(0, needY, 0);
        t.gameObject.SetActive(true);
        UpdateData(CurQueueMapObj.transform);
        MapMove(needY);

        // Box info is applied only if the page has an entry, since GiftBoxList can be shorter than
        // the page count.
        if (CurMapIndex <= Singleton<ReadTreeMapModel>.Instance.GiftBoxList.Count)
        {
            GetCurMapInfo(Singleton<ReadTreeMapModel>.Instance.GiftBoxList[CurMapIndex - 1]);
        }
    }

    private void MapMove(float y)
    {
        // Moves MapRect opposite to the page offset over 1 second, so the page lands at the view
        // origin. MoveEnd runs when the tween completes.
        MapRect.DOLocalMoveY(-y, 1).OnComplete(MoveEnd);
    }

    private void MoveEnd()
    {
        isClick = true;
        // Re-enqueues whichever container is not current. The Count == 0 check keeps a container
        // from being queued twice.
        if (queue.Count == 0 && CurQueueMapObj != null)
        {
            if (CurQueueMapObj == QueueRect1.gameObject)
            {
                queue.Enqueue(QueueRect2);
            }
            else
            {
                queue.Enqueue(QueueRect1);
            }
        }
        Debug.Log("count==" + queue.Count + "===index===" + CurMapIndex);
    }

    private RectTransform GetQueueObj()
    {
        // Queue.Dequeue throws InvalidOperationException on an empty queue. The isClick gate keeps
        // turns from starting before MoveEnd has refilled it.
        return queue.Dequeue();
    }

    private void UpdateData(Transform parent)
    {
        // Hides every slot, then fills the first N slots with the page's entries, where N is the
        // page's data count. The container therefore needs at least N child slots, and
        // ReadTreeMapItem is added to a slot if it is missing.
        Transform content = parent.transform.Find("BookInfo");
        int childCount = content.childCount;
        for (int t = 0; t < childCount; t++)
        {
            content.GetChild(t).gameObject.SetActive(false);
        }
        for (int i = 0; i < Singleton<ReadTreeMapModel>.Instance.GetTreeMapData(CurMapIndex).Count; i++)
        {
            Transform child = content.GetChild(i);
            ReadTreeMapItem item = child.GetComponent<ReadTreeMapItem>();
            if(item == null)
            {
                item = child.gameObject.AddComponent<ReadTreeMapItem>();
            }
            Newtonsoft.Json.Linq.JObject json = (Singleton<ReadTreeMapModel>.Instance.GetTreeMapData(CurMapIndex))[i];
            item.SetInfo(json,this);
            child.gameObject.SetActive(true);
        }
    }


    #region 按钮的点击事件
    private void OnClickReturn()
    {
        // Clears the audio callback so a clip that finishes after leaving does not run StarEndDeal
        // or DiyPlayAudioEnd. Item play states are reset before the panel closes or the scanner
        // scene loads.
        SingletonMonoBehaviour<AudioManager>.Instance.CallBack = null;
        Singleton<ReadTreeMapModel>.Instance.CurPlayBookId = "-1";
        InitOtherState();
        if(EnterMapMark == 0)
        {
            Singleton<UserDataManageModel>.Instance.TreeMap_UserData1();

            Singleton<ReadTreeModel>.Instance.IsInMap = false;
            Singleton<PanelManager>.Instance.DeletePanel((int)ModuleID.ReadTreeMapUI);
        }
        else if(EnterMapMark == 1||EnterMapMark == 2)
        {
            SingletonMonoBehaviour<MethodManager>.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true);
        }
        
    }

    /// <summary>
    /// 向上滑动按钮
    /// </summary>
    private void UpClick()
    {
        // Needs a finished tween and existing next-page data. isClick is cleared after GetMapPos
        // has started the tween, and MoveEnd restores it.
        if (isClick && isCanUpDrag)
        {
            Singleton<UserDataManageModel>.Instance.TreeMap_UserData2();
            GetMapPos(true);
            UpdateStateForData();
            isClick = false;
        }
    }

    /// <summary>
    /// 向下滑动按钮
    /// </summary>
    private void DownClick()
    {
        if (isClick)
        {
            // The backward turn is guarded by the page index, not by isCanDownDrag.
            if (CurMapIndex > 1)
            {
                Singleton<UserDataManageModel>.Instance.TreeMap_UserData3();
                GetMapPos(false);
                UpdateStateForData();
                isClick = false;
            }
        }
    }

    #endregion

    /// <summary>
    /// 地图数据回调
    /// </summary>
    private void BookMapCallBack(string str)
    {
        Debug.Log("阅读树地图数据=" + str);
        JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (json != null)
        {
            // The model groups the info array into pages, and page 1 is drawn into the container
            // InitMap already took, while CurMapIndex is still 1.
            Singleton<ReadTreeMapModel>.Instance.GetDataGroup(json["info"].Value<JArray>());

            UpdateData(CurQueueMapObj.transform);
            if (EnterMapMark == 1)
            {
                // Mark 1 moves to the server's current_book_page. For pages above 1, InitPos
                // repositions and redraws, so page 1 is drawn first and then replaced.
                CurMapIndex = json["current_book_page"].Value<int>();
                if (CurMapIndex > 1)
                {
                    InitPos();
                }
            }
        }

        if (json != null)
        {
            // If the response is null, IsDiy and DiyType keep their previous values.
            IsDiy = json["is_diy"].Value<int>();
            DiyType = json["diy_type"].Value<string>();
        }

        // Other marks request gift boxes later, through StarEffectEnd.
        if (EnterMapMark == 0)
        {
            SingletonMonoBehaviour<NetManager>.Instance.getGiftBoxListOnMapToServer(Singleton<ReadTreeMapModel>.Instance.CurMapBookId, GiftBoxCall);
        }

        UpdateStateForData();
    }
    /// <summary>
    /// 更新状态
    /// </summary>
    private void UpdateStateForData()
    {
        // With a single page both buttons stay hidden, because SetStateForNext and SetStateForPre
        // re-show a button only when its neighbour page exists. The checks rely on GetTreeMapData
        // returning null for pages that do not exist.
        UpBtn.gameObject.SetActive(true);
        DownBtn.gameObject.SetActive(true);
        if(CurMapIndex ==1 && Singleton<ReadTreeMapModel>.Instance.GetTreeMapData(CurMapIndex+1) == null)
        {
            UpBtn.gameObject.SetActive(false);
            DownBtn.gameObject.SetActive(false);
        }
        SetStateForNext();
        SetStateForPre();
    }

    private void SetStateForNext()
    {
        // When there is no next page, the state overlay is shown and isCanUpDrag blocks both the
        // button and a downward swipe.
        if (Singleton<ReadTreeMapModel>.Instance.GetTreeMapData(CurMapIndex + 1) != null)
        {
            isCanUpDrag = true;
            UpState.SetActive(false);
            UpBtn.gameObject.SetActive(true);
        }
        else
        {
            isCanUpDrag = false;
            UpState.SetActive(true);
        }
    }

    private void SetStateForPre()
    {
        // Page 0 never has data here, so on page 1 backward dragging is disabled.
        if (Singleton<ReadTreeMapModel>.Instance.GetTreeMapData(CurMapIndex - 1) != null)
        {
            isCanDownDrag = true;
            DownState.SetActive(false);
            DownBtn.gameObject.SetActive(true);
        }
        else
        {
            isCanDownDrag = false;
            DownState.SetActive(true);
        }
    }
    public void StarEffectEnd()
    {
        // For entry marks other than 0, this is where the gift box request is sent.
        if (EnterMapMark != 0)
        {
            SingletonMonoBehaviour<NetManager>.Instance.getGiftBoxListOnMapToServer(Singleton<ReadTreeMapModel>.Instance.CurMapBookId, GiftBoxCall);
        }
    }

    private void StarEndDeal()
    {
        // Runs when a non-DIY clip finishes, and stops when IsHideH5 is set. Normal books only
        // log; reading-plan books continue only while the map model is not IsInit.
        if (GlobalVars.IsHideH5)
        {
            return;
        }

        if (Singleton<BuyBookZIPModel>.Instance.bookType == BookType.NormalBook)
        {
            Debug.Log("普通书星星效果展示完成");
        }
        else if(Singleton<BuyBookZIPModel>.Instance.bookType == BookType.ReadPlanBook&&!Singleton<ReadTreeMapModel>.Instance.IsInit())
        {
            if (Singleton<BuyBookZIPModel>.Instance.CurPlanBookInfo == null)
                return;
            if (Singleton<BuyBookZIPModel>.Instance.CurPlanBookInfo["before_info"] != null && Singleton<BuyBookZIPModel>.Instance.CurPlanBookInfo["before_info"]["before_is_plan_finish"] != null)
            {
                // A before_is_plan_finish of 0 asks the server for today's status. Any other value
                // plays the plan-finished clip and marks a new reading plan.
                if (Singleton<BuyBookZIPModel>.Instance.CurPlanBookInfo["before_info"]["before_is_plan_finish"].Value<int>() == 0)
                {//计划未完成
                    Singleton<UserDataManageModel>.Instance.TreeMap_UserData8();
                    Debug.Log("计划未完成");
                    // Requires plan_info.plan_id in CurPlanBookInfo.
                    SingletonMonoBehaviour<NetManager>.Instance.GetTodayCompleteStateToServer(Singleton<BuyBookZIPModel>.Instance.CurPlanBookInfo["plan_info"]["plan_id"].Value<string>(), TodayCompleteState);
                }
                else
                {//完成
                    Singleton<UserDataManageModel>.Instance.TreeMap_UserData9();
                    Debug.Log("已完成的推荐");
                    SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.READTREE + "6");
                    Singleton<CoverModel>.Instance.IsNewReadPlan = true;
                    Singleton<ReadTreeModel>.Instance.ReadPlanAllComplete();
                }
            }
        }

    }

    /// <summary>
    /// 今日读完成状态回调
    /// </summary>
    private void TodayCompleteState(string str)
    {
        Debug.Log("计划未完成的推荐==" + str);
        JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (json != null)
        {
            // Opens the panel, fills CoverModel, then calls SetInfo. If today and the plan are
            // done, it passes (false, true, true) with the plan cover. If only today is done, it
            // passes (false, true, false) with the next book's cover. If today is not done, it
            // passes (false, false, false) and also sets MoreURL.
            Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.TodayCompleteStateUI);
            TodayCompleteView panel = ResManager.GetInstance().GetCompentForID<TodayCompleteView>((int)ModuleID.TodayCompleteStateUI);
            if (json["info"]["now_is_today_task_finish"].Value<int>() == 1)
            {
                if (json["info"]["now_is_plan_finish"].Value<int>() == 1)
                {
                    Singleton<CoverModel>.Instance.PlanName = json["info"]["plan_name"].Value<string>();
                    Singleton<CoverModel>.Instance.BookName = json["info"]["next_book_name"].Value<string>();

                    Singleton<UserDataManageModel>.Instance.TreeMap_UserData10();

                    Singleton<CoverModel>.Instance.IconURL = json["info"]["plan_cover"].Value<string>();
                    panel.SetInfo(false,true,true);
                }
                else
                {
                    Singleton<UserDataManageModel>.Instance.TreeMap_UserData11();
                    Singleton<CoverModel>.Instance.PlanName = json["info"]["plan_name"].Value<string>();
                    Singleton<CoverModel>.Instance.BookName = json["info"]["next_book_name"].Value<string>();
                    Singleton<CoverModel>.Instance.IconURL = json["info"]["next_book_cover_big"].Value<string>();
                    panel.SetInfo(false, true, false);
                }
            }
            else
            {
                Singleton<UserDataManageModel>.Instance.TreeMap_UserData12();
                Singleton<CoverModel>.Instance.IconURL = json["info"]["next_book_cover_big"].Value<string>();
                Singleton<CoverModel>.Instance.PlanName = json["info"]["plan_name"].Value<string>();
                Singleton<CoverModel>.Instance.BookName = json["info"]["next_book_name"].Value<string>();
                Singleton<CoverModel>.Instance.MoreURL = json["info"]["next_book_url"].Value<string>();
                panel.SetInfo(false, false, false);
            }
        }
    }

    private void GetCurMapInfo(JObject j)
    {
        // Adds ReadTreeMapQueue to the current container if missing, then hands it the page's box
        // entry.
        ReadTreeMapQueue t = CurQueueMapObj.GetComponent<ReadTreeMapQueue>();
        if (t == null)
        {
            t = CurQueueMapObj.AddComponent<ReadTreeMapQueue>();
        }        
        t.SetInfo(j, this);
    }

    /// <summary>
    /// 播放语音
    /// </summary>
    /// <param name="readNum">读的次数</param>
    private void PlayAudioDiy(int readNum,bool isChinese = true)
    {
        // A first read plays clip 1. A later read picks clip 2 or 3 at random, because
        // Random.Range(0, 2) with int arguments returns 0 or 1. The C or E prefix follows the
        // language, and isDiy is passed so completion goes to DiyPlayAudioEnd.
        if(readNum == 1)
        {
            if (isChinese)
            {
                PlayAudio("C1", true);
            }
            else
            {
                PlayAudio("E1", true);
            }
        }
        else
        {
            int ran = UnityEngine.Random.Range(0, 2);
            if (ran == 0)
            {
                if (isChinese)
                {
                    PlayAudio("C2", true);
                }
                else
                {
                    PlayAudio("E2", true);
                }
            }
            else {
                if (isChinese)
                {
                    PlayAudio("C3", true);
                }
                else
                {
                    PlayAudio("E3", true);
                }
            }
        }       
    }

    /// <summary>
    /// 播放语音
    /// </summary>
    /// <param name="readNum">读的次数</param>
    /// <param name="state">开箱状态</param>
    /// <param name="isLast">是否是最后一箱</param>
    private void PlayAudio(int readNum,int state,bool isLast = false)
    {
        // Only box_status 0 plays anything. For a box that is not the last, read 1 plays "1",
        // reads 2 to 3 play "23", and read 4 plays "4". Other read counts play nothing.
        if (state == 0)
        {
            if (!isLast)
            {
                if (readNum == 1)
                {
                    PlayAudio("1");
                }
                else if (readNum == 2||readNum==3)
                {
                    PlayAudio("23");
                }
                else if (readNum == 4)
                {
                    // Resets MoveIndex and sets IsMove in the model whenever clip "4" or "6" is
                    // chosen.
                    Singleton<ReadTreeMapModel>.Instance.MoveIndex = 0;
                    Singleton<ReadTreeMapModel>.Instance.IsMove = true;
                    PlayAudio("4");
                }
            }
            else
            {
                // Uses TreeMapDic.Count as the last page's index, so the page keys must run 1 to
                // n. For example, if the last page holds 2 books, read 1 plays "23" and read 2
                // plays "6".
                int count = Singleton<ReadTreeMapModel>.Instance.GetTreeMapData(Singleton<ReadTreeMapModel>.Instance.TreeMapDic.Count).Count;
                if (count == 1 && readNum == 1)
                {
                    Singleton<ReadTreeMapModel>.Instance.MoveIndex = 0;
                    Singleton<ReadTreeMapModel>.Instance.IsMove = true;
                    PlayAudio("6");
                }
                else if(count == 2)
                {
                    if(readNum == 1)
                    {
                        PlayAudio("23");
                    }
                    else if(readNum == 2)
                    {
                        Singleton<ReadTreeMapModel>.Instance.MoveIndex = 0;
                        Singleton<ReadTreeMapModel>.Instance.IsMove = true;
                        PlayAudio("6");
                    }
                }
                else if (count == 3)
                {
                    if (readNum == 1|| readNum == 2)
                    {
                        PlayAudio("23");
                    }
                    else if (readNum == 3)
                    {
                        Singleton<ReadTreeMapModel>.Instance.MoveIndex = 0;
                        Singleton<ReadTreeMapModel>.Instance.IsMove = true;
                        PlayAudio("6");
                    }
                }
                else
                {
                    // A last page with 4 or more books follows the regular sequence but ends on
                    // "6" instead of "4".
                    if (readNum == 1)
                    {
                        PlayAudio("1");
                    }
                    else if (readNum == 2 || readNum == 3)
                    {
                        PlayAudio("23");
                    }
                    else if (readNum == 4)
                    {
                        Singleton<ReadTreeMapModel>.Instance.MoveIndex = 0;
                        Singleton<ReadTreeMapModel>.Instance.IsMove = true;
                        PlayAudio("6");
                    }
                }
            }
        }
    }

    private void PlayAudio(string audio, bool isDiy = false)
    {
        // Clips load from Audio/ReadTreeMap/. The completion callback depends on isDiy: DIY clips
        // chain to the regular clip, and regular clips lead to StarEndDeal.
        if (isDiy)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack("Audio/ReadTreeMap/" + audio, DiyPlayAudioEnd);
        }
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack("Audio/ReadTreeMap/" + audio, StarEndDeal);
        }
    }

    public void InitOtherState()
    {
        // Resets play state on every slot in both containers, hidden ones included. Slots without
        // ReadTreeMapItem are skipped.
        Transform q1 = QueueRect1.transform.Find("BookInfo");
        Transform q2 = QueueRect2.transform.Find("BookInfo");
        for (int i = 0; i < q1.childCount; i++)
        {
            Transform t = q1.GetChild(i);
            ReadTreeMapItem r = t.GetComponent<ReadTreeMapItem>();
            if(r!= null)
            {
                r.InitPlayState();
            }
        }
        for (int i = 0; i < q2.childCount; i++)
        {
            Transform t = q2.GetChild(i);
            ReadTreeMapItem r = t.GetComponent<ReadTreeMapItem>();
            if (r != null)
            {
                r.InitPlayState();
            }
        }
    }
}
