using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

namespace SuperScrollView
{
    // The ranking of FamilyRankView (64): a row per reader (place, name, score); more = the next page (top list only).
    public class RankPullToMore : PullToMoreList<FamilyRankView>
    {
        protected override string ItemPrefabName { get { return "RankItem"; } }
        protected override DataSourceMgr DataSource { get { return View.dataSourceMgr; } }
        protected override bool IsGetData { get { return View.IsGetData; } }
        protected override int DataCount { get { return FamilyRankModel.Instance.MsgInfoList.Count; } }

        /// <summary>
        /// Rows need no set-up; their texts are written in SetItemData.
        /// </summary>
        protected override void InitItem(GameObject item)
        {
        }

        protected override void SetItemData(GameObject item, ItemData itemData, int index)
        {
            // index is the model index; OnGetItemByIndex never passes one at or past DataCount.
            JObject rank = FamilyRankModel.Instance.MsgInfoList[index];
            item.transform.Find("Rank").GetComponent<Text>().text = rank.Value<string>("ranking");
            item.transform.Find("Name").GetComponent<Text>().text = rank.Value<string>("nickname");
            item.transform.Find("Score").GetComponent<Text>().text = rank.Value<string>("score");
        }

        protected override void LoadMore()
        {
            // mPageNo counts the pages shown, so this asks for the next one: 3 after two pages.
            View.UpdateMsgInfo(mPageNo + 1);
        }
    }
}
