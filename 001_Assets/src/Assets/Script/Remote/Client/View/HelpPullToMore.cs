/*
 * Items come from the HelpItem prefab and are filled by FamilyHelpItem. The item count is
 * FamilyHelpModel's HelpInfoList, and LoadMore passes View.UpdateHelpInfo the article_id of that
 * list's last entry.
 */
using UnityEngine;

namespace SuperScrollView
{
    // The article list of FamilyHelpView (44): a FamilyHelpItem per article; more = the articles after the last one.
    public class HelpPullToMore : PullToMoreList<FamilyHelpView>
    {
        protected override string ItemPrefabName { get { return "HelpItem"; } }
        protected override DataSourceMgr DataSource { get { return View.dataSourceMgr; } }
        protected override bool IsGetData { get { return View.IsGetData; } }
        protected override int DataCount { get { return FamilyHelpModel.Instance.HelpInfoList.Count; } }

        protected override void InitItem(GameObject item)
        {
            Item<FamilyHelpItem>(item).Init();
        }

        protected override void SetItemData(GameObject item, ItemData itemData, int index)
        {
            item.GetComponent<FamilyHelpItem>().SetItemData(itemData, index);
        }

        protected override void LoadMore()
        {
            int count = FamilyHelpModel.Instance.HelpInfoList.Count;
            // An empty list passes "0" in place of an article id.
            View.UpdateHelpInfo(count > 0 ? FamilyHelpModel.Instance.HelpInfoList[count - 1]["article_id"].ToString() : "0");
        }
    }
}
