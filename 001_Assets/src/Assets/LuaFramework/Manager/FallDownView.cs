using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 18 ("UI_FallDown"); nothing else uses it.
/// </summary>
public class FallDownView : MonoBehaviour {
}
