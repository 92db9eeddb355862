using UnityEngine;

namespace SuperScrollView
{
    // Pull-to-load-more list script of FamilyHelpView (derived from SuperScrollView's demo). Its list behaviour: see issue 15.
    public class HelpPullToMore : MonoBehaviour
    {
        public int mLoadMoreCount;
    }
}
