/*
 * Runs the English achievement list panel. Each enable clears the model list and requests the
 * first page of data. The reply fills EnglishAchievementModel, sets the scroll data count and
 * enables pull-to-load-more. UpdateMsgInfo fetches later pages, adds them to the same list and
 * reports how many entries arrived. IsGetData is false while a request is pending and becomes true
 * once a reply has been parsed.
 */
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using UnityEngine.Events;
using DG.Tweening;
using Newtonsoft.Json.Linq;

public class EnglishAchievementView : MonoBehaviour
{

    Button Return;
    AchievementPullToMore achievementPullToMore;
    

    public DataSourceMgr dataSourceMgr;
    private LoopListView2 mLoopListView;

    GameObject ContentObj;
    public bool IsGetData;
    // Use this for initialization
    void Awake()
    {
        Return = transform.FindChild("Return").GetComponent<Button>();
        achievementPullToMore = transform.Find("ScrollView_TopToBottom").GetComponent<AchievementPullToMore>();
        dataSourceMgr = transform.Find("DataSourceMgr").GetComponent<DataSourceMgr>();
        mLoopListView = transform.Find("ScrollView_TopToBottom").GetComponent<LoopListView2>();
        ContentObj = mLoopListView.transform.Find("Viewport/Content").gameObject;

        Return.onClick.AddListener(OnClickReturn);
    }

    void OnEnable()
    {
        // Every enable reloads from page "1" instead of keeping earlier results.
        GetMsgInfo();
    }



    void GetMsgInfo(string id = "1")
    {
        // Clearing is needed because GetMsgDataList appends to the list.
        Singleton<EnglishAchievementModel>.Instance.MsgInfoList.Clear();
        IsGetData = false;
        SingletonMonoBehaviour<NetManager>.Instance.getEnglishBookListToServer(id, MsgInfoCallBack);
    }
    void MsgInfoCallBack(string str)
    {
        DebugLogManager.DebugInfo("消息列表数据==" + str);
        JObject JInfo = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str, null);
        if (JInfo != null)
        {
            IsGetData = true;
            Singleton<EnglishAchievementModel>.Instance.GetMsgDataList(JInfo["info"].Value<JArray>());
            // The total count has to be set before dataSourceMgr.Init, so the data source sees the
            // full list.
            dataSourceMgr.mTotalDataCount = Singleton<EnglishAchievementModel>.Instance.MsgInfoList.Count;
            Debug.Log("消息列数量="+ dataSourceMgr.mTotalDataCount);
            dataSourceMgr.Init();
            // Loading more is enabled only after the first page has arrived.
            achievementPullToMore.enabled = true;
        }
    }

    public void UpdateMsgInfo(string id)
    {
        IsGetData = false;
        SingletonMonoBehaviour<NetManager>.Instance.getEnglishBookListToServer(id, UpdateMsgInfoCallBack);
    }
    void UpdateMsgInfoCallBack(string str)
    {
        DebugLogManager.DebugInfo("更新消息列表数据==" + str);
        JObject JInfo = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str, null);
        if (JInfo != null)
        {
            // The number of new entries is passed on to the pull-to-more component; they are
            // appended behind the existing ones and not cleared.
            achievementPullToMore.mLoadMoreCount = JInfo["info"].Value<JArray>().Count;
            Singleton<EnglishAchievementModel>.Instance.GetMsgDataList(JInfo["info"].Value<JArray>());
            IsGetData = true;
        }
    }

    void OnClickReturn()
    {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.EnglishAchievementUI);
    }
}
