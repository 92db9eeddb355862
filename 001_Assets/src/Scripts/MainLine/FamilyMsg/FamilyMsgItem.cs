/*
 * Renders one row of the family message list from FamilyMsgModel.MsgInfoList. It sizes its
 * background and row height to the text, hides the date header when the previous record falls on
 * the same day, and slides its content aside to reveal a selection toggle in edit mode. Init must
 * run once before SetItemData, because it caches child components and computes the normal and edit
 * X positions. SetItemData reads the JSON record at the row's index. BGSizeDeal then adds the next
 * index to the shared HideTimeIndex list when that record shares this day, and TimeState reads
 * that list for this row. Toggle changes are mirrored into the list's ItemData and into the shared
 * MsgDeleteDataList used for deletion.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using SuperScrollView;
public class FamilyMsgItem : MonoBehaviour
{
    /// <summary>
    /// Index into FamilyMsgModel.MsgInfoList and the DataSourceMgr items; -1 until SetItemData
    /// assigns it.
    /// </summary>
    public int mItemDataIndex = -1;
    public GameObject mContentRootObj;
    private Text Time;
    private Text Title;
    private Text ContentDesc;
    private Button Delete;
    private Image DeleteBG;
    private Image BG;
    private RectTransform rect;
    private Text DetailedTime;
    public Toggle mToggle;
    /// <summary>
    /// Padding added to the title plus description height to get the background height.
    /// </summary>
    private float BGSizeOffset = 30;
    /// <summary>
    /// Extra row height reserved for the date header.
    /// </summary>
    private float ItemSizeOffset = 50;
    private RectTransform ContentRect;

    private Vector2 touchFirst;
    private Vector2 touchSecond;
    private Vector2 touchEnd;
    private float InitDeleteBGX;
    private float ShowDeleteBGX;

    private float InitTitleX;
    private float ShowTitleX;

    private float InitContentX;
    private float ShowContentX;

    private float InitTimeX;
    private float ShowTimeX;

    private bool IsShowDelete;
    private float MoveDis;
    /// <summary>
    /// Duration in seconds of the DOTween slide between the normal and edit positions.
    /// </summary>
    private float MoveTime = 0.5f;

    private float InitContentRectX;
    private float ShowContentRectX;

    /// <summary>
    /// The record object taken from MsgInfoList; this same object is what gets added to or removed
    /// from MsgDeleteDataList.
    /// </summary>
    private JObject MsgData;
    private string Id;
    private int Type;
    private int State;
    /// <summary>
    /// Raw time field of the record, turned into a DateTime through UserDataManage.GetDateTime.
    /// </summary>
    private int CurTime;

    /// <summary>
    /// Finds children by fixed paths under Content, subscribes the toggle handler, and records each
    /// element's starting X before any tween moves it.
    /// </summary>
    public void Init()
    {
        ContentRect = transform.Find("Content").GetComponent<RectTransform>();
        rect = transform.GetComponent<RectTransform>();
        BG = transform.Find("Content/BG").GetComponent<Image>();
        Time = transform.Find("Content/Time").GetComponent<Text>();
        Title = transform.Find("Content/Title").GetComponent<Text>();
        ContentDesc = transform.Find("Content/ContentDesc").GetComponent<Text>();
        Delete = transform.Find("Content/Delete").GetComponent<Button>();
        DeleteBG = Delete.GetComponent<Image>();
        DetailedTime = transform.Find("Content/DetailedTime").GetComponent<Text>();
        mToggle = transform.Find("Content/Toggle").GetComponent<Toggle>();
        mToggle.onValueChanged.AddListener(OnToggleValueChanged);

        InitDeleteBGX = DeleteBG.rectTransform.localPosition.x;
        InitTitleX = Title.rectTransform.localPosition.x;
        InitContentX = ContentDesc.rectTransform.localPosition.x;
        InitTimeX = DetailedTime.rectTransform.localPosition.x;
        InitContentRectX = ContentRect.localPosition.x;

        // The shown positions for the delete button, title, description and time are each the
        // start X shifted left by the delete button's width.
        ShowDeleteBGX = InitDeleteBGX - DeleteBG.rectTransform.sizeDelta.x;
        ShowTitleX = InitTitleX - DeleteBG.rectTransform.sizeDelta.x;
        ShowContentX = InitContentX - DeleteBG.rectTransform.sizeDelta.x;
        ShowTimeX = InitTimeX - DeleteBG.rectTransform.sizeDelta.x;
        // Example: with a start X of 0 and a toggle 40 wide, the edit X is 0 + 80 - 20 = 60.
        ShowContentRectX = InitContentRectX + mToggle.GetComponent<RectTransform>().sizeDelta.x * 2 - 20;
        MoveDis = DeleteBG.rectTransform.sizeDelta.x;
    }

    /// <summary>
    /// Binds the row to record itemIndex. The content is placed at the edit or normal X
    /// immediately, without a tween, so recycled rows match the current mode.
    /// </summary>
    public void SetItemData(ItemData itemData, int itemIndex)
    {
        mItemDataIndex = itemIndex;
        MsgData = FamilyMsgModel.Instance.MsgInfoList[mItemDataIndex];
        ContentDesc.text = MsgData["notify_content"].Value<string>();
        Title.text = MsgData["notify_title"].Value<string>();
        Id = MsgData["notify_id"].Value<string>();
        Type = MsgData["notify_type"].Value<int>();
        State = MsgData["notify_status"].Value<int>();
        CurTime = MsgData["time"].Value<int>();

        DateTime dt = UserDataManage.Instance.GetDateTime(CurTime);
        // Splits the formatted value on its space, so index 0 is the yyyy-MM-dd day shown in Time
        // and index 1 is the HH:mm part shown in DetailedTime.
        string[] time = dt.ToString("yyyy-MM-dd HH:mm").Split(' ');
        Time.text = time[0];
        DetailedTime.text = time[1];

        BGSizeDeal();
        // TimeState only hides the header if an earlier-bound row with the previous index already
        // added this index in its own BGSizeDeal.
        TimeState();

        FamilyMsgModel.Instance.LastMsgItem = this;

        // Setting isOn to a different value raises onValueChanged, so OnToggleValueChanged runs
        // and resyncs MsgDeleteDataList with the stored check state.
        mToggle.isOn = itemData.mChecked;
        if(FamilyMsgModel.Instance.IsShowDelete)
        {
            ContentRect.localPosition = new Vector3(ShowContentRectX, ContentRect.localPosition.y, ContentRect.localPosition.z);
        }
        else
        {
            ContentRect.localPosition = new Vector3(InitContentRectX, ContentRect.localPosition.y, ContentRect.localPosition.z);
        }

    }

    /// <summary>
    /// 点击选择框
    /// </summary>
    /// <param name="check"></param>
    public void OnToggleValueChanged(bool check)
    {
        // If DataSourceMgr has no item at this index, neither the check state nor the delete list
        // is changed.
        ItemData curItemData = DataSourceMgr.Get.GetItemDataByIndex(mItemDataIndex);
        if (curItemData == null)
        {
            return;
        }
        curItemData.mChecked = check;   

        if (check)
        {
            // The Contains checks keep each record in the delete list at most once, so repeated
            // calls with the same value leave the list unchanged.
            if (!FamilyMsgModel.Instance.MsgDeleteDataList.Contains(FamilyMsgModel.Instance.MsgInfoList[mItemDataIndex]))
            {
                FamilyMsgModel.Instance.MsgDeleteDataList.Add(FamilyMsgModel.Instance.MsgInfoList[mItemDataIndex]);
            }
        }
        else
        {
            if (FamilyMsgModel.Instance.MsgDeleteDataList.Contains(FamilyMsgModel.Instance.MsgInfoList[mItemDataIndex]))
            {
                FamilyMsgModel.Instance.MsgDeleteDataList.Remove(FamilyMsgModel.Instance.MsgInfoList[mItemDataIndex]);
            }
        }

    }

    /// <summary>
    /// Heights are set for the background and the delete button from the current text. The row
    /// height is then chosen by comparing this record's day with the next record's day. For the
    /// last record no comparison is made, and the row keeps whatever height it already had.
    /// </summary>
    private void BGSizeDeal()
    {
        BG.rectTransform.sizeDelta = new Vector2(BG.rectTransform.sizeDelta.x, GetRealBGHeight());

        DeleteBG.rectTransform.sizeDelta = new Vector2(DeleteBG.rectTransform.sizeDelta.x, GetRealBGHeight());

        //判断下个item时间是否相同
        int dataIndex = mItemDataIndex + 1;
        if (dataIndex < FamilyMsgModel.Instance.MsgInfoList.Count)
        {
            int nextTime = FamilyMsgModel.Instance.MsgInfoList[dataIndex]["time"].Value<int>();
            // The comparison uses only the yyyy-MM-dd string, so messages at 09:00 and 21:00 on
            // the same day count as equal.
            if (GetTime(CurTime).Equals(GetTime(nextTime)))
            {
                if (!FamilyMsgModel.Instance.HideTimeIndex.Contains(dataIndex))
                {
                    FamilyMsgModel.Instance.HideTimeIndex.Add(dataIndex);
                }
                // Example: title 40 + description 60 + padding 30 gives 130 here; the else branch
                // would give 130 + 50 = 180.
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, GetRealItemHeight(false));
            }
            else
            {
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, GetRealItemHeight());
            }
        }
    }

    //实际BG高度
    private float GetRealBGHeight()
    {
        return Title.preferredHeight + ContentDesc.preferredHeight + BGSizeOffset;
    }

    //判断是否有时间样式的位置高度
    private float GetRealItemHeight(bool isTime = true)
    {
        if (isTime)
        {
            return GetRealBGHeight() + ItemSizeOffset;
        }
        else
        {
            return GetRealBGHeight();
        }
    }

    /// <summary>
    /// Forces the full height including the header allowance, without looking at neighbouring
    /// records.
    /// </summary>
    public void SetLoadingHeight()
    {
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, GetRealItemHeight());
    }

    /// <summary>
    /// 点击编辑
    /// </summary>
    public void ShowSelect()
    {
        // Setting the shared flag makes rows bound later snap straight to the edit position in
        // SetItemData.
        FamilyMsgModel.Instance.IsShowDelete = true;
        ContentRect.DOLocalMoveX(ShowContentRectX, MoveTime);
    }

    public void HideSelect()
    {
        // Clearing the shared flag makes rows bound later snap back to the normal position.
        FamilyMsgModel.Instance.IsShowDelete = false;
        ContentRect.DOLocalMoveX(InitContentRectX, MoveTime);
        
    }

    public void CancelSelectAll()
    {
        // Changes only the data and the delete list; mToggle.isOn is updated when the view
        // refreshes shown items and SetItemData reapplies mChecked.
        OnToggleValueChanged(false);
    }

    public void ShowSelectAll()
    {
        OnToggleValueChanged(true);
    }

    /// <summary>
    /// Returns only the day part, which is used to group records by day.
    /// </summary>
    private string GetTime(int time)
    {
        DateTime dt = UserDataManage.Instance.GetDateTime(time);
        string[] dateTime = dt.ToString("yyyy-MM-dd HH:mm").Split(' ');
        return dateTime[0];
    }




    private void TimeState()
    {
        // The header is hidden when this row's index appears in HideTimeIndex, meaning the
        // previous record shares this day.
        bool hideTimeFlag = false;
        for (int i = 0; i < FamilyMsgModel.Instance.HideTimeIndex.Count; i++)
        {
            if (mItemDataIndex == FamilyMsgModel.Instance.HideTimeIndex[i])
            {
                hideTimeFlag = true;
                break;
            }
        }

        if (hideTimeFlag)
        {
            Time.gameObject.SetActive(false);
        }
        else
        {
            Time.gameObject.SetActive(true);
        }
    }


}
