using UnityEngine;
using BookReader;

/// <summary>
/// Lets a LinkCard's picture be dragged and dropped onto another card.
/// </summary>
public class DragAndDropBehaviour : MonoBehaviour {
    /// <summary>Dragging is ignored while false.</summary>
    public bool dragEnabled = true;
    /// <summary>The card this picture belongs to.</summary>
    public LinkCard ownerNode;
    /// <summary>Whether the picture stays shown at its place while a copy is dragged.</summary>
    public bool showOriImage = true;
}
