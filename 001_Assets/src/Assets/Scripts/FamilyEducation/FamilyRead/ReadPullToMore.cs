using UnityEngine;

namespace SuperScrollView
{
    // Pull-to-load-more list script of FamilyReadView (derived from SuperScrollView's demo). Its list behaviour: see issue 15.
    public class ReadPullToMore : MonoBehaviour
    {
        public int mLoadMoreCount;
    }
}
