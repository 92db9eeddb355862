using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 999 ("UI_Error"); nothing else uses it.
/// </summary>
public class ErrorInfoManager : MonoBehaviour {
}
