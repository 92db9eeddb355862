using System;
using UnityEngine;

/// <summary>
/// A grid of items made from its template child, each told its index (UILoopGridItem.UpdateItem).
/// </summary>
public class UILoopGrid : MonoBehaviour {
    /// <summary>
    /// Shows count items; the other values set the layout (callers pass e.g. 3, 5, 5, 4 or 1, 0, 50, 4).
    /// </summary>
    public void Initialize(int count, int layout1 = 1, int layout2 = 0, int layout3 = 0, int layout4 = 0) {
        throw new NotImplementedException("see issue 7");
    }
}
