using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 20 ("UI_HealthyTime"); nothing else uses it.
/// </summary>
public class HealthyTimeView : MonoBehaviour {
}
