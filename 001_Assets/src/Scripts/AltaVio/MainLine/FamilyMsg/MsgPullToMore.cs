using UnityEngine;

namespace SuperScrollView
{
    // Pull-to-load-more list script of FamilyMsgView (derived from SuperScrollView's demo). Its list behaviour: see issue 15.
    public class MsgPullToMore : MonoBehaviour
    {
        public int mLoadMoreCount;
    }
}
