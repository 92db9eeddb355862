// Stand-in of SuperScrollView's demo data source (DataSourceMgr, ItemData): a list of mTotalDataCount items, each with its checked state.
using System.Collections.Generic;
using UnityEngine;

namespace SuperScrollView
{
    public class ItemData
    {
        public int mId;
        public string mName;
        public bool mChecked;
    }

    public class DataSourceMgr : MonoBehaviour
    {
        private static DataSourceMgr instance;

        public int mTotalDataCount;
        private readonly List<ItemData> mItemDataList = new List<ItemData>();

        /// <summary>The data source last initialised (else any one in the scene).</summary>
        public static DataSourceMgr Get {
            get {
                if (instance == null) instance = Object.FindObjectOfType<DataSourceMgr>();
                return instance;
            }
        }

        public int TotalItemCount { get { return mItemDataList.Count; } }

        void Awake()
        {
            Init();
        }

        /// <summary>Rebuilds the item list: mTotalDataCount items, none checked.</summary>
        public void Init()
        {
            instance = this;
            mItemDataList.Clear();
            for (int i = 0; i < mTotalDataCount; i++) mItemDataList.Add(new ItemData { mId = i, mName = "Item" + i });
        }

        public void SetDataTotalCount(int count)
        {
            mTotalDataCount = count;
            Init();
        }

        public ItemData GetItemDataByIndex(int index)
        {
            if (index < 0 || index >= mItemDataList.Count) return null;
            return mItemDataList[index];
        }

        /// <summary>
        /// Appends loadCount unchecked items after the others (their checked states stay), then runs onLoadMoreFinished.
        /// The demo waits a second first to look like a server; the app's lists call it once their server answered.
        /// </summary>
        public void RequestLoadMoreDataList(int loadCount, System.Action onLoadMoreFinished)
        {
            int count = mItemDataList.Count;
            for (int i = count; i < count + loadCount; i++) mItemDataList.Add(new ItemData { mId = i, mName = "Item" + i });
            mTotalDataCount = mItemDataList.Count;
            if (onLoadMoreFinished != null) onLoadMoreFinished();
        }

        /// <summary>Removes the checked items; true when any was removed.</summary>
        public bool DeleteAllCheckedItem()
        {
            int removed = mItemDataList.RemoveAll(it => it.mChecked);
            mTotalDataCount = mItemDataList.Count;
            return removed > 0;
        }
    }
}
