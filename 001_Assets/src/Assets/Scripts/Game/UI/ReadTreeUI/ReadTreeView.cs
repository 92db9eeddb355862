/*
 * Shows a paged reading tree. Page 1 sits on the fixed TreeBottom object, and later pages
 * alternate between two recycled objects, Queue1 and Queue2, placed one canvas height apart while
 * TreeBG tweens to bring the current page into view. Pages turn from the Up and Down buttons, or
 * from a vertical drag that OnGUI detects and Update acts on. Each page's books come from
 * GeReadTreeListToServer and are cached in ReadTreeModel by page number. After every page change
 * the following page is prefetched, and its reply decides whether moving up is allowed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DG.Tweening;

public class ReadTreeView : MonoBehaviour
{
    private Button Return;
    private RectTransform TreeRect;
    private RectTransform QueueRect1;
    private RectTransform QueueRect2;
    private RectTransform TreeBottom;
    private Button UpBtn;
    private GameObject UpState;
    private Button DownBtn;
    private GameObject DownState;
    /// <summary>
    /// Object showing the current page; it is null while page 1 shows on TreeBottom, and
    /// UpdateTreeData and GetCurMapInfo use that null to pick their target.
    /// </summary>
    private GameObject CurQueueTreeObj;
    private int NextDataCount;

    private Vector3 InitTreePos;
    public int CurTreeIndex = 1;   //当前阅读树的第几页

    /// <summary>
    /// False from the start of a page move until MoveEnd, so no second move can dequeue before the
    /// spare object has been put back.
    /// </summary>
    private bool isClick = true;
    /// <summary>
    /// Holds the one spare page object between moves: placing a page empties it, and MoveEnd
    /// refills it with whichever of the two objects is not showing.
    /// </summary>
    private Queue<RectTransform> queue = new Queue<RectTransform>();

    private Vector2 first = Vector2.zero;
    private Vector2 second = Vector2.zero;
    /// <summary>
    /// Set on mouse down and cleared once a drag has turned a page, so one press-and-drag turns at
    /// most one page.
    /// </summary>
    private bool isEnd = true;
    private bool directorToUp;
    private bool directorToDown;
    private bool dragging;
    private bool isCanUpDrag = true;
    private bool isCanDownDrag = false;

    private void Awake()
    {
        Return = transform.Find("Return").GetComponent<Button>();
        TreeRect = transform.Find("TreeBG").GetComponent<RectTransform>();
        QueueRect1 = TreeRect.transform.Find("Queue1").GetComponent<RectTransform>();
        QueueRect2 = TreeRect.transform.Find("Queue2").GetComponent<RectTransform>();
        TreeBottom = TreeRect.transform.Find("TreeBottom").GetComponent<RectTransform>();
        UpBtn = transform.Find("UpBtn").GetComponent<Button>();
        UpState = UpBtn.transform.Find("state").gameObject;
        DownBtn = transform.Find("DownBtn").GetComponent<Button>();
        DownState = DownBtn.transform.Find("state").gameObject;
        InitTreePos = TreeRect.localPosition;

        Return.onClick.AddListener(OnClickReturn);
        UpBtn.onClick.AddListener(UpClick);
        DownBtn.onClick.AddListener(DownClick);

        SingletonMonoBehaviour<CanvasSizeManager>.Instance.Init();
    }

    private void InitQueue()  //初始化队列，描述挂着每一页数据的两个物体
    {
        queue.Clear();
        // Only Queue1 starts in the queue; Queue2 enters only through MoveEnd after Queue1 has
        // been taken, which makes the two objects alternate.
        queue.Enqueue(QueueRect1);
    }

    private void InitTree()  //初始化阅读树
    {
        CurTreeIndex = 1;
        // Shows page 1 on TreeBottom and requests it; ReadTreeInfo then fills it and prefetches
        // page 2.
        TreeBottom.localPosition = Vector3.zero;
        TreeBottom.gameObject.SetActive(true);
        UpdateUpDownState();
        SingletonMonoBehaviour<NetManager>.Instance.GeReadTreeListToServer(CurTreeIndex.ToString(), ReadTreeInfo);
    }

    private void Update()
    {
        // An upward drag calls DownClick and a downward drag calls UpClick, each only while that
        // direction is allowed.
        if (Input.GetMouseButton(0) && dragging)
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

    private void OnGUI()  //方向判断
    {
        if (Event.current.type == EventType.MouseDown)  //初始化参数
        {
            first = Event.current.mousePosition;
            isEnd = true;
        }

        // Reset on every GUI event, so it stays true only after an event that was itself a drag.
        dragging = false;
        if (Event.current.type == EventType.MouseDrag && isEnd)  //鼠标拖拽中
        {
            dragging = true;
            second = Event.current.mousePosition;
            // GUI coordinates grow downward, so a smaller y than at mouse down means the pointer
            // moved up the screen.
            if (second.y < first.y)  //拖拽方向判断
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

    /// <summary>
    /// Sets permissions and overlays from the page number alone: on page 1 going down is blocked
    /// and DownState shows. Going up is always reopened here, and NextDataCallBack may close it
    /// again when the prefetched page is empty.
    /// </summary>
    private void UpdateUpDownState()
    {
        if (CurTreeIndex > 1)
        {
            isCanUpDrag = true;
            isCanDownDrag = true;
            UpState.SetActive(false);
            DownState.SetActive(false);
        }
        else
        {
            isCanUpDrag = true;
            isCanDownDrag = false;
            UpState.SetActive(false);
            DownState.SetActive(true);
        }

    }
    /// <summary>
    /// Page n is drawn at y=(n-1)*H, where H is the canvas height. Going up from page 1 gives
    /// pageY=1*H and index 2; going down from page 3 gives pageY=(3-2)*H and index 2. Going down to
    /// page 1 takes no queue object and leaves TreeBottom, at y=0, in view.
    /// </summary>
    private void GetTreePos(bool isUp)
    {
        RectTransform page = null;
        float pageY = 0;
        if (isUp)  //向上
        {
            page = GetQueueObj();  //右向左拿
            CurQueueTreeObj = page.gameObject;
            pageY = CurTreeIndex * SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight();  //当前展示第几页     //当前页为第二页是向上滑，此时Queue[1],CurTreeIndex=2,需要移动的距离为2个高度
            ++CurTreeIndex;
        }
        else
        {
            // Above page 2 the previous page needs a queued object; landing on page 1 uses
            // TreeBottom instead, so the queue is not touched.
            if (CurTreeIndex > 2)
            {
                page = GetQueueObj();  //右拿下发数据
                CurQueueTreeObj = page.gameObject;
            }
            else  //第一页，下没有数据物体
            {
                CurQueueTreeObj = null;
            }
            pageY = (CurTreeIndex-2) * SingletonMonoBehaviour<CanvasSizeManager>.Instance.GetCanvasHeight();
            --CurTreeIndex;
        }

        if (page != null)   //不是第一页
        {
            page.localPosition = new Vector3(0, pageY, 0);
            page.gameObject.SetActive(true);  //显示对象
        }

        // These run after CurTreeIndex has changed, because UpdateData and UpdateNextData read it
        // to choose the page shown and the page prefetched.
        UpdateTreeData();
        UpdateNextData();  //更新下一页数据
        TreeMove(pageY);
        if (CurTreeIndex <= Singleton<ReadTreeModel>.Instance.GiftBoxList.Count)
            GetCurMapInfo(Singleton<ReadTreeModel>.Instance.GiftBoxList[CurTreeIndex - 1]);
    }

    private void TreeMove(float y)  //阅读树移动
    {
        // Tweens for one second to -pageY, so the page placed at pageY lands where page 1 was.
        TreeRect.DOLocalMoveY(-y, 1.0f).OnComplete(MoveEnd);
    }

    private void MoveEnd()  //阅读树移动结束
    {
        isClick = true;
        //重新放入队列
        if (queue.Count == 0)
        {
            if (CurQueueTreeObj != null)
            {
                if (CurQueueTreeObj == QueueRect1.gameObject)
                    queue.Enqueue(QueueRect2);
                else
                    queue.Enqueue(QueueRect1);
            }
        }

        if(CurTreeIndex == 1)
        {
            QueueRect1.gameObject.SetActive(false);
            QueueRect2.gameObject.SetActive(false);
        }

        Debug.Log("count=="+queue.Count+"===index==="+CurTreeIndex);
    }

    private void OnEnable()
    {
        InitQueue();
        SingletonMonoBehaviour<NetManager>.Instance.GetNewRecommendPlanToServer(NewPlanCallBack);
        Singleton<ReadTreeModel>.Instance.ReadTreeDataDic.Clear();

        InitTree();
    }

    private void OnDisable()
    {
        TreeRect.localPosition = InitTreePos;
        CurTreeIndex = 1;
    }

    private RectTransform GetQueueObj()  //从队列头部中拿一个物体
    {
        return queue.Dequeue();
    }

    private void UpdateTreeData()  //刷新树叶数据
    {
        // On page 1 the gift boxes are fetched again, and GiftBoxCall applies them to the page
        // shown.
        if (CurQueueTreeObj == null)
        {
            UpdateData(TreeBottom.transform);  //最上面的叶子刷新数据
            SingletonMonoBehaviour<NetManager>.Instance.getGiftBoxListOnPlanToServer(GiftBoxCall);  //刷新礼物数据
        }
        else
        {
            UpdateData(CurQueueTreeObj.transform);
        }
    }

    private void GiftBoxCall(string str)
    {
        Debug.Log("阅读树礼盒数据="+str);
        Singleton<ReadTreeModel>.Instance.GiftBoxList.Clear();
        JObject jObj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (jObj != null)
        {
            // Entry i of GiftBoxList belongs to page i+1; a reply that does not parse leaves the
            // list empty.
            for (int i = 0; i < jObj["info"].Value<JArray>().Count; i++)
            {
                Singleton<ReadTreeModel>.Instance.GiftBoxList.Add(jObj["info"][i].Value<JObject>());
            }
        }

        if (CurTreeIndex <= Singleton<ReadTreeModel>.Instance.GiftBoxList.Count)
            GetCurMapInfo(Singleton<ReadTreeModel>.Instance.GiftBoxList[CurTreeIndex - 1]);
    }

    /// <summary>
    /// Hides every BookInfo child, then shows one child per book cached for CurTreeIndex, in order,
    /// adding a ReadTreeBookItem the first time a child is used.
    /// </summary>
    private void UpdateData(Transform parent)
    {
        Transform bookObj = parent.transform.Find("BookInfo");
        int count = bookObj.childCount;
        for (int i = 0; i < count; i++)
        {
            bookObj.GetChild(i).gameObject.SetActive(false);
        }

        for (int i = 0; i < Singleton<ReadTreeModel>.Instance.GetReadTreeData(CurTreeIndex).Count; i++)
        {
            Transform child = bookObj.GetChild(i);
            ReadTreeBookItem itemInfo = child.GetComponent<ReadTreeBookItem>();
            if(itemInfo == null)
            {
                itemInfo = child.gameObject.AddComponent<ReadTreeBookItem>();
            }
            JObject j = Singleton<ReadTreeModel>.Instance.GetReadTreeData(CurTreeIndex)[i].Value<JObject>();
            itemInfo.SetInfo(j, this);
            child.gameObject.SetActive(true);
        }
    }

    private void OnClickReturn()
    {
        Singleton<UserDataManageModel>.Instance.ReadTree_UserData1();
        Singleton<PanelManager>.Instance.ClosePanel(PanelType.ReadTreeUI);
        SingletonMonoBehaviour<MethodManager>.Instance.MainCameraState(true, false);
        MainView mainView = ResManager.GetInstance().GetCompentForID<MainView>((int)ModuleID.LoadMainUI);
        mainView.OpenCloudAI();
        mainView.ShowCamera3D();
    }

    private void UpClick()  //向上
    {
        // Needs the next page cached, which happens when its prefetch reply reaches
        // NextDataCallBack.
        if (isClick && isCanUpDrag && Singleton<ReadTreeModel>.Instance.GetReadTreeData(CurTreeIndex + 1) != null)
        {
            Singleton<UserDataManageModel>.Instance.ReadTree_UserData2();
            GetTreePos(true);
            UpdateUpDownState();
            isClick = false;
        }
    }

    private void DownClick()  //向下
    {
        if (isClick && CurTreeIndex > 1)
        {
            Singleton<UserDataManageModel>.Instance.ReadTree_UserData3();
            GetTreePos(false);
            UpdateUpDownState();
            isClick = false;
        }
    }

    private void ReadTreeInfo(string str)
    {
        Debug.Log("阅读树数据="+str);
        JObject jObj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if(jObj != null)
        {
            Singleton<ReadTreeModel>.Instance.SetReadTreeData(CurTreeIndex, jObj["info"].Value<JArray>());
            UpdateTreeData();
            UpdateNextData();
        }
    }

    private void UpdateNextData()  //获取下一页
    {
        int page = CurTreeIndex + 1;
        // The lambda captures page, so the reply is stored under the page requested even if the
        // user has moved on by the time it arrives.
        SingletonMonoBehaviour<NetManager>.Instance.GeReadTreeListToServer(page.ToString(), str => NextDataCallBack(str, page));
    }

    private void NextDataCallBack(string str, int page)
    {
        Debug.Log("下一页数据="+str+"===CurTreeIndex="+CurTreeIndex);
        JObject jObj = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        NextDataCount = 0;
        if(jObj != null)
        {
            Debug.Log("数据数量="+jObj["info"].Value<JArray>().Count);
            NextDataCount = jObj["info"].Value<JArray>().Count;
            Singleton<ReadTreeModel>.Instance.SetReadTreeData(page, jObj["info"].Value<JArray>());
        }
        // The data is cached before this check, but a late reply must not change the buttons of
        // the page now shown.
        if (page != CurTreeIndex + 1)  //翻页后才到的数据：不是当前页的下一页
        {
            return;
        }

        if (NextDataCount > 0)  //树展示全了的同时还有数据
        {
            isCanUpDrag = true;
            UpState.SetActive(false);
            // On page 1 both buttons show only when a second page has books; an empty reply hides
            // them.
            if(CurTreeIndex == 1)
            {
                UpBtn.gameObject.SetActive(true);
                DownBtn.gameObject.SetActive(true);
            }
        }
        else  //数据全部展示完了
        {
            isCanUpDrag = false;
            UpState.SetActive(true);
            if (CurTreeIndex == 1)
            {
                UpBtn.gameObject.SetActive(false);
                DownBtn.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// With errorcode 0, opens a maintenance notice when maintaincode is 1 or 2, plays a local
    /// sound, stores the plan id, intro video and cover in CoverModel, and opens the cover view.
    /// Other errorcodes do nothing.
    /// </summary>
    private void NewPlanCallBack(string str)
    {
        JObject jObj = JsonConvert.DeserializeObject<JObject>(str);
        if (jObj["errorcode"].Value<int>() == 0)
        {
            string maintaincode = jObj["maintaincode"].Value<string>();
            if (maintaincode != "0")
            {
                string maintain_notice = jObj["maintain_notice"].Value<string>();
                string maintain_publisher = jObj["maintain_publisher"].Value<string>();
                string maintain_publish_time = jObj["maintain_publish_time"].Value<string>();
                if (maintaincode == "1" || maintaincode == "2")
                {
                    Singleton<NoticeModel>.Instance.OpenNotice(maintaincode, maintain_notice, maintain_publisher, maintain_publish_time, false);
                }
            }

            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudioCallBack(GlobalVars.READTREE+"8");

            Singleton<CoverModel>.Instance.PlanId = jObj["info"]["plan_id"].Value<string>();
            Singleton<CoverModel>.Instance.VideoURL = jObj["info"]["plan_intro_video"].Value<string>();
            Singleton<CoverModel>.Instance.IconURL = jObj["info"]["plan_cover"].Value<string>();
            Singleton<CoverModel>.Instance.IsReadTreeEnter = true;

            Singleton<CoverModel>.Instance.OpenCoverUI(CoverType.READALL, jObj["info"]["plan_cover"].Value<string>(), CloseCallType.None, true, false);   //打开展示图
        }
    }

    /// <summary>
    /// 获取书的地图信息
    /// </summary>
    private void GetCurMapInfo(JObject j)
    {
        // Sends the map info to the ReadTreeQueue on the current page object, or on TreeBottom
        // while page 1 shows, adding the component on first use.
        if (CurQueueTreeObj != null)
        {
            ReadTreeQueue readQueue = CurQueueTreeObj.GetComponent<ReadTreeQueue>();
            if(readQueue == null)
            {
                readQueue = CurQueueTreeObj.AddComponent<ReadTreeQueue>();
            }
            readQueue.SetInfo(j, this);
        }
        else
        {
            ReadTreeQueue readQueue1 = TreeBottom.GetComponent<ReadTreeQueue>();
            if (readQueue1 == null)
            {
                readQueue1 = TreeBottom.gameObject.AddComponent<ReadTreeQueue>();
            }
            readQueue1.SetInfo(j, this);
        }
    }
}
