/*
 * Parallel node that reruns its children while active and never finishes itself. In mode 1
 * activation starts the children at once; in mode 0 it first waits timeout idle seconds, which
 * RefreshTime restarts. Whenever the children report Success they are reset and the wait begins
 * again, so with timeout 8 the next run starts after t+8. Deactivating resets it.
 */
using UnityEngine;

namespace BookReader
{
    public class Timer: Parallel, IReadEvent
    {
		public float timeout = 8.0f;
		public int loop = -1;
		public int mode = 1;//0 空闲  1 提示
		public bool isRun;
		private float startTime;
		private bool isActive;
		private int currLoop;


        public Timer() {}

        public void SetActive(bool b)
		{
            Debug.Log("Timer ["+tag+"] SetActive=" + b);
            if(isActive != b)
			{
				isActive = b;
				if(b)
				{
					if(mode == 1)
					{
						isRun = true;
					}
					else
					{
						// Starts the idle wait that OnUpdate measures against timeout.
						startTime = b ? Time.time : 0.0f;
					}
				}
				else
				{
					Reset();
				}
			}
		}

		public bool GetActive()
		{
			return isActive;
		}

		protected override Status OnUpdate() 
		{
			if(isActive)
            {
                if (isRun)
                {
                    Status status = base.OnUpdate();
                    if (status == Status.Success)
                    {
                        Reset();
                        startTime = Time.time;
                    }
                }
                else
                {
                    // startTime -1 turns this check off until SetActive, RefreshTime or a finished
                    // run sets a fresh start time.
                    if (startTime > 0.0f && ElapsedTime > timeout)
                    {
                        isRun = true;
                        startTime = -1.0f;
                    }
                }
			}
			return Status.Running;
		}

		public override void Reset()
		{
            Debug.Log("Timer ["+tag+"] Reset");
			base.Reset();
            isRun = false;
			startTime = -1.0f;
		}

		public Node GetChildAt(int idx)
		{
			if(idx < children.Count)
			{
				return children[idx];
			}
			return null;
		}

		public void RefreshTime()
		{
			if (isActive)
			{
				Reset();
				startTime = Time.time;
			}
		}
        
        /// <summary>
        /// Replaces all children with the given node, reset first, so the timer reruns only that
        /// node.
        /// </summary>
        public void SetTargetNode(Node node)
        {
            children.Clear();
            node.Reset();
            children.Add(node);
        }

		private float ElapsedTime
		{
			get
			{
				return Time.time - startTime;
			}
		}
	}
}
