using System;
using UnityEngine;

/// <summary>
/// Tells whether the play bar's slider is being held by a finger.
/// </summary>
public class SliderTouchCheck : MonoBehaviour {
    /// <summary>True while the slider is held.</summary>
    public bool IsPress;
    /// <summary>Told when the slider is pressed or let go.</summary>
    public Action<bool> EventCallback;
}
