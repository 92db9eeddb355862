using UnityEngine;

namespace SuperScrollView
{
    // Pull-to-load-more list script of EnglishAchievementView (derived from SuperScrollView's demo). Its list behaviour: see issue 15.
    public class AchievementPullToMore : MonoBehaviour
    {
        public int mLoadMoreCount;
    }
}
