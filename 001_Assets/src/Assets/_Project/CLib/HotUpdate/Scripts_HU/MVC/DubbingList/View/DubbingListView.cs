using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using SuperScrollView;

/// <summary>
/// Panel 75 ("UI_DubbingList"): the child's dubbings, a DubbingItemInfo row each (DubbingPullToMore), page by page
/// from GETDUBBINGLIST_URL into DubbingListModel; a row's delete asks first (prompt 32).
/// </summary>
public class DubbingListView : MonoBehaviour {
    private Button Return;
    private DubbingPullToMore pullToMore;
    private LoopListView2 mLoopListView;
    public DataSourceMgr dataSourceMgr;

    // the list has the server's answer (false while it waits)
    public bool IsGetData;

    void Awake() {
        Return = transform.Find("Return").GetComponent<Button>();
        pullToMore = transform.Find("ScrollView").GetComponent<DubbingPullToMore>();
        mLoopListView = pullToMore.GetComponent<LoopListView2>();
        dataSourceMgr = transform.Find("DataSourceMgr").GetComponent<DataSourceMgr>();
        Return.onClick.AddListener(OnClickReturn);
    }

    void OnEnable() {
        Singleton<DubbingListModel>.Instance.dubbingListView = this;
        Singleton<DubbingListModel>.Instance.DubbingInfoList.Clear();
        IsGetData = false;
        SingletonMonoBehaviour<NetManager>.Instance.getDubbingListToServer(1, ListCallBack);
    }

    private void ListCallBack(string str) {
        DebugLogManager.DebugInfo("配音列表数据==" + str);
        JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (json == null) {
            return;
        }
        AddRows(json["info"] as JArray);
        dataSourceMgr.mTotalDataCount = Singleton<DubbingListModel>.Instance.DubbingInfoList.Count;
        dataSourceMgr.Init();
        pullToMore.enabled = true;
        IsGetData = true;
    }

    /// <summary>
    /// Asks for page pageNo of the list (the list pulled past its end).
    /// </summary>
    public void LoadPage(int pageNo) {
        IsGetData = false;
        SingletonMonoBehaviour<NetManager>.Instance.getDubbingListToServer(pageNo, MoreCallBack);
    }

    private void MoreCallBack(string str) {
        JObject json = SingletonMonoBehaviour<MethodManager>.Instance.ToJObject(str);
        if (json != null) {
            JArray rows = json["info"] as JArray;
            pullToMore.mLoadMoreCount = rows != null ? rows.Count : 0;
            AddRows(rows);
        }
        IsGetData = true;
    }

    private static void AddRows(JArray rows) {
        if (rows == null) {
            return;
        }
        foreach (JToken row in rows) {
            if (row is JObject) {
                Singleton<DubbingListModel>.Instance.DubbingInfoList.Add((JObject)row);
            }
        }
    }

    /// <summary>
    /// Asks whether to delete dubbing id; yes runs deleteCallBack.
    /// </summary>
    public void OpenDeletePrompt(int id, Action deleteCallBack) {
        DebugLogManager.DebugInfo("删除配音 " + id + "?");
        Singleton<PromptModel>.Instance.OpenPromptUI(PromptType.TwoBtnType, "删除配音", "删除后不能恢复，确认删除？", "确定", deleteCallBack, "取消", null);
    }

    /// <summary>
    /// Redraws the list after a dubbing was removed from DubbingListModel (its row's item checked).
    /// </summary>
    public void DeleteInfo() {
        dataSourceMgr.DeleteAllCheckedItem();
        mLoopListView.SetListItemCount(dataSourceMgr.TotalItemCount, false);
        mLoopListView.RefreshAllShownItem();
    }

    private void OnClickReturn() {
        Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.DubbingListUI);
    }
}
