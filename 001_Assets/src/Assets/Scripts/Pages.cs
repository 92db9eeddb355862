/*
 * Runs a set of Page nodes inside a node tree in one of two modes. With isFree set, which is the
 * default, only the page chosen through SetCurrPageIndex is ticked. Each page's first success is
 * recorded in readPageSet and reported through pageReadComplete, and the whole node succeeds once
 * every child page has been read. Otherwise the children are walked in order with an enumerator,
 * each new page is announced through nextPageAction, and a page is ticked only after
 * SetActive(true). Page wraps its first child node and reports that child's status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace BookReader
{
    public class Pages : Node
    {
        /// <summary>
        /// Enumerator over children that only sequence mode uses; it is created in OnStart, so
        /// OnUpdate in that mode depends on OnStart having run first.
        /// </summary>
        protected List<Node>.Enumerator currentChild;
        private int mPageIndex;
        public System.Action<int> pageReadComplete;
        public System.Action<int> nextPageAction;
        private HashSet<int> readPageSet = new HashSet<int>();
        private bool isRun;
        private Page mCurrPageNode;
        /// <summary>
        /// Status of the selected page as FreeUpdate last recorded it; SetCurrPageIndex sets it to
        /// Running so completion is reported once per selection.
        /// </summary>
        private Status mCurrPageStatus;
        public bool isFree = true;
        protected override void OnStart()
        {
            lastStatus = Status.Running;
            currentChild = children.GetEnumerator();
            Next();
        }
        public Page GetPageByIndex(int pageIndex)
        {
            foreach (var item in children)
            {
                Page p = item as Page;
                if (p.index == pageIndex)
                {
                    return p;
                }
            }
            return null;
        }
        public int currPageIndex
        {
            get
            {
                return this.mPageIndex;
            }
        }
        public Page currPageNode
        {
            get
            {
                return this.mCurrPageNode;
            }
        }
        public bool PageContains(int idx)
        {
            return readPageSet.Contains(idx);
        }
        /// <summary>
        /// Every child is cast to Page. When no child has the index, the current page, index and
        /// status stay unchanged; otherwise Destroy is called on the previous page before the new
        /// one is reset.
        /// </summary>
        public void SetCurrPageIndex(int pageIndex)
        {
            foreach (var item in children)
            {
                Page p = item as Page;
                if (p.index == pageIndex)
                {
                    if (mCurrPageNode != null)
                    {
                        mCurrPageNode.Destroy();
                    }
                    this.mCurrPageNode = p;
                    this.mCurrPageNode.Reset();
                    this.mCurrPageStatus = Status.Running;
                    this.mPageIndex = pageIndex;
                    DebugLogManager.DebugInfo("Page Start Index : "+ mCurrPageNode.index);
                    break;
                }
            }
        }
        /// <summary>
        /// Forces the current page to Success and records it as read, without calling
        /// pageReadComplete or updating the overall status.
        /// </summary>
        public void CurrPageComplete()
        {
            if (mCurrPageNode != null && mCurrPageNode.getStatus() != Status.Success)
            {
                mCurrPageNode.Stop(Status.Success);
                readPageSet.Add(mCurrPageNode.index);
            }
        }
        private void FreeUpdate()
        {
            if (mCurrPageNode != null)
            {
                Status status = mCurrPageNode.Tick();
                if (mCurrPageStatus != Status.Success && status == Status.Success)
                {
                    DebugLogManager.DebugInfo("Page " + mCurrPageNode.key + " Read complete!");
                    readPageSet.Add(mCurrPageNode.index);
                    if (pageReadComplete != null)
                    {
                        pageReadComplete(this.mCurrPageNode.index);
                    }
                    // readPageSet is a set, so rereading a page adds nothing: with 3 children,
                    // reading indexes 0, 1, 1, 2 reaches Count 3 only at index 2.
                    if (readPageSet.Count == children.Count)
                    {
                        lastStatus = Status.Success;
                    }
                    mCurrPageStatus = Status.Success;
                }
            }
            
        }
        public void ReStart()
        {
            // mCurrPageStatus is left as is, so if the page had already succeeded, its next
            // success is not reported again.
            mCurrPageNode.Reset();
        }
        private bool Next()
        {
            bool next = currentChild.MoveNext();
            if (next)
            {
                mPageIndex = (currentChild.Current as Page).index;
                if (nextPageAction != null)
                {
                    nextPageAction(mPageIndex);
                }
                // Each advance clears isRun, so OnUpdate returns Running without ticking until
                // SetActive(true) is called for the new page.
                isRun = false;
            }
            else if (nextPageAction != null)
            {
                // -1 tells listeners that no further page exists.
                nextPageAction(-1);
            }
            return next;
        }
        public void SetActive(bool b)
        {
            isRun = b;
        }
        protected override Status OnUpdate()
        {
            if (isFree)
            {
                FreeUpdate();
                return lastStatus;
            }
            while(isRun)
            {
                Status status = currentChild.Current.Tick();
                switch (status)
                {
                    case Status.Running:
                    case Status.Failure:
                        return status;
                    case Status.Success:
                        Node current = currentChild.Current;
                        // The finished page is reset only after advancing; when no page follows,
                        // the node returns Success and the last page keeps its state.
                        if (!Next())
                        {
                            return Status.Success;
                        }
                        DebugLogManager.DebugInfo("Sequence MoveNext " + current.ToString());
                        current.Reset();
                        break;
                }
            }
            return Status.Running;
        }
    }

    public class Page : Node
    {
        public int index;
        public string key;
        public string enter;
        public string exit;
        private Node childNode;
        public Page()
        {
        }
        public override void OnInit()
        {
            base.OnInit();
            if (children.Count > 0)
            {
                childNode = children[0];
            }
        }
        protected override Status OnUpdate()
        {
            // A page with no child reports Running forever, so it can only finish through Stop, as
            // CurrPageComplete does.
            return childNode==null?Status.Running:childNode.Tick();
        }
        public override void Reset()
        {
            base.Reset();
            if (childNode != null)
            {
                childNode.Reset();
            }
        }
    }
}
