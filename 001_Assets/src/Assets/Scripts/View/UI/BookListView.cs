/*
 * Shows books on two sliding pages: page one lists the groups in GlobalVars.bookList, and page two
 * lists the series of one group, four entries per screen. Awake caches the child widgets, wires
 * the buttons, places page two one canvas width to the right and plays an opening prompt. Each
 * refresh regroups the current array into four-item chunks in DataList, hides the slots, sets the
 * arrow states, then fills the active slots through BookListInfoItem.SetInfo. MovePageLeft and
 * MovePageRight slide BookObj between the pages and swap which array DataList holds, while a
 * coroutine replays a spoken prompt five seconds after each playback until IsLoop is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using Newtonsoft.Json;

public class BookListView : MonoBehaviour {

	private GameObject BookObj;
    private GameObject BookPage1;
    private GameObject BookDataObj1;
    private Button Return1;
    private Button LeftBtn1;
    private Button RightBtn1;
    private GameObject LeftBtn1State;
    private GameObject RightBtn1State;
    private Button GoldBtn;
    private Text Gold;


    private GameObject BookPage2;
    private GameObject BookDataObj2;
    private Button Return2;
    private Image Icon;
    private Text BookName;
    private Text BookFrom;
    private Text BookNum;
    private Button LeftBtn2;
    private Button RightBtn2;
    private GameObject LeftBtn2State;
    private GameObject RightBtn2State;
    /// <summary>
    /// Four-item chunks of the array currently shown; both pages share it, so it is rebuilt from
    /// bookList or from the series on each refresh, and its Count is the screen count of whichever
    /// page is visible.
    /// </summary>
    private List<List<JObject>> DataList = new List<List<JObject>>();
    /// <summary>
    /// Zero-based screen indexes into DataList for page one and page two; MovePageLeft resets only
    /// the second, so returning to page one keeps its position.
    /// </summary>
    private int DataPageIndex1;
    private int DataPageIndex2;
    /// <summary>
    /// Last array grouped; on page two it holds the selected series, so the arrow handlers can
    /// regroup it by calling UpdateChildData with no argument.
    /// </summary>
    private JArray GroupJarray;
    public PackageController packageController;//继续购买书本时，返回原页面

    /// <summary>
    /// While true, each finished prompt schedules another one five seconds later; OnDisable and
    /// CloseAudio clear it to end the cycle.
    /// </summary>
    private bool IsLoop = true;
    private float time = 5f;
    private string audioName = "Audio/NewFunction/selectbookread";


    void Awake () {
        //BookObj，第一页 第二页
        BookObj = transform.Find("BookObj").gameObject;
        BookPage1 = BookObj.transform.Find("BookPage1").gameObject;
        BookDataObj1 = BookPage1.transform.Find("BooksData").gameObject;
        Return1 = BookPage1.transform.Find("ReturnBtn").GetComponent<Button>();
        LeftBtn1 = BookPage1.transform.Find("LeftBtn").GetComponent<Button>();
        RightBtn1 = BookPage1.transform.Find("RightBtn").GetComponent<Button>();
        LeftBtn1State = LeftBtn1.transform.Find("state").gameObject;
        RightBtn1State = RightBtn1.transform.Find("state").gameObject;
        GoldBtn = BookPage1.transform.Find("GoldBG").GetComponent<Button>();
        Gold = BookPage1.transform.Find("GoldBG/num").GetComponent<Text>();



        BookPage2 = BookObj.transform.Find("BookPage2").gameObject;
        BookDataObj2 = BookPage2.transform.Find("BooksData").gameObject;
        Return2 = BookPage2.transform.Find("ReturnBtn").GetComponent<Button>();
        LeftBtn2 = BookPage2.transform.Find("LeftBtn").GetComponent<Button>();
        RightBtn2 = BookPage2.transform.Find("RightBtn").GetComponent<Button>();
        LeftBtn2State = LeftBtn2.transform.Find("state").gameObject;
        RightBtn2State = RightBtn2.transform.Find("state").gameObject;


        Icon = BookPage2.transform.Find("Icon").GetComponent<Image>();
        BookName = Icon.transform.Find("Name").GetComponent<Text>();
        BookFrom = Icon.transform.Find("From").GetComponent<Text>();
        BookNum = Icon.transform.Find("num").GetComponent<Text>();

        LeftBtn1.onClick.AddListener(OnClickLeftBtn1);
        RightBtn1.onClick.AddListener(OnClickRightBtn1);
        LeftBtn2.onClick.AddListener(OnClickLeftBtn2);
        RightBtn2.onClick.AddListener(OnClickRightBtn2);
        Return1.onClick.AddListener(OnClickReturn1);
        Return2.onClick.AddListener(OnClickReturn2);
        GoldBtn.onClick.AddListener(OnClickGoldBtn);

        // Initialised before InitBookPagePos, which reads the canvas width to place page two off
        // screen.
        CanvasSizeManager.Instance.Init();
        InitBookPagePos();
        InitPageState();

        // Gives the book-purchase model a reference to this view.
        Singleton<BuyBookZIPModel>.Instance.bookListView = this;
        // Plays the group prompt instead of the default one when the flag is set, then clears the
        // flag so that prompt plays only once per setting.
        if (!GlobalVars.IsPlayListSockAudio)
        {
            MethodManager.Instance.AudioLanguage("Audio/NewFunction/selectbookreadcn",
                "Audio/NewFunction/selectbookreaden", null);
        }
        else
        {
            MethodManager.Instance.AudioLanguage("Audio/NewFunction/groupsockcn",
                "Audio/NewFunction/groupsocken", null);
            GlobalVars.IsPlayListSockAudio = false;
        }
    }

    private void InitBookPagePos()
    {
        BookPage1.transform.localPosition = Vector3.zero;
        // Page two starts one canvas width to the right and hidden; MovePageLeft activates it and
        // slides BookObj left by the same width to bring it into view.
        BookPage2.transform.localPosition = new Vector3(CanvasSizeManager.Instance.GetCanvasWidth(), 0,0);
        BookPage2.SetActive(false);
    }

    private void InitPageState()
    {
        LeftBtn1.gameObject.SetActive(false);
        RightBtn1.gameObject.SetActive(false);
        LeftBtn2.gameObject.SetActive(false);
        RightBtn2.gameObject.SetActive(false);

        LeftBtn1State.SetActive(false);
        RightBtn1State.SetActive(false);
        LeftBtn2State.SetActive(false);
        RightBtn2State.SetActive(false);
    }

    /// <summary>
    /// Stores the controller and shows the first screen of the book list.
    /// </summary>
    public void SetInfo(PackageController view) {
        packageController = view;
        DataList.Clear();
        DataPageIndex1 = 0;
        DataPageIndex2 = 0;
        UpdateData(true);
    }

    /// <summary>
    /// Restores the opening layout after a purchase: page one in view, arrows hidden, both indexes
    /// at zero, and the gold balance and book list reloaded.
    /// </summary>
    public void PayUpdateData()
    {
        InitBookPagePos();
        InitPageState();
        DataList.Clear();
        DataPageIndex1 = 0;
        DataPageIndex2 = 0;
        Gold.text = GlobalVars.UserDatas.UserGold.ToString();
        UpdateData(true);
    }

    /// <summary>
    /// Refreshes the balance every time the view becomes active and starts a new prompt cycle.
    /// </summary>
    private void OnEnable()
    {
        if (Gold != null)
        {
            Gold.text = GlobalVars.UserDatas.UserGold.ToString();
        }

        IsLoop = true;
        StartCoroutine(LoopPromptMethod());
    }

    private void OnDisable()
    {
        IsLoop = false;
    }
    /// <summary>
    /// Opens page two for one group: clears the shared chunks, starts at the series' first screen,
    /// fills it, and tweens BookObj left by one canvas width over half a second.
    /// </summary>
    public void MovePageLeft(JObject info) {
        DataList.Clear();
        DataPageIndex2 = 0;
        BookPage2.SetActive(true);
        UpdateChildData(info);
		BookObj.transform.DOLocalMoveX(-CanvasSizeManager.Instance.GetCanvasWidth(), 0.5f);
    }
	/// <summary>
	/// Returns to page one at the screen it was on, rebuilding DataList from the book list before
	/// tweening back to zero.
	/// </summary>
	private void MovePageRight()
    {
        DataList.Clear();
        UpdateData();
		BookObj.transform.DOLocalMoveX(0, 0.5f);
    }

    /// <summary>
    /// Refreshes page one: reloads GlobalVars.bookList, sets slot and arrow states, regroups the
    /// list and fills one slot per entry of the current chunk; slots past the chunk length stay
    /// hidden.
    /// </summary>
    private void UpdateData(bool initData = false) {
        
        GroupJarray = GlobalVars.bookList;
        // Passes on the items left from the current screen onward; with 10 groups, screen 1 gives
        // 10 - 4 = 6.
        UpdateDataObjState(BookDataObj1, GroupJarray.Count - DataPageIndex1 * 4);
        DataList.Clear();
        // Regrouping has to happen before the loop below indexes DataList by the screen number.
        DataGroup(GroupJarray);
        for (int i = 0; i < DataList[DataPageIndex1].Count; i++) {
            Transform child = BookDataObj1.transform.GetChild(i);
            child.gameObject.SetActive(true);
            BookListInfoItem item = child.GetComponent<BookListInfoItem>();
            if (item != null) {
                item.SetInfo(DataList[DataPageIndex1][i],this);
            }
        }
    }

    /// <summary>
    /// Refreshes page two; with info it copies the name, source and count and makes book_series the
    /// grouped array, and without info it reuses GroupJarray for arrow paging.
    /// </summary>
    private void UpdateChildData(JObject info = null) {
        if (info != null) {
            BookName.text = info["book_name"].Value<string>();
            BookFrom.text = info["book_from"].Value<string>();
            BookNum.text = "共" + info["book_series"].Value<JArray>().Count.ToString()+"本";
            GroupJarray = info["book_series"].Value<JArray>();
        }
        
        UpdateDataObjState(BookDataObj2, GroupJarray.Count - DataPageIndex2 * 4, 2);
        DataList.Clear();
        DataGroup(GroupJarray);
        Debug.Log(DataList.Count);
        for (int i = 0; i < DataList[DataPageIndex2].Count; i++) {
            Transform child = BookDataObj2.transform.GetChild(i);
            child.gameObject.SetActive(true);
            BookListInfoItem data = child.GetComponent<BookListInfoItem>();

            if (data != null) {
                data.SetInfo(DataList[DataPageIndex2][i],this);
            }
        }
    }

    /// <summary>
    /// Hides every slot, then sets the arrows by position. When more items remain than there are
    /// slots, both arrows show, and the state overlay marks the left one on the first screen. On a
    /// later screen with nothing beyond it, the right one is marked instead. Example with 4 slots
    /// and 10 items: screen 0 has left marked, screen 1 neither, screen 2 (2 items left) right
    /// marked.
    /// </summary>
    private void UpdateDataObjState(GameObject obj,int dataCount,int layer=1) {
        int childCount = obj.transform.childCount;
        for (int i = 0; i < childCount; i++) {
            obj.transform.GetChild(i).gameObject.SetActive(false);
        }

        int pageIndex = 0;
        if (layer==1)
        {
            pageIndex = DataPageIndex1;
        }
        else
        {
            pageIndex = DataPageIndex2;
        }


        if (pageIndex==0)
        {
			if (dataCount > childCount)
			{
                if (layer == 1)
                {
                    LeftBtn1.gameObject.SetActive(true);
                    LeftBtn1State.SetActive(true);
                    RightBtn1.gameObject.SetActive(true);
                    RightBtn1State.SetActive(false);
                }
                else
                {
                    LeftBtn2.gameObject.SetActive(true);
                    LeftBtn2State.SetActive(true);
                    RightBtn2.gameObject.SetActive(true);
                    RightBtn2State.SetActive(false);
                }     
            }
			else {
				// A first screen that fits in the slots needs no arrows; this hides the arrows and
				// overlays of both pages, not only the layer passed.
				InitPageState();
			}
        }
        else  {
			if (dataCount > childCount)
			{
                if (layer == 1)
                {
                    LeftBtn1.gameObject.SetActive(true);
                    LeftBtn1State.SetActive(false);
                    RightBtn1.gameObject.SetActive(true);
                    RightBtn1State.SetActive(false);
                }
                else
                {
                    LeftBtn2.gameObject.SetActive(true);
                    LeftBtn2State.SetActive(false);
                    RightBtn2.gameObject.SetActive(true);
                    RightBtn2State.SetActive(false);
                }  
            }
			else
            {
                if (layer == 1)
                {
                    RightBtn1.gameObject.SetActive(true);
                    RightBtn1State.SetActive(true);
                    LeftBtn1.gameObject.SetActive(true);
                    LeftBtn1State.gameObject.SetActive(false);
                }
                else
                {
                    RightBtn2.gameObject.SetActive(true);
                    RightBtn2State.SetActive(true);
                    LeftBtn2.gameObject.SetActive(true);
                    LeftBtn2State.gameObject.SetActive(false);
                }
			}
		}
    }

    /// <summary>
    /// Splits info from index into chunks of four and appends them to DataList in order, recursing
    /// at each fifth item. Example with 10 entries: 0–3 are added and recursion starts at 4; 4–7
    /// are added and recursion starts at 8; the 2 left go through the else branch, giving chunks of
    /// 4, 4 and 2. Exactly 8 entries give 4 and 4.
    /// </summary>
    private void DataGroup(JArray info,int index=0) {
		List<JObject> books = new List<JObject>();

		if (info.Count-index > 4)
		{
			if (index < info.Count )
			{
				for (int i = index; i < info.Count; i++)
				{
					if (books.Count < 4)
					{
						books.Add(info[i].Value<JObject>());
					}
					else {
						DataList.Add(books);
						DataGroup(info, i);
						break;
					}
				}
			}
		}
		else
		{
            // Four or fewer remain, so they form the last chunk; an empty array still adds one
            // empty chunk, which keeps DataList[0] valid for the fill loops.
            for (int i = index; i < info.Count; i++)
            {
                books.Add(info[i].Value<JObject>());
            }
            DataList.Add(books);
		}
    }

    private void OnClickLeftBtn1() {
        if (DataPageIndex1 == 0) return;//第一页
        DataPageIndex1--;
        UpdateData();
    }

    private void OnClickRightBtn1() {
        // Stops at the last chunk of the array currently grouped in DataList.
        if (DataPageIndex1 == DataList.Count - 1) return;//最后一页
        DataPageIndex1++;
        UpdateData();
    }

    private void OnClickLeftBtn2() {
        if (DataPageIndex2 == 0) return;
        DataPageIndex2--;
        UpdateChildData();
    }

    private void OnClickRightBtn2() {
        if (DataPageIndex2 == DataList.Count - 1) return;
        DataPageIndex2++;
        UpdateChildData();
    }

    private void OnClickReturn1() {
        // Leaves the book list by loading the scanner scene.
        MethodManager.Instance.LoadSceneManager(GlobalVars.SCANNER_SCENE, true, false);
    }

    private void OnClickReturn2() {
        MovePageRight();
    }

    private void OnClickGoldBtn()
    {
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.FamilyCenterUI, true, false, false);//去赚取鹿币面板
        FamilyCenterView zhuanqu = ResManager.GetInstance().GetCompentForID<FamilyCenterView>((int)ModuleID.FamilyCenterUI);//去赚取鹿币面板
        zhuanqu.SetCallBack(GoldCallBack, false);//去赚取鹿币面板返回回调
    }
    //去赚取鹿币面板返回回调
    private void GoldCallBack()
    {
        Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.MyBalanceUI, true, false, false);//充值鹿币面板
    }

    //语音播报
    IEnumerator LoopPromptMethod()
    {
        // Waits the five seconds in time, then plays the prompt only if the cycle is still on;
        // AudioEndCall restarts this coroutine when playback ends, so it repeats until IsLoop is
        // cleared.
        yield return new WaitForSeconds(time);
        if (IsLoop)
        {
            MethodManager.Instance.AudioLanguage(audioName + "cn", audioName + "en", AudioEndCall);
        }
    }
    /// <summary>
    /// 关闭语音
    /// </summary>
    public void CloseAudio()
    {
        IsLoop = false;
    }
    //语音结束回调
    void AudioEndCall()
    {
        StartCoroutine(LoopPromptMethod());
    }
}
