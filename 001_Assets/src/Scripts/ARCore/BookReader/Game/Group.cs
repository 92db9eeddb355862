/*
 * Ticks every child each frame and records each child's completion by tag when the child calls
 * OnComplete. Once every tag is complete, mode 0 reports the page as read while the Group keeps
 * returning Running, and any other mode makes the Group return Success.
 */
using System.Collections.Generic;
using UILib;

namespace BookReader
{
    /// <summary>
    /// 0 Group
    /// </summary>
    public class Group : Node
    {        
        public int mode;
        //store whether the child node is complete
        private Dictionary<string,bool> childMap = new Dictionary<string,bool>();
        protected override void OnStart()
        {
            foreach (var c in children)
            {
                // Entries are keyed by tag, so children that share a tag share one completion
                // entry.
                childMap[c.tag] = false;
                if(!(c is IReadInput))
                {
                    DebugLogManager.DebugErrorInfo("Group ChildNode typeError = " + c);
                }
            }
            lastStatus = Status.Running;
        }
        protected override Status OnUpdate()
        {
            foreach (var c in children)
                c.Tick();
            return mode == 0 ? Status.Running : lastStatus;
        }

        public void OnComplete(string tag)
        {
            childMap[tag] = true;
            foreach (var item in childMap)
            {
                // Any child still incomplete stops the check.
                if(!item.Value)return;
            }
            if(mode == 0)
            {
                ARPagesController.Instance.OnPageReadComplete(false);
            }
            else
            {
                lastStatus = Status.Success;
            }
        }
    }
}
