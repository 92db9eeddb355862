using UnityEngine;

/// <summary>
/// An item of a UILoopGrid: the grid tells it the index of the data it shows.
/// </summary>
public abstract class UILoopGridItem : MonoBehaviour {
    /// <summary>
    /// Shows the data of index _index on _item (its own object). Items that are filled by their list view
    /// in another way (BookListInfoItem.SetInfo) keep this one, which shows nothing.
    /// </summary>
    public virtual void UpdateItem(int _index, GameObject _item) {
    }
}
