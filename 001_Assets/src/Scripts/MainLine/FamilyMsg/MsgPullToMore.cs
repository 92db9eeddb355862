/*
 * Binds the family message list to FamilyMsgModel's messages and FamilyMsgView's data source,
 * while PullToMoreList handles scrolling, rows and load-more timing.
 */
using UnityEngine;

namespace SuperScrollView
{
    // The message list of FamilyMsgView (36): a FamilyMsgItem per message; more = the messages after the last one.
    public class MsgPullToMore : PullToMoreList<FamilyMsgView>
    {
        protected override string ItemPrefabName { get { return "MsgItem"; } }
        protected override DataSourceMgr DataSource { get { return View.dataSourceMgr; } }
        protected override bool IsGetData { get { return View.IsGetData; } }
        /// <summary>
        /// Counts the model's messages, so OnGetItemByIndex gives no row for an index past them
        /// even when the data source holds more.
        /// </summary>
        protected override int DataCount { get { return FamilyMsgModel.Instance.MsgInfoList.Count; } }

        protected override void InitItem(GameObject item)
        {
            // Item adds a FamilyMsgItem when the row lacks one, so the later GetComponent in
            // SetItemData finds it.
            Item<FamilyMsgItem>(item).Init();
        }

        protected override void SetItemData(GameObject item, ItemData itemData, int index)
        {
            item.GetComponent<FamilyMsgItem>().SetItemData(itemData, index);
        }

        protected override void LoadMore()
        {
            int count = FamilyMsgModel.Instance.MsgInfoList.Count;
            // Asks for the messages after the last held one's notify_id; with no messages yet it
            // passes "0".
            View.UpdateMsgInfo(count > 0 ? FamilyMsgModel.Instance.MsgInfoList[count - 1]["notify_id"].ToString() : "0");
        }
    }
}
