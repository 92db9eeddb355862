using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 81 ("UI_Task"); nothing else uses it.
/// </summary>
public class TaskView : MonoBehaviour {
}
