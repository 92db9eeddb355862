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

        /// <summary>Removes the checked items; true when any was removed.</summary>
        public bool DeleteAllCheckedItem()
        {
            int removed = mItemDataList.RemoveAll(it => it.mChecked);
            mTotalDataCount = mItemDataList.Count;
            return removed > 0;
        }
    }
}
