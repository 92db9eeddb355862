using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using Newtonsoft.Json.Linq;

/// <summary>
/// The account's records (panel 62, MyBalanceView's "历史充值订单"): page 1 of getAccountDetailToServer when it opens,
/// the next page when its list is pulled up (BuyRecordPullToMore), a row each; Return closes it.
/// Reply: info = [{id, title, money, time}].
/// </summary>
public class FamilyBuyRecordView : MonoBehaviour
{
    public DataSourceMgr dataSourceMgr;
    public BuyRecordPullToMore buyRecordPullToMore;
    public bool IsGetData;
    // the records shown, page after page (a record already shown is not added again)
    public List<JObject> RecordList = new List<JObject>();

    void Awake()
    {
        buyRecordPullToMore = transform.Find("ScrollView_TopToBottom").GetComponent<BuyRecordPullToMore>();
        dataSourceMgr = transform.Find("DataSourceMgr").GetComponent<DataSourceMgr>();
        transform.Find("TitleBG/Return").GetComponent<Button>().onClick.AddListener(OnClickReturn);
    }

    void OnEnable()
    {
        RecordList.Clear();
        UpdateRecordInfo(1);
    }

    public void UpdateRecordInfo(int pageno)
    {
        IsGetData = false;
        SingletonMonoBehaviour<NetManager>.Instance.getAccountDetailToServer(pageno, (string str) => RecordInfoCallBack(pageno, str));
    }

    private void RecordInfoCallBack(int pageno, string str)
    {
        DebugLogManager.DebugInfo("账户明细数据==" + str);
        JObject jsonData = MethodManager.Instance.ToJObject(str);
        if (jsonData != null)
        {
            JArray info = jsonData["info"].Value<JArray>();
            foreach (JToken record in info)
            {
                if (!RecordList.Exists(r => r["id"].Value<string>() == record["id"].Value<string>()))
                {
                    RecordList.Add(record.Value<JObject>());
                }
            }
            if (pageno == 1)
            {
                dataSourceMgr.SetDataTotalCount(RecordList.Count);
                buyRecordPullToMore.enabled = true;
            }
            else
            {
                buyRecordPullToMore.mLoadMoreCount = info.Count;
            }
            IsGetData = true;
        }
    }

    private void OnClickReturn()
    {
        Singleton<PanelManager>.Instance.DeletePanel((int)UIPlanelID.HistoricalView);
    }
}
