using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BookReader;

/// <summary>
/// Lets a LinkCard's picture be dragged and dropped onto another card: a copy of the picture follows the pointer;
/// the card tells its owner node as the drag begins (OnBegin) and, dropped on another card, which one (OnEnter).
/// </summary>
public class DragAndDropBehaviour : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler {
    /// <summary>Dragging is ignored while false.</summary>
    public bool dragEnabled = true;
    /// <summary>The card this picture belongs to.</summary>
    public LinkCard ownerNode;
    /// <summary>Whether the picture stays shown at its place while a copy is dragged.</summary>
    public bool showOriImage = true;

    //the copy following the pointer, while a drag goes on
    private RectTransform dragCopy;
    //from the pointer to the picture, as the drag began
    private Vector3 grabOffset;

    public void OnBeginDrag(PointerEventData eventData) {
        if (!dragEnabled || dragCopy != null) {
            return;
        }
        Image image = GetComponent<Image>();
        RectTransform rect = transform as RectTransform;
        GameObject copy = new GameObject(name + "Drag", typeof(RectTransform), typeof(Image));
        dragCopy = copy.transform as RectTransform;
        dragCopy.SetParent(transform.parent, false);
        dragCopy.SetAsLastSibling();
        dragCopy.pivot = rect.pivot;
        dragCopy.sizeDelta = rect.rect.size;
        dragCopy.localScale = rect.localScale;
        dragCopy.position = rect.position;
        Image copyImage = copy.GetComponent<Image>();
        copyImage.sprite = image != null ? image.sprite : null;
        copyImage.raycastTarget = false;
        if (!showOriImage && image != null) {
            image.enabled = false;
        }
        grabOffset = rect.position - PointerPoint(eventData.pressPosition, eventData);
        if (ownerNode != null) {
            ownerNode.OnBegin();
        }
    }

    public void OnDrag(PointerEventData eventData) {
        if (dragCopy != null) {
            dragCopy.position = PointerPoint(eventData.position, eventData) + grabOffset;
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (dragCopy == null) {
            return;
        }
        Destroy(dragCopy.gameObject);
        dragCopy = null;
        Image image = GetComponent<Image>();
        if (image != null) {
            image.enabled = true;
        }
    }

    /// <summary>
    /// Another card's drag ends on this one: that card's owner is told it was dropped on this card's.
    /// </summary>
    public void OnDrop(PointerEventData eventData) {
        DragAndDropBehaviour dragged = eventData.pointerDrag != null ? eventData.pointerDrag.GetComponent<DragAndDropBehaviour>() : null;
        if (dragged == null || dragged == this || dragged.dragCopy == null || dragged.ownerNode == null || ownerNode == null) {
            return;
        }
        dragged.ownerNode.OnEnter(ownerNode);
    }

    //the pointer's screen point on the picture's plane
    private Vector3 PointerPoint(Vector2 screenPoint, PointerEventData eventData) {
        Vector3 point;
        if (!RectTransformUtility.ScreenPointToWorldPointInRectangle(transform as RectTransform, screenPoint, eventData.pressEventCamera, out point)) {
            point = new Vector3(screenPoint.x, screenPoint.y, transform.position.z);
        }
        return point;
    }
}
