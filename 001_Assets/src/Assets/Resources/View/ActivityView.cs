using System;
using UnityEngine;

/// <summary>
/// Panel 67 ("UI_Activity"): the home screen's activity pop-up.
/// </summary>
public class ActivityView : MonoBehaviour {
    /// <summary>
    /// Shows the activity picture (imgURL) with its button text; the button leads to skipURL; closing runs callBack.
    /// </summary>
    public void SetInfo(string imgURL, string skipURL, string btnText, Action callBack) {
        throw new NotImplementedException("see issue 6");
    }
}
