using System;
using UnityEngine;

/// <summary>
/// Panel 41 ("UI_ReadNoComplete"): a book left before half of it was read.
/// </summary>
public class ReadNoCompleteView : MonoBehaviour {
    /// <summary>
    /// Its button runs callBack.
    /// </summary>
    public void SetCallBack(Action callBack) {
        throw new NotImplementedException("see issue 8");
    }
}
