using System;
using UnityEngine;

/// <summary>
/// An item of a UILoopGrid.
/// </summary>
public abstract class UILoopGridItem : MonoBehaviour {
    /// <summary>
    /// Shows the data of index _index on _item.
    /// </summary>
    public virtual void UpdateItem(int _index, GameObject _item) {
        throw new NotImplementedException("see issue 7");
    }
}
