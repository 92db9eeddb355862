using UnityEngine;

namespace SuperScrollView
{
    // Pull-to-load-more list script of FamilyRankView (derived from SuperScrollView's demo). Its list behaviour: see issue 15.
    public class RankPullToMore : MonoBehaviour
    {
        public int mLoadMoreCount;
    }
}
