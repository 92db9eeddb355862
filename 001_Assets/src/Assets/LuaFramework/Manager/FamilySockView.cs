using UnityEngine;

/// <summary>
/// The view PanelManager adds to panel 6 ("UI_FamilySock"); nothing else uses it.
/// </summary>
public class FamilySockView : MonoBehaviour {
}
