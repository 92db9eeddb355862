using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 5 ("UI_KeyPanel"); nothing else uses it.
/// </summary>
public class KeyPanelView : MonoBehaviour {
}
