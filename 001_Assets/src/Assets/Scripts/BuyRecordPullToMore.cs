/*
 * Fills the rows of the pull-to-more list from the records FamilyBuyRecordView keeps. The view
 * fetches pages into RecordList and says when a reply has landed, and this class reads row i from
 * RecordList[i]. Pulling for more asks the view for page mPageNo + 1.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

namespace SuperScrollView
{
    // The records of FamilyBuyRecordView (62): a row per record (title, coins, time); more = the next page.
    public class BuyRecordPullToMore : PullToMoreList<FamilyBuyRecordView>
    {
        protected override string ItemPrefabName { get { return "RecordItem"; } }
        protected override DataSourceMgr DataSource { get { return View.dataSourceMgr; } }
        protected override bool IsGetData { get { return View.IsGetData; } }
        protected override int DataCount { get { return View.RecordList.Count; } }

        /// <summary>
        /// Nothing to set up once per row, since SetItemData looks up the Title, Money and Time
        /// children each time a row is filled.
        /// </summary>
        protected override void InitItem(GameObject item)
        {
        }

        protected override void SetItemData(GameObject item, ItemData itemData, int index)
        {
            // The index must be below DataCount, which is RecordList.Count. A row is only filled
            // for a record already stored.
            JObject record = View.RecordList[index];
            item.transform.Find("Title").GetComponent<Text>().text = record.Value<string>("title");
            item.transform.Find("Money").GetComponent<Text>().text = record.Value<string>("money");
            item.transform.Find("Time").GetComponent<Text>().text = record.Value<string>("time");
        }

        protected override void LoadMore()
        {
            // The view sets IsGetData false until this page's reply arrives. It then stores the
            // reply's row count in mLoadMoreCount.
            View.UpdateRecordInfo(mPageNo + 1);
        }
    }
}
