/*
 * Binds FamilyReadView's paged reading records to the pull-to-more list. The row count comes from
 * FamilyReadModel's MsgInfoList, each row's FamilyReadItem draws itself, and pulling for more asks
 * the view for the next page.
 */
using UnityEngine;

namespace SuperScrollView
{
    // The reading records of FamilyReadView (61): a FamilyReadItem per record; more = the next page.
    public class ReadPullToMore : PullToMoreList<FamilyReadView>
    {
        protected override string ItemPrefabName { get { return "ReadItem"; } }
        protected override DataSourceMgr DataSource { get { return View.dataSourceMgr; } }
        protected override bool IsGetData { get { return View.IsGetData; } }
        protected override int DataCount { get { return Singleton<FamilyReadModel>.Instance.MsgInfoList.Count; } }

        protected override void InitItem(GameObject item)
        {
            // Runs once for each row created, before SetItemData first fills it.
            Item<FamilyReadItem>(item).Init();
        }

        protected override void SetItemData(GameObject item, ItemData itemData, int index)
        {
            item.GetComponent<FamilyReadItem>().SetItemData(itemData, index);
        }

        protected override void LoadMore()
        {
            // FamilyReadView.UpdateMsgInfo receives the page that follows the last one loaded.
            View.UpdateMsgInfo(mPageNo + 1);
        }
    }
}
