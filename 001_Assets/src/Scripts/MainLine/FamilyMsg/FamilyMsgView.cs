/*
 * Drives the family message panel. Each time it is enabled, it clears the shared FamilyMsgModel
 * lists and requests messages from NetManager. The callback fills MsgInfoList and initialises
 * DataSourceMgr so the LoopListView2 can build FamilyMsgItem rows. A top-right menu offers
 * select-delete, which slides every shown row into edit position and shows the TitleUI bar, or
 * delete-all, which marks every record and sends the request at once. Deletion sends the notify_id
 * values from MsgDeleteDataList, and the callback removes the records locally and resizes the
 * list. UpdateMsgInfo appends later pages and reports their count to msgPullToMore.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using Newtonsoft.Json.Linq;
using LitJson;
public class FamilyMsgView : MonoBehaviour
{
    private Button Return;          //返回
    private Button MenuBtn;         //菜单按钮
    private GameObject MenuUI;      //菜单界面
    private Button AllDeleteBtn;    //全部删除
    private Button SelectDelete;    //选择删除
    private MsgPullToMore msgPullToMore;    //滑动脚本
    public DataSourceMgr dataSourceMgr;
    private LoopListView2 mLoopListView;    //Item列表

    private GameObject ContentObj;
    private GameObject TitleUI;     //删除界面
    private Button Cancel;      //取消
    private Button Delete;      //删除
    private Button Complete;    //完成

    /// <summary>
    /// Set false at the start of each request and true when a callback parses a response.
    /// </summary>
    public bool IsGetData;
    /// <summary>
    /// Whether the top-right menu is open; reset on disable.
    /// </summary>
    private bool IsShowDelete;
    /// <summary>
    /// ContentObj is the list's content node; its children are the rows currently instantiated,
    /// which the selection methods walk.
    /// </summary>
    private void Awake()
    {

        Return = transform.Find("TitleBG/Return").GetComponent<Button>();
        MenuBtn = transform.Find("TitleBG/MenuBtn").GetComponent<Button>();
        MenuUI = transform.Find("TitleBG/MenuUI").gameObject;
        AllDeleteBtn = MenuUI.transform.Find("AllDelete").GetComponent<Button>();
        msgPullToMore = transform.Find("ScrollView_TopToBottom").GetComponent<MsgPullToMore>();
        dataSourceMgr = transform.Find("DataSourceMgr").GetComponent<DataSourceMgr>();
        mLoopListView = transform.Find("ScrollView_TopToBottom").GetComponent<LoopListView2>();
        ContentObj = mLoopListView.transform.Find("Viewport/Content").gameObject;
        SelectDelete = MenuUI.transform.Find("SelectDelete").GetComponent<Button>();

        TitleUI = transform.Find("TitleUI").gameObject;
        Cancel = TitleUI.transform.Find("Cancel").GetComponent<Button>();
        Delete = TitleUI.transform.Find("Delete").GetComponent<Button>();
        Complete = TitleUI.transform.Find("Complete").GetComponent<Button>();

        Return.onClick.AddListener(OnClickReturn);
        AllDeleteBtn.onClick.AddListener(OnClickAllDelete);
        SelectDelete.onClick.AddListener(OnClickSelectDelete);
        MenuBtn.onClick.AddListener(OnClickMenu);
        Cancel.onClick.AddListener(OnClickCancel);
        Delete.onClick.AddListener(OnClickDelete);
        Complete.onClick.AddListener(OnClickComplete);

    }
    private void OnEnable()
    {
        // The list is rebuilt from the server every time the panel is shown.
        GetMsgInfo();
    }

    private void OnDisable()
    {
        // Closes the menu so it starts hidden next time; TitleUI is left as it is.
        IsShowDelete = false;
        MenuUI.SetActive(false);
    }

    /// <summary>
    /// 批量删除
    /// </summary>
    private void DeleteBatch()
    {
        // Must be set before the request because DeleteCallBack reads it to decide what to remove.
        IsDeleteAll = false;
        SingletonMonoBehaviour<NetManager>.Instance.GeMsgDeleteToServer(GetDeleteMsgId(), DeleteCallBack);
    }

    /// <summary>
    /// 删除全部
    /// </summary>
    private void DeleteAll()
    {
        IsDeleteAll = true;
        SingletonMonoBehaviour<NetManager>.Instance.GeMsgDeleteToServer(GetDeleteMsgId(), DeleteCallBack);
    }

    /// <summary>
    /// Builds a bracketed, comma-separated list of notify_id values with no quotes. Ids 12 and 15
    /// give "[12,15]", and an empty delete list gives "[]".
    /// </summary>
    private string GetDeleteMsgId()
    {
        string str = "[";
        for (int i = 0; i < FamilyMsgModel.Instance.MsgDeleteDataList.Count; i++)
        {
            if (i == FamilyMsgModel.Instance.MsgDeleteDataList.Count - 1)
            {
                str += FamilyMsgModel.Instance.MsgDeleteDataList[i]["notify_id"].Value<string>();
            }
            else
            {
                str += FamilyMsgModel.Instance.MsgDeleteDataList[i]["notify_id"].Value<string>() + ",";
            }
        }
        str += "]";
        return str;
    }
    private bool IsDeleteAll;
    private void DeleteCallBack(string str)
    {
        DebugLogManager.DebugInfo("删除数据==" + str);
        // Any response that parses to a JSON object is acted on.
        JObject jsonData = MethodManager.Instance.ToJObject(str);
        if (jsonData != null)
        {
            if (IsDeleteAll)         //删除全部
            {
                FamilyMsgModel.Instance.MsgInfoList.Clear();
            }
            else        //批量删除
            {
                for (int i = 0; i < FamilyMsgModel.Instance.MsgDeleteDataList.Count; i++)
                {
                    FamilyMsgModel.Instance.MsgInfoList.Remove(FamilyMsgModel.Instance.MsgDeleteDataList[i]);
                }

            }

            // Both shared lists are cleared because indexes shift after removal; header visibility
            // is recomputed as rows rebind.
            FamilyMsgModel.Instance.MsgDeleteDataList.Clear();
            FamilyMsgModel.Instance.HideTimeIndex.Clear();

            // If DataSourceMgr reports nothing removed, the list view keeps its old count and
            // rows.
            if (DataSourceMgr.Get.DeleteAllCheckedItem() == false)
            {
                return;
            }
            // Passing false keeps the current scroll position while the count shrinks;
            // RefreshAllShownItem then rebinds the visible rows.
            mLoopListView.SetListItemCount(DataSourceMgr.Get.TotalItemCount,false);
            mLoopListView.RefreshAllShownItem();

        }
    }

    /// <summary>
    /// 获取消息内容
    /// </summary>
    private void GetMsgInfo(string id = "0")
    {
        // All shared lists are reset first, so the response replaces the previous contents rather
        // than adding to them.
        FamilyMsgModel.Instance.MsgDeleteDataList.Clear();
        FamilyMsgModel.Instance.MsgInfoList.Clear();
        FamilyMsgModel.Instance.HideTimeIndex.Clear();
        IsGetData = false;
        SingletonMonoBehaviour<NetManager>.Instance.GeMsgToServer(MsgInfoCallBack, id);
    }

    private void MsgInfoCallBack(string str)
    {
        DebugLogManager.DebugInfo("消息列表数据==" + str);
        JObject jsonData = MethodManager.Instance.ToJObject(str);
        if (jsonData != null)
        {
            IsGetData = true;
            // The count handed to DataSourceMgr is the length of MsgInfoList after loading, and it
            // must be set before Init.
            FamilyMsgModel.Instance.GetMsgDataList(jsonData["info"].Value<JArray>());

            dataSourceMgr.mTotalDataCount = FamilyMsgModel.Instance.MsgInfoList.Count;
            
            Debug.Log("消息列数量=" + dataSourceMgr.mTotalDataCount);
            dataSourceMgr.Init();
            // Pull-to-load-more is enabled only after the first page has loaded.
            msgPullToMore.enabled = true;
            GlobalVars.UserDatas.MsgState = 0;

        }
    }

    /// <summary>
    /// Unlike GetMsgInfo, this keeps existing records and appends the new page after them.
    /// </summary>
    public void UpdateMsgInfo(string id)
    {
        IsGetData = false;
        SingletonMonoBehaviour<NetManager>.Instance.GeMsgToServer(UpdateMsgInfoCallBack, id);
    }

    private void UpdateMsgInfoCallBack(string str)
    {
        DebugLogManager.DebugInfo("更新消息列表数据==" + str);
        JObject jsonData = MethodManager.Instance.ToJObject(str);
        if (jsonData != null)
        {
            // The new page's record count is stored before the records are appended.
            msgPullToMore.mLoadMoreCount = jsonData["info"].Value<JArray>().Count;
            FamilyMsgModel.Instance.GetMsgDataList(jsonData["info"].Value<JArray>());
            IsGetData = true;
        }
    }


    private void OnClickReturn()
    {
        // After closing, FamilySetView is asked to refresh through UpdatePointState.
        Singleton<PanelManager>.Instance.ClosePanel((int)PanelDefine.FamilyMsgView);
        FamilySetView familySetView = ResManager.GetInstance().GetCompentForID<FamilySetView>((int)ViewDefine.FamilySetView);
        familySetView.UpdatePointState();
    }

    #region 右上角菜单
    private void OnClickMenu()
    {
        // Each click flips the menu between open and closed.
        IsShowDelete = !IsShowDelete;


        if (IsShowDelete)
        {
            MenuUI.SetActive(true);
        }
        else
        {
            MenuUI.SetActive(false);
        }
    }
    #endregion

    #region 批量删除
    private void OnClickCancel()
    {
        // Unchecks the shown rows, then empties the delete list so records checked in rows not
        // currently shown are dropped from it as well.
        CancelSelectAll();
        FamilyMsgModel.Instance.MsgDeleteDataList.Clear();
    }

    private void OnClickDelete()
    {
        DeleteBatch();
    }

    private void OnClickComplete()
    {
        // Tweens each shown row back; HideSelect clears the shared flag, so rows bound later also
        // start in normal position. Selections stay in MsgDeleteDataList.
        for (int i = 0; i < ContentObj.transform.childCount; i++)
        {
            Transform trans = ContentObj.transform.GetChild(i);
            FamilyMsgItem msgItem = trans.GetComponent<FamilyMsgItem>();
            if (msgItem != null)
            {
                msgItem.HideSelect();
            }
        }
        TitleUI.SetActive(false);
    }


    private void OnClickAllDelete()
    {
        // SelectAll must run first so MsgDeleteDataList holds every record when DeleteAll builds
        // the id string.
        SelectAll();
        DeleteAll();
        MenuUI.SetActive(false);
    }

    private void OnClickSelectDelete()
    {

        // Only instantiated rows slide here; rows bound later pick up the edit position from the
        // shared flag that ShowSelect sets.
        for (int i = 0; i < ContentObj.transform.childCount; i++)
        {
            Transform trans = ContentObj.transform.GetChild(i);
            FamilyMsgItem msgItem = trans.GetComponent<FamilyMsgItem>();
            if (msgItem != null)
            {
                msgItem.ShowSelect();
            }

            
        }

        MenuUI.SetActive(false);
        TitleUI.SetActive(true);
    }

    private void SelectAll()
    {
        // Shown rows are checked through their own handler first.
        for (int i = 0; i < ContentObj.transform.childCount; i++)
        {
            Transform trans = ContentObj.transform.GetChild(i);
            FamilyMsgItem msgItem = trans.GetComponent<FamilyMsgItem>();
            if(msgItem != null)
            {
                msgItem.ShowSelectAll();
            }
            
        }
        //没有显示的消息也选中
        for (int i = 0; i < FamilyMsgModel.Instance.MsgInfoList.Count; i++)
        {
            ItemData itemData = DataSourceMgr.Get.GetItemDataByIndex(i);
            if (itemData != null)
            {
                itemData.mChecked = true;
            }
            if (!FamilyMsgModel.Instance.MsgDeleteDataList.Contains(FamilyMsgModel.Instance.MsgInfoList[i]))
            {
                FamilyMsgModel.Instance.MsgDeleteDataList.Add(FamilyMsgModel.Instance.MsgInfoList[i]);
            }
        }
        // Rebinding the shown rows makes their toggles display the checked state.
        mLoopListView.RefreshAllShownItem();
    }

    //取消全选
    private void CancelSelectAll()
    {
        for (int i = 0; i < ContentObj.transform.childCount; i++)
        {
            Transform trans = ContentObj.transform.GetChild(i);
            FamilyMsgItem msgItem = trans.GetComponent<FamilyMsgItem>();
            if(msgItem != null)
            {
                msgItem.CancelSelectAll();
            }

        }
        // Rebinding makes the shown toggles show the unchecked ItemData state.
        mLoopListView.RefreshAllShownItem();
    }

    #endregion
}
