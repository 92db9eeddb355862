using System;
using UnityEngine;

/// <summary>
/// Lets an object be dragged along one axis (the falling-cards game's character).
/// </summary>
public class DragMoveBehaviour : MonoBehaviour {
    public enum Axis {
        Horizontal,
        Vertical,
    }

    /// <summary>The axis the object moves along.</summary>
    public Axis moveAxis = Axis.Horizontal;
    /// <summary>Told true when a drag begins, false when it ends.</summary>
    public Action<bool> OnDragCallback;
}
