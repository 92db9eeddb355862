using System;
using UnityEngine;

/// <summary>
/// Panel 22 ("UI_ReadComplete"): a book read to its end, with the stars earned.
/// </summary>
public class ReadCompleteView : MonoBehaviour {
    /// <summary>
    /// Shows starNum stars; its button runs callBack.
    /// </summary>
    public void SetCallBack(Action callBack, int starNum) {
        throw new NotImplementedException("see issue 8");
    }
}
