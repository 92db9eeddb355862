using UnityEngine;
using UnityEngine.EventSystems;

namespace SuperScrollView
{
    /// <summary>
    /// What the project's pull-to-load-more lists (derived from SuperScrollView's PullToLoadMore demo) share:
    /// once its view has the first page and enables it, a row per item of the view's data source under
    /// Viewport/Content (made from the content's template row); pulled up past its end, it asks the view for the
    /// next page; when the view has it (IsGetData again, mLoadMoreCount rows more) the rows grow.
    /// </summary>
    public abstract class PullToMoreList<TView> : MonoBehaviour, IDragHandler, IEndDragHandler where TView : Component
    {
        // how far the list is pulled up past its end to load more (the demo's loading-tip height)
        private const float LoadMorePull = 100f;

        // the view sets it with the next page's row count
        public int mLoadMoreCount;

        protected LoopListView2 mLoopListView;
        // pages shown so far (for the lists that ask by page number)
        protected int mPageNo = 1;
        /// <summary>
        /// Set while the view waits, so the first frame with IsGetData true does exactly one
        /// refresh.
        /// </summary>
        private bool mWaitData;
        /// <summary>
        /// Set by a pull, so an answer that brings no rows keeps mPageNo instead of resetting it to
        /// 1.
        /// </summary>
        private bool mLoadingMore;
        private TView view;

        // the view the list belongs to (a parent of the list)
        protected TView View {
            get {
                if (view == null) {
                    view = GetComponentInParent<TView>();
                }
                return view;
            }
        }

        // the template row's name under Viewport/Content
        protected abstract string ItemPrefabName { get; }
        protected abstract DataSourceMgr DataSource { get; }
        // the view has its answer (false while it waits for the server)
        protected abstract bool IsGetData { get; }
        // the items the view's model holds
        protected abstract int DataCount { get; }
        protected abstract void InitItem(GameObject item);
        protected abstract void SetItemData(GameObject item, ItemData itemData, int index);
        // asks the view for the page after the shown ones
        protected abstract void LoadMore();

        /// <summary>
        /// The list is built only on the first enable. The data source must already hold its count
        /// when the view first enables this component.
        /// </summary>
        void OnEnable()
        {
            if (mLoopListView == null) {
                mLoopListView = GetComponent<LoopListView2>();
                mLoopListView.InitListView(DataSource.TotalItemCount, OnGetItemByIndex);
            }
        }

        // the view asked the server (IsGetData false) and got its answer: the first page again, or mLoadMoreCount more
        void Update()
        {
            // Each request shows as IsGetData false for at least one frame; the frame it turns
            // true handles the answer.
            if (!IsGetData) {
                mWaitData = true;
                return;
            }
            if (!mWaitData) {
                return;
            }
            mWaitData = false;
            // Example: mPageNo 1 and an answer of 20 rows gives mPageNo 2 and 20 more items. The
            // count is zeroed so the same answer is not added twice.
            if (mLoadMoreCount > 0) {
                mPageNo++;
                DataSource.RequestLoadMoreDataList(mLoadMoreCount, null);
                mLoadMoreCount = 0;
            } else if (!mLoadingMore) {
                mPageNo = 1;
            }
            mLoadingMore = false;
            // The size comes from the data source, not DataCount.
            mLoopListView.SetListItemCount(DataSource.TotalItemCount, false);
            mLoopListView.RefreshAllShownItem();
        }

        LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            ItemData itemData = DataSource.GetItemDataByIndex(index);
            // A row is built only where both a data item and a model entry exist; null stops the
            // list there.
            if (itemData == null || index >= DataCount) {
                return null;
            }
            LoopListViewItem2 item = listView.NewListViewItem(ItemPrefabName);
            if (item == null) {
                return null;
            }
            // InitItem runs once per pooled row; reused rows only get SetItemData.
            if (!item.IsInitHandlerCalled) {
                item.IsInitHandlerCalled = true;
                InitItem(item.gameObject);
            }
            SetItemData(item.gameObject, itemData, index);
            return item;
        }

        /// <summary>
        /// Left empty on purpose: the EventSystem sends OnEndDrag only to an object that handles
        /// drag.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        // pulled up far enough past the end (the list shows its last row): the next page, unless one is on its way
        public void OnEndDrag(PointerEventData eventData)
        {
            // Measured in screen pixels from press to release. Ignored while a request is on its
            // way, or when the row at DataCount - 1 is not shown.
            if (eventData.position.y - eventData.pressPosition.y < LoadMorePull || !IsGetData
                || mLoopListView.GetShownItemByItemIndex(DataCount - 1) == null) {
                return;
            }
            mLoadingMore = true;
            LoadMore();
        }

        // the row's item script (the template rows carry none: the view's own loops skip them)
        protected static T Item<T>(GameObject row) where T : Component
        {
            // Returns the row's script, adding one if absent, so each row carries one.
            T script = row.GetComponent<T>();
            return script != null ? script : row.AddComponent<T>();
        }
    }
}
