/*
 * Feeds the achievements list of EnglishAchievementView. Rows come from the AchievementItem prefab
 * and are driven by EnglishAchievementItem, the row count comes from EnglishAchievementModel's
 * MsgInfoList, and each further page is requested through the view.
 */
using UnityEngine;

namespace SuperScrollView
{
    // The achievements of EnglishAchievementView (87): an EnglishAchievementItem per book; more = the next page.
    public class AchievementPullToMore : PullToMoreList<EnglishAchievementView>
    {
        protected override string ItemPrefabName { get { return "AchievementItem"; } }
        protected override DataSourceMgr DataSource { get { return View.dataSourceMgr; } }
        protected override bool IsGetData { get { return View.IsGetData; } }
        protected override int DataCount { get { return Singleton<EnglishAchievementModel>.Instance.MsgInfoList.Count; } }

        protected override void InitItem(GameObject item)
        {
            Item<EnglishAchievementItem>(item).Init();
        }

        protected override void SetItemData(GameObject item, ItemData itemData, int index)
        {
            item.GetComponent<EnglishAchievementItem>().SetItemData(itemData, index);
        }

        protected override void LoadMore()
        {
            // The view takes the page number as text, so with mPageNo at 1 it asks for "2".
            View.UpdateMsgInfo((mPageNo + 1).ToString());
        }
    }
}
