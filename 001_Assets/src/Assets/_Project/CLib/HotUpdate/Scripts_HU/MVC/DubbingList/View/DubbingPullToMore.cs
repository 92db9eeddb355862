/*
 * Feeds DubbingListView's list with DubbingItem prefab rows driven by DubbingItemInfo. Rows are
 * counted from DubbingListModel.DubbingInfoList, and each further page is fetched through the
 * view's LoadPage.
 */
using UnityEngine;

namespace SuperScrollView
{
    // The list of DubbingListView (75): a DubbingItemInfo per dubbing; more = the next page.
    public class DubbingPullToMore : PullToMoreList<DubbingListView>
    {
        protected override string ItemPrefabName { get { return "DubbingItem"; } }
        protected override DataSourceMgr DataSource { get { return View.dataSourceMgr; } }
        protected override bool IsGetData { get { return View.IsGetData; } }
        protected override int DataCount { get { return Singleton<DubbingListModel>.Instance.DubbingInfoList.Count; } }

        protected override void InitItem(GameObject item)
        {
            Item<DubbingItemInfo>(item).Init();
        }

        protected override void SetItemData(GameObject item, ItemData itemData, int index)
        {
            item.GetComponent<DubbingItemInfo>().SetItemData(itemData, index);
        }

        protected override void LoadMore()
        {
            // LoadPage clears the view's IsGetData until MoreCallBack appends the page's rows to
            // the model and sets mLoadMoreCount to how many came, or 0 when none did.
            View.LoadPage(mPageNo + 1);
        }
    }
}
