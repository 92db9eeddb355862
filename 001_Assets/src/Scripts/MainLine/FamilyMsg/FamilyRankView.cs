/*
 * Shows a book's ranking list in one of two modes chosen by FamilyRankModel.IsFindSelf: the top
 * ranking or the ranking around the user. SetInfo runs Init on its first call, stores the book,
 * requests page 1 and shows the button for the other mode. The callback fills the model and sets
 * the data source count. Only when there are records does it build the list and enable
 * pull-to-load-more. Switching modes flips the flag and reopens the panel with the same book id
 * and name.
 */
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using Newtonsoft.Json.Linq;
using LitJson;

public class FamilyRankView : MonoBehaviour
{
    private GameObject ScrollView;
    public DataSourceMgr dataSourceMgr;
    public RankPullToMore rankPullToMore;
    private RectTransform Content;
    private Button Return;
     
    private Button FindTotalBtn;    //总的排行点击按钮
    private Button FindSelfBtn;     //自己的排行点击按钮
    private Text BookName;

    public bool IsGetData;

    private string BookId;

    private bool IsInit;

    private string mBookName;

    /// <summary>
    /// Registers this view in FamilyRankModel; both find buttons share one handler because each
    /// click simply flips the mode.
    /// </summary>
    void Init()
    {
        rankPullToMore = transform.Find("ScrollView_TopToBottom").GetComponent<RankPullToMore>();
        dataSourceMgr = transform.Find("DataSourceMgr").GetComponent<DataSourceMgr>();
        Content = rankPullToMore.transform.Find("Viewport/Content").GetComponent<RectTransform>();

        Return = transform.Find("TitleBG/Return").GetComponent<Button>();
        BookName = transform.Find("TitleBG/BookName").GetComponent<Text>();
        FindTotalBtn = transform.Find("TitleBG/FindTotalBtn").GetComponent<Button>();
        FindSelfBtn = transform.Find("TitleBG/FindSelfBtn").GetComponent<Button>();

        Return.onClick.AddListener(OnClickReturn);

        FindTotalBtn.onClick.AddListener(OnClickFind);
        FindSelfBtn.onClick.AddListener(OnClickFind);

        FamilyRankModel.Instance.familyRankView = this;
    }

    public void SetInfo(string bookid,string bookName)
    {
        // Init runs only on the first SetInfo, so the button listeners are added once.
        if (!IsInit)
        {
            Init();
            IsInit = true;
        }
        BookId = bookid;
        mBookName = bookName;
        GetMsgInfo();
        BookName.text = bookName;
        // In self mode the button for the total ranking is visible, and in top mode the button for
        // the self ranking is visible.
        if(FamilyRankModel.Instance.IsFindSelf)
        {
            FindTotalBtn.gameObject.SetActive(true);
            FindSelfBtn.gameObject.SetActive(false);
        }
        else
        {
            FindTotalBtn.gameObject.SetActive(false);
            FindSelfBtn.gameObject.SetActive(true);
        }

    }

    private void OnDisable()
    {
        BookName.text = string.Empty;
    }

    private void OnClickReturn()
    {
        Singleton<PanelManager>.Instance.DeletePanel((int)PanelDefine.RankView);
    }

    private void OnClickFind()
    {
        // The mode is flipped first, so the newly opened panel's SetInfo requests the other
        // ranking.
        FamilyRankModel.Instance.IsFindSelf = !FamilyRankModel.Instance.IsFindSelf;
        OnClickReturn();
        Singleton<PanelManager>.Instance.OpenPanel((int)PanelDefine.RankView);
        FamilyRankView mFamilyRankView = ResManager.GetInstance().GetCompentForID<FamilyRankView>((int)ViewDefine.RankView);
        mFamilyRankView.SetInfo(BookId, mBookName);
    }


    /// <summary>
    /// 获取消息内容
    /// </summary>
    private void GetMsgInfo(int page_no = 1)
    {
        IsGetData = false;
        FamilyRankModel.Instance.MsgInfoList.Clear();
        if (!FamilyRankModel.Instance.IsFindSelf)
        {
            SingletonMonoBehaviour<NetManager>.Instance.getRankForBookToServer(page_no,BookId,"top", MsgInfoCallBack);
        }
        else
        {
            SingletonMonoBehaviour<NetManager>.Instance.getRankForBookToServer(page_no,BookId,"self", MsgInfoCallBack);
        }
    }

    private void MsgInfoCallBack(string str)
    {
        DebugLogManager.DebugInfo("排行列表数据==" + str);
        JObject jsonData = MethodManager.Instance.ToJObject(str);
        if (jsonData != null)
        {
            IsGetData = true;
            // The records come from info.rank_list, not from info directly as in the message list.
            FamilyRankModel.Instance.GetMsgDataList(jsonData["info"]["rank_list"].Value<JArray>());
            dataSourceMgr.SetDataTotalCount(FamilyRankModel.Instance.MsgInfoList.Count);
            if (dataSourceMgr.mTotalDataCount > 0)
            {
                dataSourceMgr.Init();
                rankPullToMore.enabled = true;
            }
        }
    }

    /// <summary>
    /// Further pages are requested only in top mode; in self mode the call does nothing and
    /// IsGetData is unchanged.
    /// </summary>
    public void UpdateMsgInfo(int pageno)
    {
        if (!FamilyRankModel.Instance.IsFindSelf)
        {
            IsGetData = false;
            SingletonMonoBehaviour<NetManager>.Instance.getRankForBookToServer(pageno, BookId,"top", UpdateMsgInfoCallBack);
        }
    }

    private void UpdateMsgInfoCallBack(string str)
    {
        DebugLogManager.DebugInfo("更新消息列表数据==" + str);
        JObject jsonData = MethodManager.Instance.ToJObject(str);
        if (jsonData != null)
        {

            // The page size is recorded before merging, so it counts incoming records, including
            // any that GetMsgDataList skips as duplicates.
            rankPullToMore.mLoadMoreCount = jsonData["info"]["rank_list"].Value<JArray>().Count;
            FamilyRankModel.Instance.GetMsgDataList(jsonData["info"]["rank_list"].Value<JArray>());
            IsGetData = true;
        }
    }


}
