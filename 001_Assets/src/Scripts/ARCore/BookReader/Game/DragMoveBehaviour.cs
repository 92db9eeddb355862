using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lets an object be dragged along one axis (the falling-cards game's character): it follows the pointer along
/// moveAxis, keeping its place on the other. No drag while the behaviour is disabled.
/// </summary>
public class DragMoveBehaviour : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    public enum Axis {
        Horizontal,
        Vertical,
    }

    /// <summary>The axis the object moves along.</summary>
    public Axis moveAxis = Axis.Horizontal;
    /// <summary>Told true when a drag begins, false when it ends.</summary>
    public Action<bool> OnDragCallback;

    private bool dragging;
    //from the pointer to the object, as the drag began
    private Vector3 grabOffset;

    public void OnBeginDrag(PointerEventData eventData) {
        dragging = true;
        grabOffset = transform.position - PointerPoint(eventData.pressPosition, eventData);
        if (OnDragCallback != null) {
            OnDragCallback(true);
        }
    }

    public void OnDrag(PointerEventData eventData) {
        if (!dragging) {
            return;
        }
        Vector3 to = PointerPoint(eventData.position, eventData) + grabOffset;
        Vector3 position = transform.position;
        if (moveAxis == Axis.Horizontal) {
            position.x = to.x;
        } else {
            position.y = to.y;
        }
        transform.position = position;
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (!dragging) {
            return;
        }
        dragging = false;
        if (OnDragCallback != null) {
            OnDragCallback(false);
        }
    }

    //the pointer's screen point on the object's plane
    private Vector3 PointerPoint(Vector2 screenPoint, PointerEventData eventData) {
        Vector3 point;
        if (!RectTransformUtility.ScreenPointToWorldPointInRectangle(transform as RectTransform, screenPoint, eventData.pressEventCamera, out point)) {
            point = new Vector3(screenPoint.x, screenPoint.y, transform.position.z);
        }
        return point;
    }
}
