/*
 * Parallel node that runs its children only while switched on; it exposes their result through
 * status but always reports Running to its own parent. SetActive(false) resets it and switches it
 * off, and a Success from the children does the same, so it must be activated again to run once
 * more.
 */
using UnityEngine;

namespace BookReader
{
    public class Event : Parallel, IReadEvent
    {
        public Event()
        {

        }

        public Status status { get; protected set; }

        public void SetActive(bool b)
        {
            if (!b)
            {
                Reset();
            }

            isActive = b;
        }

        public bool GetActive()
        {
            return isActive;
        }

        bool isActive = false;

        protected override Status OnUpdate()
        {
            // status reads Running while the node is inactive, and a Success stays visible until
            // the next update.
            status = Status.Running;
            if (isActive)
            {
                status = base.OnUpdate();
                if (status == Status.Success)
                {
                    Reset();
                }
            }

            return Status.Running;
        }

        public override void Reset()
        {
            base.Reset();
            isActive = false;
        }

        public Node GetChild(string childTag)
        {
            foreach (Node n in children)
            {
                if (n.tag == childTag)
                {
                    return n;
                }
            }
            return null;
        }



    }

}
