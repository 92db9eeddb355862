using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 58 ("UI_AllPackageBuy"); nothing else uses it.
/// </summary>
public class AllPackageBuyView : MonoBehaviour {
}
