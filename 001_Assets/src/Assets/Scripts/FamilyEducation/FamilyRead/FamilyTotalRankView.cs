using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using Newtonsoft.Json.Linq;

/// <summary>
/// The ranking over all books (panel 63, the reading record's rank details): around the child ("self") or the top
/// ("top"), as FamilyTotalRankModel.IsFindSelf says; FindTotal / FindSelf switch between them as FamilyRankView does
/// for one book, whose rows (FamilyRankModel) it shows. Return closes it.
/// Reply of getRankForAllToServer: info.rank_list = [{id, ranking, nickname, score}].
/// </summary>
public class FamilyTotalRankView : MonoBehaviour
{
    public DataSourceMgr dataSourceMgr;
    public TotalRankPullToMore rankPullToMore;
    public bool IsGetData;

    private Button FindTotalBtn;
    private Button FindSelfBtn;

    void Awake()
    {
        rankPullToMore = transform.Find("ScrollView_TopToBottom").GetComponent<TotalRankPullToMore>();
        dataSourceMgr = transform.Find("DataSourceMgr").GetComponent<DataSourceMgr>();
        FindTotalBtn = transform.Find("TitleBG/FindTotalBtn").GetComponent<Button>();
        FindSelfBtn = transform.Find("TitleBG/FindSelfBtn").GetComponent<Button>();

        transform.Find("TitleBG/Return").GetComponent<Button>().onClick.AddListener(OnClickReturn);
        FindTotalBtn.onClick.AddListener(OnClickFind);
        FindSelfBtn.onClick.AddListener(OnClickFind);
    }

    void OnEnable()
    {
        bool isFindSelf = Singleton<FamilyTotalRankModel>.Instance.IsFindSelf;
        FindTotalBtn.gameObject.SetActive(isFindSelf);
        FindSelfBtn.gameObject.SetActive(!isFindSelf);
        FamilyRankModel.Instance.MsgInfoList.Clear();
        UpdateMsgInfo(1);
    }

    /// <summary>
    /// Page 1 when it opens; the next page (the top list only) when the list is pulled up.
    /// </summary>
    public void UpdateMsgInfo(int pageno)
    {
        bool isFindSelf = Singleton<FamilyTotalRankModel>.Instance.IsFindSelf;
        if (pageno == 1 || !isFindSelf)
        {
            IsGetData = false;
            SingletonMonoBehaviour<NetManager>.Instance.getRankForAllToServer(pageno, isFindSelf ? "self" : "top", (string str) => MsgInfoCallBack(pageno, str));
        }
    }

    private void MsgInfoCallBack(int pageno, string str)
    {
        DebugLogManager.DebugInfo("总排行列表数据==" + str);
        JObject jsonData = MethodManager.Instance.ToJObject(str);
        if (jsonData != null)
        {
            JArray rankList = jsonData["info"]["rank_list"].Value<JArray>();
            FamilyRankModel.Instance.GetMsgDataList(rankList);
            if (pageno == 1)
            {
                dataSourceMgr.SetDataTotalCount(FamilyRankModel.Instance.MsgInfoList.Count);
                rankPullToMore.enabled = true;
            }
            else
            {
                rankPullToMore.mLoadMoreCount = rankList.Count;
            }
            IsGetData = true;
        }
    }

    private void OnClickFind()
    {
        Singleton<FamilyTotalRankModel>.Instance.IsFindSelf = !Singleton<FamilyTotalRankModel>.Instance.IsFindSelf;
        OnClickReturn();
        Singleton<PanelManager>.Instance.OpenPanel((int)UIPanelID.FamilyRankList);
    }

    private void OnClickReturn()
    {
        Singleton<PanelManager>.Instance.DeletePanel((int)UIPanelID.FamilyRankList);
    }
}
