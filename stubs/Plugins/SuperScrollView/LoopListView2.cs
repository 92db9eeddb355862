// Stand-in of SuperScrollView's LoopListView2 (with LoopListViewItem2, ItemPrefabConfData): a list that makes its items through the caller's callback.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SuperScrollView
{
    [Serializable]
    public class ItemPrefabConfData
    {
        public GameObject mItemPrefab;
        public float mPadding;
        public int mInitCreateCount;
        public float mStartPosOffset;
    }

    /// <summary>The list's item: which index it shows and which prefab it came from.</summary>
    public class LoopListViewItem2 : MonoBehaviour
    {
        public int ItemIndex { get; set; } = -1;
        public int ItemId { get; set; } = -1;
        public string ItemPrefabName { get; set; }
        public bool IsInitHandlerCalled { get; set; }
        public LoopListView2 ParentListView { get; set; }
    }

    /// <summary>
    /// A scroll list of ItemTotalCount items. There is no viewport geometry here, so every item counts as shown:
    /// each one is asked of the onGetItemByIndex callback (which calls NewListViewItem) and kept under the content;
    /// items the list lets go of wait in a pool per prefab for the next NewListViewItem.
    /// </summary>
    public class LoopListView2 : MonoBehaviour
    {
        public List<ItemPrefabConfData> ItemPrefabDataList = new List<ItemPrefabConfData>();

        private Func<LoopListView2, int, LoopListViewItem2> mOnGetItemByIndex;
        private readonly List<LoopListViewItem2> mItemList = new List<LoopListViewItem2>();
        private readonly Dictionary<string, List<LoopListViewItem2>> mPool = new Dictionary<string, List<LoopListViewItem2>>();
        private Transform mContainerTrans;
        private bool mListViewInited;

        public int ItemTotalCount { get; private set; }

        public bool ListViewInited { get { return mListViewInited; } }

        /// <summary>
        /// Here this equals ItemTotalCount unless the callback returned null first, since every
        /// item is made; in SuperScrollView it counts only the items inside the viewport.
        /// </summary>
        public int ShownItemCount { get { return mItemList.Count; } }

        public Transform ContainerTrans {
            get {
                if (mContainerTrans == null) {
                    mContainerTrans = transform.Find("Viewport/Content");
                    if (mContainerTrans == null) mContainerTrans = transform;
                }
                return mContainerTrans;
            }
        }

        /// <summary>
        /// initParam is ignored in this stub; SuperScrollView reads the list's tuning settings from
        /// it.
        /// </summary>
        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex, object initParam = null)
        {
            mOnGetItemByIndex = onGetItemByIndex;
            foreach (ItemPrefabConfData conf in ItemPrefabDataList) {
                if (conf.mItemPrefab != null && conf.mItemPrefab.transform.parent == ContainerTrans) conf.mItemPrefab.SetActive(false);
            }
            mListViewInited = true;
            SetListItemCount(itemTotalCount);
        }

        /// <summary>An item made from the prefab of that name (from ItemPrefabDataList, else the content's template child), reused from the pool when one waits.</summary>
        public LoopListViewItem2 NewListViewItem(string itemPrefabName)
        {
            List<LoopListViewItem2> pool;
            if (mPool.TryGetValue(itemPrefabName, out pool)) {
                while (pool.Count > 0) {
                    LoopListViewItem2 reused = pool[pool.Count - 1];
                    pool.RemoveAt(pool.Count - 1);
                    if (reused == null) continue;
                    reused.gameObject.SetActive(true);
                    return reused;
                }
            }
            GameObject prefab = FindPrefab(itemPrefabName);
            if (prefab == null) {
                Debug.LogError("LoopListView2: no item prefab named " + itemPrefabName);
                return null;
            }
            GameObject go = UnityEngine.Object.Instantiate(prefab, ContainerTrans);
            go.SetActive(true);
            LoopListViewItem2 item = go.GetComponent<LoopListViewItem2>();
            if (item == null) item = go.AddComponent<LoopListViewItem2>();
            item.ItemPrefabName = itemPrefabName;
            item.ParentListView = this;
            item.IsInitHandlerCalled = false;
            return item;
        }

        private GameObject FindPrefab(string name)
        {
            foreach (ItemPrefabConfData conf in ItemPrefabDataList) {
                if (conf.mItemPrefab != null && conf.mItemPrefab.name == name) return conf.mItemPrefab;
            }
            Transform template = ContainerTrans.Find(name);
            if (template != null) {
                template.gameObject.SetActive(false);
                ItemPrefabDataList.Add(new ItemPrefabConfData { mItemPrefab = template.gameObject });
                return template.gameObject;
            }
            return null;
        }

        /// <summary>Changes the item count and refreshes the items (resetPos: there is no scroll position to reset here).</summary>
        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            ItemTotalCount = Math.Max(0, itemCount);
            RefreshAllShownItem();
        }

        /// <summary>Asks the callback again for every index, so each item shows its current data.</summary>
        public void RefreshAllShownItem()
        {
            if (!mListViewInited) return;
            foreach (LoopListViewItem2 old in mItemList) Recycle(old);
            mItemList.Clear();
            for (int i = 0; i < ItemTotalCount; i++) {
                LoopListViewItem2 item = mOnGetItemByIndex(this, i);
                if (item == null) break;
                item.ItemIndex = i;
                item.ItemId = i;
                item.ParentListView = this;
                item.gameObject.SetActive(true);
                item.transform.SetAsLastSibling();
                mItemList.Add(item);
            }
        }

        /// <summary>Called when an item's size changed; with no layout geometry there is nothing to move.</summary>
        public void OnItemSizeChanged(int itemIndex)
        {
        }

        public LoopListViewItem2 GetShownItemByItemIndex(int itemIndex)
        {
            foreach (LoopListViewItem2 item in mItemList) if (item != null && item.ItemIndex == itemIndex) return item;
            return null;
        }

        private void Recycle(LoopListViewItem2 item)
        {
            if (item == null) return;
            item.gameObject.SetActive(false);
            List<LoopListViewItem2> pool;
            if (!mPool.TryGetValue(item.ItemPrefabName, out pool)) mPool[item.ItemPrefabName] = pool = new List<LoopListViewItem2>();
            if (!pool.Contains(item)) pool.Add(item);
        }
    }
}
