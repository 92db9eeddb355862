/*
 * Runs the help page. Each enable clears the stored articles and requests the first page. The
 * callback fills FamilyHelpModel, gives its count to DataSourceMgr, initialises it and then
 * enables HelpPullToMore. UpdateHelpInfo fetches more articles after a given id and appends them.
 * IsGetData is false while either request is outstanding.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using System;
using SuperScrollView;

public class FamilyHelpView : MonoBehaviour {
    private Button Return;
    /// <summary>
    /// Cleared when a request is sent and set again only when its reply parses, so a failed reply
    /// leaves it false.
    /// </summary>
    public bool IsGetData = false;

    private HelpPullToMore helpPullToMore;
    public DataSourceMgr dataSourceMgr;
    private Button CustomerBtn;
    // Use this for initialization
    void Awake()
    {
        Return = transform.Find("TitleBG/Return").GetComponent<Button>();

        dataSourceMgr = transform.Find("DataSourceMgr").GetComponent<DataSourceMgr>();
        helpPullToMore = transform.Find("ScrollView_TopToBottom").GetComponent<HelpPullToMore>();

        CustomerBtn = transform.Find("Customer").GetComponent<Button>();
        Return.onClick.AddListener(OnClickReturn);
        CustomerBtn.onClick.AddListener(OnClickCustomer);

    }
    void OnClickReturn()
    {
        // Return deletes this panel rather than closing it.
        PanelManager.Instance.DeletePanel(UIPanelType.FamilyHelpView);
    }

    void OnEnable()
    {
        GetHelpInfo();
    }

    void GetHelpInfo(string type = "1", string id = "0" )
    {
        // The list is cleared because GetHelpDataList appends; otherwise each reopen would repeat
        // the articles.
        FamilyHelpModel.Instance.HelpInfoList.Clear();
        IsGetData = false;
        NetManager.Instance.GetHelpToServer(HelpInfoCallBack,type,id);
    }
    void HelpInfoCallBack(string str)
    {
        DebugLogManager.DebugInfo( "帮助列表数据=="+str );

        JObject jsonObject = MethodManager.Instance.ToJObject(str);
        if (jsonObject != null)
        {
            IsGetData = true;
            FamilyHelpModel.Instance.GetHelpDataList(jsonObject["info"].Value<JArray>());
            dataSourceMgr.mTotalDataCount = FamilyHelpModel.Instance.HelpInfoList.Count;
            Debug.Log( "消息列数量="+ dataSourceMgr.mTotalDataCount);
            dataSourceMgr.Init();
            // Pulling for more is enabled only after the first page loads, so UpdateHelpInfo can't
            // append to a list that is still being cleared.
            helpPullToMore.enabled = true;

        }

    }

    public void UpdateHelpInfo(string id, string type = "1")
    {
        IsGetData = false;
        NetManager.Instance.GetHelpToServer(UpdateHelpInfoCallBack, type, id);
    }
    void UpdateHelpInfoCallBack(string str)
    {
        DebugLogManager.DebugInfo("更新帮助列表数据==" + str);

        JObject jsonObject = MethodManager.Instance.ToJObject(str);
        if (jsonObject != null)
        {
            Debug.Log( "更新的数量==="+jsonObject["info"].Value<JArray>().Count);
            // The count is recorded before appending, so HelpPullToMore can tell how many rows
            // were added, including zero.
            helpPullToMore.mLoadMoreCount = jsonObject["info"].Value<JArray>().Count;
            FamilyHelpModel.Instance.GetHelpDataList(jsonObject["info"].Value<JArray>());
            IsGetData = true;

        }
    }

    void OnClickCustomer()
    {
        FamilySetModel.Instance.EnterCustomer();
    }

}
