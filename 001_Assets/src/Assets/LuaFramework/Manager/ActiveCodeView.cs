using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 70 ("UI_ActiveCodeBuy"); nothing else uses it.
/// </summary>
public class ActiveCodeView : MonoBehaviour {
}
