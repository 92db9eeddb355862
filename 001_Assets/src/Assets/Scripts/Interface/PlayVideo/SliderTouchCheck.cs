using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tells whether the play bar's slider is being held by a finger.
/// </summary>
public class SliderTouchCheck : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    /// <summary>True while the slider is held.</summary>
    public bool IsPress;
    /// <summary>Told when the slider is pressed or let go.</summary>
    public Action<bool> EventCallback;

    /// <summary>
    /// IsPress is set before the callback, so the handler and ValueChange already see the new
    /// state.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        IsPress = true;
        if (EventCallback != null) {
            EventCallback(true);
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        IsPress = false;
        if (EventCallback != null) {
            EventCallback(false);
        }
    }
}
