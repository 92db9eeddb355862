using System;
using UnityEngine;

/// <summary>
/// Panel 51 ("UI_TodayCompleteState"): today's reading-plan state.
/// </summary>
public class TodayCompleteView : MonoBehaviour {
    /// <summary>
    /// Shows the state: opened from the home screen or not, today's task done, the plan done; closing runs callBack.
    /// </summary>
    public void SetInfo(bool isHomeEnter, bool isTodayComplete, bool isPlanComplete, Action callBack = null) {
        throw new NotImplementedException("see issue 6");
    }
}
