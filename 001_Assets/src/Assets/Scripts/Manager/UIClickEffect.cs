/*
 * Scales its object to PressScale of its resting scale on pointer down and back on pointer up;
 * both handlers share NormalScale and IsPressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// A button's pressed feedback (MethodManager.UIClickCall): smaller while the finger is on it.
public class UIClickEffect : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public float PressScale = 0.9f;

    Vector3 NormalScale;
    bool IsPressed;

    public void OnPointerDown(PointerEventData eventData) {
        // A repeated down keeps the first resting scale, so a scale of 1 stays at 0.9 rather than
        // dropping to 0.81.
        if (!IsPressed) {
            NormalScale = transform.localScale;
            IsPressed = true;
        }
        transform.localScale = NormalScale * PressScale;
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (IsPressed) {
            transform.localScale = NormalScale;
            IsPressed = false;
        }
    }
}
